// Stand-in for the user's taps on the war's screens and on the server's message: with `war`, at the base the events button
// (while an event runs), on the standings the back button once they are in, on a new war's screen its continue button and
// on the war's results the next button until the rewards are collected; with `war` or `read`, OK on the message dialog. A
// second on each screen, as a user reads it; done back at the base with nothing left to see.
using System;
using UnityEngine;

public class EventTap : MonoBehaviour
{
	public bool m_war;
	private bool m_looked;
	private int m_frames;

	public static void FromArgs(string[] args)
	{
		bool war = Array.IndexOf(args, "war") >= 0;
		if (war || Array.IndexOf(args, "read") >= 0)
		{
			new GameObject("EventTap").AddComponent<EventTap>().m_war = war;
		}
	}

	private void Update()
	{
		FEScreenManager screens = FEScreenManager.Instance();
		GameStateController game = GameStateController.Instance();
		if (screens == null || game == null || screens.GetCurrentScreen() == null || screens.IsTransitioning() || game.IsStateSwitchInProgress() || ServerTransactionController.Instance().IsBusy()
			|| TutorialController.Instance().IsInLesson())
		{
			m_frames = 0;
			return;
		}
		if (++m_frames < 30)
		{
			return;
		}
		m_frames = 0;
		string at = screens.GetCurrentScreen().name;
		RegionEventData ev = PlayerData.GetRegionEventData();
		if (at == "ClientMessageDialog")
		{
			Send(screens, at, "OnConfirm");
		}
		else if (!m_war)
		{
			if (at == "ViewBase" && !PlayerData.GetMessageData().IsMessagePending())
			{
				Destroy(this);
			}
		}
		else if (at == "EventGlobalWarStart")
		{
			Send(screens, at, "OnContinueClicked");
		}
		else if (at == "EventGlobalWarResults")
		{
			Send(screens, at, "OnNextClicked");
		}
		else if (at == "EventGlobalWar" && PlayerLeaderboardCache.Instance().GetCachedEventLeaderboard() != null)
		{
			m_looked = true;
			Send(screens, at, "OnBackButton");
		}
		else if (at == "ViewBase" && game.GetTargetState() == GameStateController.eState.LocalBase)
		{
			if (!m_looked && ev.IsInEvent() && !ev.IsInNewEvent())
			{
				Send(screens, at, "OnEventButton");
			}
			else
			{
				Destroy(this);
			}
		}
	}

	private static void Send(FEScreenManager screens, string screen, string message)
	{
		Debug.Log("EventTap: " + message + " on " + screen);
		screens.FindScreen(screen).SendMessage(message);
	}
}
