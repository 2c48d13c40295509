/// <summary>
/// With isAnywhereOnStack, met if the screen is anywhere on the stack. Otherwise met only when it
/// is the current screen and no transition is running.
/// </summary>
public class TutorialConditionIsAtScreen : TutorialCondition
{
	private string m_screen;

	private bool m_isOnStack;

	public TutorialConditionIsAtScreen(string screen, bool isAnywhereOnStack = false)
	{
		m_screen = screen;
		m_isOnStack = isAnywhereOnStack;
	}

	public override bool IsMet()
	{
		if (m_isOnStack)
		{
			return FEScreenManager.Instance().IsScreenOnStack(m_screen);
		}
		if (FEScreenManager.Instance().IsTransitioning())
		{
			return false;
		}
		return FEScreenManager.Instance().GetCurrentScreen().name == m_screen;
	}
}
