using System.Collections.Generic;
using UnityEngine;

// The "BusyTransactionDialog" screen: up while transactions are on their way to the server. When the
// last has finished it goes, and each successful one's callback then runs; a failure is logged and left to
// GameStateController's recovery from failed transactions, as the callers move on to the next state.
public class BusyTransactionDialog : MonoBehaviour
{
	private const string SCREEN_NAME = "BusyTransactionDialog";

	private class Pending
	{
		public TransactionLogic m_logic;
		public TransactionLogic.TransactionFinishedFunc m_callback;
	}

	private List<Pending> m_pending = new List<Pending>();

	// The logic has been submitted already.
	public static void Show(TransactionLogic logic, TransactionLogic.TransactionFinishedFunc callback)
	{
		BusyTransactionDialog dialog = FEScreenManager.Instance().FindScreenComponent<BusyTransactionDialog>(SCREEN_NAME);
		if (dialog == null)
		{
			Debug.LogError("BusyTransactionDialog: no " + SCREEN_NAME + " screen to wait for " + logic.GetHandlerID());
			return;
		}
		Pending pending = new Pending();
		pending.m_logic = logic;
		pending.m_callback = callback;
		dialog.m_pending.Add(pending);
		if (!FEScreenManager.Instance().IsScreenOnStack(SCREEN_NAME))
		{
			FEScreenManager.Instance().PushScreen(SCREEN_NAME);
		}
	}

	private void Update()
	{
		List<Pending> finished = m_pending.FindAll(p => p.m_logic.IsFinished());
		if (finished.Count == 0)
		{
			return;
		}
		m_pending.RemoveAll(p => finished.Contains(p));
		// Gone before the callbacks, which may move on to other screens.
		if (m_pending.Count == 0 && FEScreenManager.Instance().IsScreenOnStack(SCREEN_NAME))
		{
			FEScreenManager.Instance().PopScreen(SCREEN_NAME);
		}
		foreach (Pending p in finished)
		{
			if (!p.m_logic.HasSucceded())
			{
				Debug.LogWarning("BusyTransactionDialog: " + p.m_logic.GetHandlerID() + " failed (status " + p.m_logic.GetStatusCode() + ")");
			}
			else if (p.m_callback != null)
			{
				p.m_callback(p.m_logic);
			}
		}
	}
}
