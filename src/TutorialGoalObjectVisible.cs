/// <summary>
/// Reached once the named child of the screen is active and not scaled to zero.
/// </summary>
public class TutorialGoalObjectVisible : TutorialGoal
{
	private TutorialConditionObjectVisible m_visible;

	public TutorialGoalObjectVisible(string screen, string child)
	{
		m_visible = new TutorialConditionObjectVisible(screen, child);
	}

	public override bool IsComplete()
	{
		return m_visible.IsMet();
	}
}
