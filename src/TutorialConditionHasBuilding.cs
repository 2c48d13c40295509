/// <summary>
/// Counts matching entries in the building inventory. It is met on at least one when hasBuilding is
/// true, and on none at all when it is false.
/// </summary>
public class TutorialConditionHasBuilding : TutorialCondition
{
	private eBuildingType m_buildingType;

	private bool m_hasBuilding;

	public TutorialConditionHasBuilding(eBuildingType buildingType, bool hasBuilding)
	{
		m_buildingType = buildingType;
		m_hasBuilding = hasBuilding;
	}

	public override bool IsMet()
	{
		if (m_hasBuilding)
		{
			return GetNumBuildings(m_buildingType) > 0;
		}
		return GetNumBuildings(m_buildingType) == 0;
	}

	private int GetNumBuildings(eBuildingType buildingType)
	{
		int count = 0;
		foreach (BuildingInstance building in PlayerData.GetBuildingInventory().m_buildings)
		{
			if (building.m_type == m_buildingType)
			{
				count++;
			}
		}
		return count;
	}
}
