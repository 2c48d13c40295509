// Stand-in for the user's taps through the leaderboards and the rivals list, from the home base: `leaderboard` (the base
// menu's map button; on the world's players the regions button; then the row of the player's own country, region and city
// in turn, down to the city's players; then back to the base) and `rivals` (the base menu's rivals button). Each tap waits
// for its screen and sends the screen's own button message.
using System;
using UnityEngine;

public class LeaderboardTap : MonoBehaviour
{
	public bool m_leaderboard;
	public bool m_rivals;

	private int m_step;
	private string m_board;
	private int m_shown;

	public static void FromArgs(string[] args)
	{
		if (Array.IndexOf(args, "leaderboard") >= 0 || Array.IndexOf(args, "rivals") >= 0)
		{
			LeaderboardTap tap = new GameObject("LeaderboardTap").AddComponent<LeaderboardTap>();
			tap.m_leaderboard = Array.IndexOf(args, "leaderboard") >= 0;
			tap.m_rivals = Array.IndexOf(args, "rivals") >= 0;
		}
	}

	private void Update()
	{
		FEScreenManager screens = FEScreenManager.Instance();
		GameStateController game = GameStateController.Instance();
		if (screens == null || game == null || screens.IsTransitioning() || game.IsStateSwitchInProgress() || ServerTransactionController.Instance().IsBusy()
			|| TutorialController.Instance().IsInLesson())
		{
			m_shown = 0;
			return;
		}
		// A screen is tapped once it has been up for a frame, as a user sees it first.
		if (++m_shown < 2)
		{
			return;
		}
		if (game.GetTargetState() == GameStateController.eState.LocalBase && screens.IsAtScreen("ViewBase"))
		{
			if (m_leaderboard && m_step == 0)
			{
				Tap(screens, "ViewBase", "OnAttackMapButton");
				m_step = 1;
			}
			else if (m_rivals && m_step != 5)
			{
				Tap(screens, "ViewBase", "OnRivalListButton");
				m_step = 5;
			}
			else if (m_step == 4)
			{
				Destroy(this);
			}
		}
		else if (m_step == 1 && screens.IsAtScreen("LeaderboardPlayers"))
		{
			Tap(screens, "LeaderboardPlayers", "OnTravelClicked");
			m_step = 2;
		}
		else if (m_step == 2 && screens.IsAtScreen("LeaderboardRegions") && LeaderboardMapScreen.Instance().GetCurrentLeaderboard() != m_board)
		{
			m_board = LeaderboardMapScreen.Instance().GetCurrentLeaderboard();
			bool last = !LeaderboardMapScreen.Instance().HasChildRegion();
			foreach (Transform row in screens.FindScreen("LeaderboardRegions").transform.Find("Regions"))
			{
				if (row.gameObject.activeSelf && row.Find("CODE_PlayerMarker").gameObject.activeSelf)
				{
					Debug.Log("LeaderboardTap: OnRegionClicked on " + row.Find("CODE_NameLabel").GetComponent<UILabel>().text);
					screens.FindScreen("LeaderboardRegions").gameObject.SendMessage("OnRegionClicked", row.gameObject);
					m_step = last ? 3 : 2;
					return;
				}
			}
			Debug.Log("LeaderboardTap: no region of the player's among " + m_board + "'s");
			m_step = 3;
		}
		else if (m_step == 3 && screens.IsAtScreen("LeaderboardPlayers"))
		{
			Tap(screens, "LeaderboardPlayers", "OnHqClicked");
			m_step = 4;
		}
		else if (m_step == 5 && screens.IsAtScreen("RivalsList"))
		{
			Destroy(this);
		}
	}

	private static void Tap(FEScreenManager screens, string screen, string button)
	{
		Debug.Log("LeaderboardTap: " + button + " on " + screen);
		screens.FindScreen(screen).gameObject.SendMessage(button);
	}
}
