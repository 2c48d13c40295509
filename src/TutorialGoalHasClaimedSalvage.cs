/// <summary>
/// Reached once no salvage is left waiting and none is still being gathered.
/// </summary>
public class TutorialGoalHasClaimedSalvage : TutorialGoal
{
	public override bool IsComplete()
	{
		SalvageController salvage = SalvageController.Instance();
		return !PlayerData.GetBattleData().HasSalvageWaiting() && (salvage == null || !salvage.IsClaiming());
	}
}
