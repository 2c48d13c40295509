using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One step of a lesson: its actions run first, then the camera pans, then the text and arrow are
/// shown on the TutorialOverlay screen until it closes. A message with neither text nor arrow only
/// runs its actions, at once.
/// </summary>
public class TutorialMessage
{
	/// <summary>
	/// Cast to int to index TutorialMessageScreen's corners, so the order must stay TopLeft,
	/// TopRight, BottomLeft, BottomRight.
	/// </summary>
	public enum eAlign
	{
		TL,
		TR,
		BL,
		BR
	}

	private const string OVERLAY = "TutorialOverlay";

	private string m_text;
	private float m_time;
	private float m_autoSkipTime;
	private eAlign m_align;
	private TutorialArrow m_arrow;
	private TutorialCamera m_camera;
	private List<TutorialAction> m_actions = new List<TutorialAction>();

	public TutorialMessage(string text, float time, float autoSkipTime, eAlign align, TutorialArrow arrow, TutorialCamera camera)
	{
		m_text = text;
		m_time = time;
		m_autoSkipTime = autoSkipTime;
		m_align = align;
		m_arrow = arrow;
		m_camera = camera;
	}

	public void AddAction(TutorialAction action)
	{
		m_actions.Add(action);
	}

	public IEnumerator Show()
	{
		bool hasOverlay = !string.IsNullOrEmpty(m_text) || m_arrow != null;
		// Actions run only once the overlay can go up, so a menu they open is still there for the
		// arrow to find.
		while (hasOverlay && !CanShowOverlay())
		{
			yield return 0;
		}
		foreach (TutorialAction action in m_actions)
		{
			action.Execute();
		}
		if (m_camera != null)
		{
			yield return TutorialController.Instance().StartCoroutine(m_camera.Move());
		}
		if (hasOverlay)
		{
			ShowOverlay(m_text, m_time, m_autoSkipTime, false, null);
			while (FEScreenManager.Instance().IsScreenOnStack(OVERLAY) || FEScreenManager.Instance().IsTransitioning())
			{
				yield return 0;
			}
		}
	}

	/// <summary>
	/// Shows the text with this message's corner and arrow as a reminder: the screen underneath
	/// stays usable, and with a screen given it stays up until closed from outside.
	/// </summary>
	public void ShowReminder(string text, string persistWhileAtScreen)
	{
		ShowOverlay(text, 0f, 0f, true, persistWhileAtScreen);
	}

	private void ShowOverlay(string text, float time, float autoSkipTime, bool isReminder, string persistWhileAtScreen)
	{
		TutorialMessageScreen screen = FEScreenManager.Instance().FindScreenComponent<TutorialMessageScreen>(OVERLAY);
		screen.Init(text, time, autoSkipTime, m_align, m_arrow, isReminder, persistWhileAtScreen);
		FEScreenManager.Instance().PushScreen(OVERLAY);
	}

	public static bool CanShowOverlay()
	{
		return !FEScreenManager.Instance().IsTransitioning() && !GameStateController.Instance().IsStateSwitchInProgress()
			&& !FEScreenManager.Instance().IsScreenOnStack(OVERLAY);
	}
}
