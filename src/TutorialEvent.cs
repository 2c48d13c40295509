using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One lesson step. Run shows the intro messages (each once the player is at the event's screen),
/// then waits until any one success goal is reached, showing the reminder whenever the player idles,
/// and then shows the success messages wherever the player is.
/// </summary>
public class TutorialEvent
{
	public List<TutorialMessage> m_introMessages = new List<TutorialMessage>();
	public List<TutorialGoal> m_successGoals = new List<TutorialGoal>();
	public List<TutorialMessage> m_successMessages = new List<TutorialMessage>();
	public List<TutorialCondition> m_skipConditions = new List<TutorialCondition>();
	public List<TutorialCondition> m_waitConditions = new List<TutorialCondition>();

	private string m_screenName;
	private bool m_completed;

	private string m_reminderText;
	private float m_reminderDelay;
	private string m_reminderScreen;
	private TutorialCondition m_reminderCondition;

	/// <summary>
	/// A null screen lets the intro messages show anywhere.
	/// </summary>
	public TutorialEvent(string screenName)
	{
		m_screenName = screenName;
	}

	/// <summary>
	/// The reminder comes up after delay seconds without a goal reached, only at the given screen
	/// (anywhere when null) and while the condition (if any) holds. It is shown again the same
	/// time after each dismissal.
	/// </summary>
	public void AddReminder(string text, float delay, string screen, TutorialCondition condition)
	{
		m_reminderText = text;
		m_reminderDelay = delay;
		m_reminderScreen = screen;
		m_reminderCondition = condition;
	}

	public bool ShouldEventBeSkipped()
	{
		return m_skipConditions.Exists(c => c.IsMet());
	}

	public bool AreWaitConditionsMet()
	{
		return m_waitConditions.TrueForAll(c => c.IsMet());
	}

	public bool SuccessfullyCompleted()
	{
		return m_completed;
	}

	public IEnumerator Run()
	{
		TutorialController controller = TutorialController.Instance();
		foreach (TutorialMessage message in m_introMessages)
		{
			while (!IsAtScreen(m_screenName))
			{
				yield return 0;
			}
			yield return controller.StartCoroutine(message.Show());
		}

		bool reminderShown = false;
		float reminderTime = Time.realtimeSinceStartup + m_reminderDelay;
		while (m_successGoals.Count > 0 && !m_successGoals.Exists(g => g.IsComplete()))
		{
			if (m_reminderText != null)
			{
				bool overlayUp = FEScreenManager.Instance().IsScreenOnStack("TutorialOverlay");
				if (reminderShown && !overlayUp && !FEScreenManager.Instance().IsTransitioning())
				{
					reminderShown = false;
					reminderTime = Time.realtimeSinceStartup + m_reminderDelay;
				}
				else if (reminderShown)
				{
					// A reminder tied to a screen goes once the player has moved on from it.
					if (m_reminderScreen != null && !FEScreenManager.Instance().IsTransitioning() && !IsAtScreen(m_reminderScreen) && !IsAtScreen("TutorialOverlay"))
					{
						CloseOverlay();
					}
				}
				else if (Time.realtimeSinceStartup >= reminderTime && TutorialMessage.CanShowOverlay() && IsAtScreen(m_reminderScreen)
					&& (m_reminderCondition == null || m_reminderCondition.IsMet()))
				{
					GetReminderMessage().ShowReminder(m_reminderText, m_reminderScreen);
					reminderShown = true;
				}
			}
			yield return 0;
		}
		if (reminderShown && FEScreenManager.Instance().IsScreenOnStack("TutorialOverlay"))
		{
			CloseOverlay();
		}

		foreach (TutorialMessage message in m_successMessages)
		{
			yield return controller.StartCoroutine(message.Show());
		}
		m_completed = true;
	}

	/// <summary>
	/// The reminder points where the lesson last did, with the last intro message's corner and
	/// arrow.
	/// </summary>
	private TutorialMessage GetReminderMessage()
	{
		if (m_introMessages.Count > 0)
		{
			return m_introMessages[m_introMessages.Count - 1];
		}
		return new TutorialMessage(null, 0f, 0f, TutorialMessage.eAlign.TL, null, null);
	}

	private static void CloseOverlay()
	{
		FEScreenManager.Instance().FindScreenComponent<TutorialMessageScreen>("TutorialOverlay").CloseScreen();
	}

	private static bool IsAtScreen(string screenName)
	{
		if (screenName == null)
		{
			return true;
		}
		if (FEScreenManager.Instance().IsTransitioning())
		{
			return false;
		}
		FEScreen screen = FEScreenManager.Instance().GetCurrentScreen();
		return screen != null && screen.name == screenName;
	}
}
