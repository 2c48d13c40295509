/// <summary>
/// Met when the limits for the player's current base level allow more than zero of the building,
/// optionally per resource type, which defaults to eResourceType.NUM.
/// </summary>
public class TutorialConditionBuildingUnlocked : TutorialCondition
{
	private eBuildingType m_building;

	private eResourceType m_resource;

	public TutorialConditionBuildingUnlocked(eBuildingType building, eResourceType resource = eResourceType.NUM)
	{
		m_building = building;
		m_resource = resource;
	}

	public override bool IsMet()
	{
		return GameParams.Instance().m_buildings.m_maxBuildingPerLevel[PlayerData.GetBaseData().GetBaseLevel()].GetMaxNumBuildings(m_building, m_resource) > 0;
	}
}
