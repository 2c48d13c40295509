/// <summary>
/// Met while the battle controller reports that the active unit limit is reached.
/// </summary>
public class TutorialConditionReachedUnitLimit : TutorialCondition
{
	public override bool IsMet()
	{
		return BattleController.Instance().IsAtActiveUnitLimit();
	}
}
