/// <summary>
/// Reached once the player owns at least count finished buildings of the type at the level or
/// above. Given only a level, the building is the base itself: reached once the base has been
/// placed and is at that level or above (the tutorial's own base counts only once the player has
/// chosen its place, that is, not while choosing).
/// </summary>
public class TutorialGoalBuilding : TutorialGoal
{
	private bool m_isBase;
	private eBuildingType m_type;
	private int m_level;
	private int m_count;

	public TutorialGoalBuilding(int baseLevel)
	{
		m_isBase = true;
		m_level = baseLevel;
	}

	public TutorialGoalBuilding(eBuildingType type, int level, int count)
	{
		m_type = type;
		m_level = level;
		m_count = count;
	}

	public override bool IsComplete()
	{
		if (m_isBase)
		{
			return PlayerData.GetBaseData().IsBaseCreated() && PlayerData.GetBaseData().GetBaseLevel() >= m_level && GameStateController.Instance().GetTargetState() != GameStateController.eState.ChooseBase;
		}
		int count = 0;
		foreach (BuildingInstance building in PlayerData.GetBuildingInventory().m_buildings)
		{
			if (building.m_type == m_type && BuildingStore.Instance().FindBuilding(building.m_defID).m_level >= m_level)
			{
				count++;
			}
		}
		return count >= m_count;
	}
}
