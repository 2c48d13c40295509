/// <summary>
/// Met when the base's damaged state equals the flag passed in, so one class covers both the
/// damaged and the undamaged case.
/// </summary>
public class TutorialConditionBaseIsDamaged : TutorialCondition
{
	private bool m_isDamaged;

	public TutorialConditionBaseIsDamaged(bool isDamaged)
	{
		m_isDamaged = isDamaged;
	}

	public override bool IsMet()
	{
		if (m_isDamaged)
		{
			return PlayerData.GetBaseData().IsDamaged();
		}
		return !PlayerData.GetBaseData().IsDamaged();
	}
}
