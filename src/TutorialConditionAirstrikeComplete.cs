/// <summary>
/// Met once the airstrike controller reports that its airstrike has completed.
/// </summary>
public class TutorialConditionAirstrikeComplete : TutorialCondition
{
	public override bool IsMet()
	{
		return AirstrikeController.Instance().HasAirstrikeCompleted();
	}
}
