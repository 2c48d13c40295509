/// <summary>
/// Switches the game to another state, e.g. to base choosing.
/// </summary>
public class TutorialActionGameState : TutorialAction
{
	private GameStateController.eState m_state;

	public TutorialActionGameState(GameStateController.eState state)
	{
		m_state = state;
	}

	public override void Execute()
	{
		GameStateController.Instance().SwitchToState(m_state);
	}
}
