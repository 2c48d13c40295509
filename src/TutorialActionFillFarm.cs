/// <summary>
/// Fills every farm of the player's that yields the resource, through the server's tutorial farm
/// timer.
/// </summary>
public class TutorialActionFillFarm : TutorialAction
{
	private eResourceType m_type;

	public TutorialActionFillFarm(eResourceType type)
	{
		m_type = type;
	}

	public override void Execute()
	{
		foreach (FarmInstance farm in PlayerData.GetBuildingInventory().m_farms)
		{
			if (farm.GetFarmType() == m_type)
			{
				new SetTutorialFarmTimeLogic(farm).Submit(null);
			}
		}
	}
}
