/*
 * True as soon as any garrison in the player's building inventory has no defending tanks. An empty
 * list gives false.
 */
using System.Collections.Generic;

public class TutorialConditionEmptyGarrison : TutorialCondition
{
	public override bool IsMet()
	{
		List<GarrisonInstance> garrisons = PlayerData.GetBuildingInventory().m_garrisons;
		using (List<GarrisonInstance>.Enumerator enumerator = garrisons.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				GarrisonInstance garrison = enumerator.Current;
				if (garrison.GetNumDefendingTanks() == 0)
				{
					return true;
				}
			}
		}
		return false;
	}
}
