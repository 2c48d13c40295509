/// <summary>
/// True only while TankFactory is the current screen and the active building is a tank factory that
/// is building with more than zero tanks queued.
/// </summary>
public class TutorialConditionBuildingTanks : TutorialCondition
{
	public override bool IsMet()
	{
		if (FEScreenManager.Instance().GetCurrentScreen().name != "TankFactory")
		{
			return false;
		}
		if (BuildingMapObject.activeBuilding == null)
		{
			return false;
		}
		TankFactoryInstance tankFactoryInstance = BuildingMapObject.activeBuilding.GetBuildingInstance() as TankFactoryInstance;
		if (tankFactoryInstance != null && tankFactoryInstance.IsBuilding())
		{
			return tankFactoryInstance.GetNumTanksBuilding() > 0;
		}
		return false;
	}
}
