/*
 * Confirmation dialog for returning to the local base. ShowReturnToBaseDialog fills its title and
 * message from localization keys and pushes it. Confirming switches the game state, and cancelling
 * pops the screen.
 */
using UnityEngine;

public class ReturnToBaseConfirmationScreen : MonoBehaviour
{
	public UILabel 		m_title;
	public UILabel 		m_message;
	
	private void Awake()
	{
		// Takes the first label under the "Title" and "Message" children.
		m_title = GameObjectUtils.FindChildTransform(this.transform,"Title").GetComponentInChildren<UILabel>();
		m_message = GameObjectUtils.FindChildTransform(this.transform,"Message").GetComponentInChildren<UILabel>();
	}
	
	private void OnConfirm()
	{
		GameStateController.Instance().SwitchToState( GameStateController.eState.LocalBase );
	}
	
	private void OnCancel()
	{
		FEScreenManager.Instance().PopScreen(string.Empty);
	}
	
	public static void ShowReturnToBaseDialog(string title, string message)
	{
		// The dialog component is found by screen name, and title and message are treated as
		// localization keys.
		ReturnToBaseConfirmationScreen screen = FEScreenManager.Instance().FindScreenComponent<ReturnToBaseConfirmationScreen>("ReturnToBaseConfirmation");
		screen.m_title.text = Localization.Get(title);
		screen.m_message.text = Localization.Get(message);
		FEScreenManager.Instance().PushScreen("ReturnToBaseConfirmation");
	}
}
