/// <summary>
/// Tops the units held of the listed types up to count, adding the shortfall to the first type. The
/// units are only given locally; the server never hears of them (see DestroyTanksLogic).
/// </summary>
public class TutorialActionEnsureUnits : TutorialAction
{
	private TankDefinition.TankType[] m_types;
	private int m_count;

	public TutorialActionEnsureUnits(TankDefinition.TankType[] types, int count)
	{
		m_types = types;
		m_count = count;
	}

	public override void Execute()
	{
		TankInventory tanks = PlayerData.GetTankInventory();
		int unitCount = 0;
		foreach (TankDefinition.TankType type in m_types)
		{
			unitCount += tanks.GetNumOfType(type);
		}
		if (unitCount < m_count && m_types.Length > 0)
		{
			tanks.AddTanks(m_types[0], m_count - unitCount);
		}
	}
}
