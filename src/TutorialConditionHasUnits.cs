/// <summary>
/// Sums the held units across all listed types, so count can be met by any mix; an empty list meets
/// only a count of zero or less.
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
		int num = 0;
		TankDefinition.TankType[] types = m_types;
		foreach (TankDefinition.TankType type in types)
		{
			num += tankInventory.GetNumOfType(type);
		}
		return num >= m_count;
	}
}
