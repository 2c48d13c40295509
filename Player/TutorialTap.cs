// Stand-in for the user's taps in the tutorial (`tutorial`): a tap on each lesson's message once it has been read, and where a
// lesson waits on the user, the press it points at: in the first battle a hold on the spawn point nearest the target, on its
// results the return to the base.
using System;
using System.Collections;
using UnityEngine;

public class TutorialTap : MonoBehaviour
{
	private const float READ = 1.5f;

	private string m_top;
	private float m_since;
	private bool m_pressed;

	public static void FromArgs(string[] args)
	{
		if (Array.IndexOf(args, "tutorial") >= 0)
		{
			new GameObject("TutorialTap").AddComponent<TutorialTap>();
		}
	}

	private void Update()
	{
		FEScreenManager screens = FEScreenManager.Instance();
		GameStateController game = GameStateController.Instance();
		if (screens == null || game == null || screens.IsTransitioning() || game.IsStateSwitchInProgress() || ServerTransactionController.Instance().IsBusy()
			|| screens.GetCurrentScreen() == null)
		{
			m_top = null;
			return;
		}
		// The user reads what a screen shows before tapping.
		string top = screens.GetCurrentScreen().name;
		if (top != m_top)
		{
			m_top = top;
			m_since = Time.realtimeSinceStartup;
		}
		if (Time.realtimeSinceStartup - m_since < READ)
		{
			return;
		}
		if (top == "TutorialOverlay")
		{
			// A reminder kept up while its screen is shown lets taps through to that screen, and does not close on one.
			TutorialMessageScreen overlay = screens.FindScreenComponent<TutorialMessageScreen>(top);
			if (overlay.IsPersistant())
			{
				return;
			}
			UILabel text = null;
			foreach (Transform corner in screens.GetCurrentScreen().transform)
			{
				text = (corner.gameObject.activeSelf && text == null) ? corner.GetComponentInChildren<UILabel>() : text;
			}
			Debug.Log("TutorialTap: message \"" + (text != null ? text.text : string.Empty) + "\" tapped (lesson " + Steps() + ")");
			overlay.CloseScreen();
			m_top = null;
		}
		else if (top == "AttackEnemyBase" && !m_pressed && !BattleController.Instance().IsBattleFinished())
		{
			AttackerSpawner nearest = null;
			foreach (AttackerSpawner spawner in AttackerSpawner.GetInstances())
			{
				if (nearest == null || spawner.transform.position.sqrMagnitude < nearest.transform.position.sqrMagnitude)
				{
					nearest = spawner;
				}
			}
			if (nearest != null)
			{
				m_pressed = true;
				Debug.Log("TutorialTap: the spawn point at " + nearest.transform.position + " held");
				nearest.SendMessage("OnPress", true);
			}
		}
		else if (top == "AttackBaseResults" && m_pressed)
		{
			m_pressed = false;
			Debug.Log("TutorialTap: OnReturnToBase on AttackBaseResults (lesson " + Steps() + ")");
			screens.FindScreen(top).SendMessage("OnReturnToBase");
		}
	}

	private static string Steps()
	{
		Hashtable steps = PlayerData.GetBaseData().GetTutorialSteps();
		return steps["CurrentPhase"] + " " + steps["CurrentLesson"];
	}
}
