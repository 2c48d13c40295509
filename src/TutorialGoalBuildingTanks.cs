/// <summary>
/// Counts the units in production over all the player's factories. With isBuilding true it is
/// reached at numTanks or more, with false once fewer than numTanks are left in production.
/// </summary>
public class TutorialGoalBuildingTanks : TutorialGoal
{
	private int m_numTanks;
	private bool m_isBuilding;

	public TutorialGoalBuildingTanks(int numTanks, bool isBuilding)
	{
		m_numTanks = numTanks;
		m_isBuilding = isBuilding;
	}

	public override bool IsComplete()
	{
		int tanksBuilding = 0;
		foreach (TankFactoryInstance factory in PlayerData.GetBuildingInventory().m_tankFactories)
		{
			if (factory.IsBuilding())
			{
				tanksBuilding += factory.GetNumTanksBuilding();
			}
		}
		return (tanksBuilding >= m_numTanks) == m_isBuilding;
	}
}
