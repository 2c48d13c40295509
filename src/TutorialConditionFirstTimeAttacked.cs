/*
 * True only after a recorded loss, when there is exactly one rival and that rival's m_numDefends
 * is 1.
 */
using System.Collections.Generic;

public class TutorialConditionFirstTimeAttacked : TutorialCondition
{
	public override bool IsMet()
	{
		if (PlayerData.GetBattleData().GetLastLostData() != null)
		{
			List<BattleData.Rival> rivals = PlayerData.GetBattleData().GetRivals();
			if (rivals.Count == 1 && rivals[0].m_numDefends == 1)
			{
				return true;
			}
		}
		return false;
	}
}
