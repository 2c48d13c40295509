using System;
using UnityEngine;

// The "MessageDialog" screen: a line of text, shut by its OK button, by its cancel button (which runs
// the cancel action), after a timeout, or by whoever pops it. The text goes to the log as well.
public class MessageDialog : MonoBehaviour
{
	private const string SCREEN_NAME = "MessageDialog";

	private UILabel m_message;
	private GameObject m_okButton;
	private GameObject m_cancelButton;
	private Action m_cancelAction;
	private float m_timeLeft;

	private void Awake()
	{
		m_message = GameObjectUtils.GetChildComponent<UILabel>(transform, "Message");
		m_okButton = GameObjectUtils.FindChildGameObject(transform, "OkButton");
		m_cancelButton = GameObjectUtils.FindChildGameObject(transform, "CancelButton");
	}

	// A timeout of 0 keeps the dialog up. Without the OK button it shuts only by timeout, code, or the
	// cancel button, which shows when there is a cancel action. A dialog already up takes the new text.
	public static void Show(string text, float timeout = 0f, bool showOkButton = true, Action cancelAction = null)
	{
		Debug.Log("MessageDialog: " + text);
		MessageDialog dialog = FEScreenManager.Instance().FindScreenComponent<MessageDialog>(SCREEN_NAME);
		if (dialog == null)
		{
			Debug.LogError("MessageDialog: no " + SCREEN_NAME + " screen");
			return;
		}
		if (dialog.m_message != null)
		{
			dialog.m_message.text = text;
		}
		if (dialog.m_okButton != null)
		{
			dialog.m_okButton.SetActive(showOkButton);
		}
		if (dialog.m_cancelButton != null)
		{
			dialog.m_cancelButton.SetActive(cancelAction != null);
		}
		dialog.m_cancelAction = cancelAction;
		dialog.m_timeLeft = timeout;
		if (!FEScreenManager.Instance().IsAtScreen(SCREEN_NAME))
		{
			FEScreenManager.Instance().PushScreen(SCREEN_NAME);
		}
	}

	private void Update()
	{
		if (m_timeLeft > 0f)
		{
			m_timeLeft -= Time.deltaTime;
			if (m_timeLeft <= 0f)
			{
				Close();
			}
		}
	}

	private void OnConfirm()
	{
		Close();
	}

	private void OnCancel()
	{
		Action cancelAction = m_cancelAction;
		Close();
		if (cancelAction != null)
		{
			cancelAction();
		}
	}

	private void Close()
	{
		m_cancelAction = null;
		m_timeLeft = 0f;
		if (FEScreenManager.Instance().IsScreenOnStack(SCREEN_NAME))
		{
			FEScreenManager.Instance().PopScreen(SCREEN_NAME);
		}
	}
}
