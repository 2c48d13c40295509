/// <summary>
/// Met when player data reports readiness for world war.
/// </summary>
public class TutorialConditionReadyForWorldWar : TutorialCondition
{
	public override bool IsMet()
	{
		return PlayerData.IsReadyForWorldWar();
	}
}
