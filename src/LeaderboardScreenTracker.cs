using System.Collections.Generic;
using UnityEngine;

// Analytics for a visit to the leaderboards: how long it lasted and how many boards were looked at,
// logged when the player leaves, plus an event for each board shown and each attack started there.
public class LeaderboardScreenTracker
{
	private static LeaderboardScreenTracker g_instance = null;

	private float m_enterTime = -1f;
	private int m_playerBoardsShown;
	private int m_regionBoardsShown;

	public static LeaderboardScreenTracker Instance()
	{
		if (g_instance == null)
		{
			g_instance = new LeaderboardScreenTracker();
		}
		return g_instance;
	}

	public void LeaderboardsEntered()
	{
		m_enterTime = Time.realtimeSinceStartup;
		m_playerBoardsShown = 0;
		m_regionBoardsShown = 0;
		LogEvent("leaderboards_entered", null, null);
	}

	public void LeaderboardsExited()
	{
		// Leaving without a recorded entry logs nothing, so a visit is never counted twice.
		if (m_enterTime < 0f)
		{
			return;
		}
		Dictionary<string, string> parameters = AnalyticsTracker.Instance().GetParamsDictionary();
		parameters.Add("seconds", Mathf.RoundToInt(Time.realtimeSinceStartup - m_enterTime).ToString());
		parameters.Add("player_boards", m_playerBoardsShown.ToString());
		parameters.Add("region_boards", m_regionBoardsShown.ToString());
		AnalyticsTracker.Instance().LogEvent("leaderboards_exited", parameters);
		m_enterTime = -1f;
	}

	public void LogShowCurrentPlayers(string leaderboardID)
	{
		LogEvent("leaderboard_show_players", "leaderboard", leaderboardID);
	}

	public void LogShowChildRegion(string leaderboardID)
	{
		m_regionBoardsShown++;
		LogEvent("leaderboard_show_regions", "leaderboard", leaderboardID);
	}

	// Counted when the players screen opens, whichever way it was reached.
	public void EnterPlayerLeaderboard()
	{
		m_playerBoardsShown++;
	}

	public void AttackPlayer(string playerID, string leaderboardID)
	{
		Dictionary<string, string> parameters = AnalyticsTracker.Instance().GetParamsDictionary();
		parameters.Add("target", playerID);
		parameters.Add("leaderboard", leaderboardID);
		AnalyticsTracker.Instance().LogEvent("leaderboard_attack", parameters);
	}

	private static void LogEvent(string eventName, string key, string value)
	{
		Dictionary<string, string> parameters = AnalyticsTracker.Instance().GetParamsDictionary();
		if (key != null)
		{
			parameters.Add(key, value);
		}
		AnalyticsTracker.Instance().LogEvent(eventName, parameters);
	}
}
