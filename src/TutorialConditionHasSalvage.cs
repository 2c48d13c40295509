/// <summary>
/// Met when whether salvage is waiting matches doesHave, which covers both presence and absence.
/// </summary>
public class TutorialConditionHasSalvage : TutorialCondition
{
	private bool m_doesHave;

	public TutorialConditionHasSalvage(bool doesHave)
	{
		m_doesHave = doesHave;
	}

	public override bool IsMet()
	{
		if (m_doesHave)
		{
			return PlayerData.GetBattleData().HasSalvageWaiting();
		}
		return !PlayerData.GetBattleData().HasSalvageWaiting();
	}
}
