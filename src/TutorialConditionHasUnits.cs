/// <summary>
/// Sums the player's tanks over all listed types and is met when the total reaches count. For
/// example, 2 and 1 against a count of 3 passes.
/// </summary>
public class TutorialConditionHasUnits : TutorialCondition
{
	private TankDefinition.TankType[] m_types;

	private int m_count;

	public TutorialConditionHasUnits(TankDefinition.TankType[] types, int count)
	{
		m_types = types;
		m_count = count;
	}

	public override bool IsMet()
	{
		TankInventory tankInventory = PlayerData.GetTankInventory();
		int unitCount = 0;
		foreach (TankDefinition.TankType type in m_types)
		{
			unitCount += tankInventory.GetNumOfType(type);
		}
		return unitCount >= m_count;
	}
}
