/*
 * Shows the player's stored message title and text; confirming or cancelling both submit
 * ClearMessageLogic and pop the screen.
 */
using UnityEngine;

public class ClientMessageDialog : MonoBehaviour
{
	private UILabel m_title;
	private UILabel m_message;
	
	private void Awake()
	{
		m_title = GameObjectUtils.GetChildComponent<UILabel>(transform, "Title");
		m_message = GameObjectUtils.GetChildComponent<UILabel>(transform, "Message");
	}
	
	private void OnTransitionToScreenStarted()
	{
		MessageData mData = PlayerData.GetMessageData();

		m_message.text = mData.GetText();
		m_title.text = mData.GetTitle();
	}
	
	private void OnConfirm()
	{
		ClearMessageLogic logic = new ClearMessageLogic();
		logic.Submit(null);
		
		FEScreenManager.Instance().PopScreen(string.Empty);
	}
	
	private void OnCancel()
	{
		// Cancel behaves exactly like confirm, so the message is cleared either way.
		OnConfirm();
	}
	
	private void OnEmailSupport()
	{
		PlayerData.SendSupportEmail();
	}
}
