/// <summary>
/// Met once the player's count of failed attacks is at least numLosses.
/// </summary>
public class TutorialConditionBattlesLost : TutorialCondition
{
	private int m_numLosses;

	public TutorialConditionBattlesLost(int numLosses)
	{
		m_numLosses = numLosses;
	}

	public override bool IsMet()
	{
		return PlayerData.GetBattleData().GetNumFailedAttacks() >= m_numLosses;
	}
}
