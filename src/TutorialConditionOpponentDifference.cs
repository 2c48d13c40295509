/// <summary>
/// Met when the opponent's base level is at least the player's level plus the delta. For example,
/// player level 4 with delta 2 needs opponent level 6.
/// </summary>
public class TutorialConditionOpponentDifference : TutorialCondition
{
	private int m_baseLevelDelta;

	public TutorialConditionOpponentDifference(int baseLevelDelta)
	{
		m_baseLevelDelta = baseLevelDelta;
	}

	public override bool IsMet()
	{
		int playerBaseLevel = PlayerData.GetBaseData().GetBaseLevel();
		int opponentBaseLevel = BattleController.Instance().m_baseData.GetBaseLevel();
		return opponentBaseLevel >= playerBaseLevel + m_baseLevelDelta;
	}
}
