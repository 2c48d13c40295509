/// <summary>
/// Reached once a construction of the building definition (e.g. "GARRISON_LV0") has been started.
/// </summary>
public class TutorialGoalConstruction : TutorialGoal
{
	private string m_defID;

	public TutorialGoalConstruction(string defID)
	{
		m_defID = defID;
	}

	public override bool IsComplete()
	{
		return PlayerData.GetBuildingInventory().m_constructions.Exists(c => c.m_defID == m_defID);
	}
}
