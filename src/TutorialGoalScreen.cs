/// <summary>
/// With isAtScreen true, reached when the screen is the current one; with false, when another
/// screen is. Never reached during a transition or while the tutorial overlay covers the screen.
/// </summary>
public class TutorialGoalScreen : TutorialGoal
{
	private string m_screen;
	private bool m_isAtScreen;

	public TutorialGoalScreen(string screen, bool isAtScreen)
	{
		m_screen = screen;
		m_isAtScreen = isAtScreen;
	}

	public override bool IsComplete()
	{
		if (FEScreenManager.Instance().IsTransitioning())
		{
			return false;
		}
		FEScreen currentScreen = FEScreenManager.Instance().GetCurrentScreen();
		if (currentScreen == null || currentScreen.name == "TutorialOverlay")
		{
			return false;
		}
		return (currentScreen.name == m_screen) == m_isAtScreen;
	}
}
