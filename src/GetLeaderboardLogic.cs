/*
 * Fetches one leaderboard by ID for the signed-in player, sending the ID with the player's ID and
 * auth token. The reply's "lb" array is read and sorted by ascending rank. The score array is only
 * set once HandleResponse has run, so the getters and the bounding-box helpers need a parsed reply
 * first.
 */
using System;
using System.Collections;
using UnityEngine;

public class GetLeaderboardLogic : TransactionLogic
{
	private string m_lbID = string.Empty;

	private LeaderboardScoreEntry[] m_scores;

	public GetLeaderboardLogic(string lbID)
		: base(0)
	{
		m_lbID = lbID;
	}

	public override string GetHandlerID()
	{
		return "getLeaderboard";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["lbID"] = m_lbID;
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
	}

	protected override void Apply()
	{
	}

	protected override bool HandleResponse(string json)
	{
		HashTableReader hashTableReader = new HashTableReader(json);
		m_scores = hashTableReader.SerialiseArray("lb", m_scores, typeof(LeaderboardScoreEntry), LeaderboardScoreEntry.Read, null) as LeaderboardScoreEntry[];
		// Orders entries by ascending m_rank. For example, ranks 3, 1, 2 come out as 1, 2, 3.
		Array.Sort(m_scores, (LeaderboardScoreEntry a, LeaderboardScoreEntry b) => (a.m_rank < b.m_rank) ? (-1) : ((b.m_rank < a.m_rank) ? 1 : 0));
		return true;
	}

	public string GetLeaderboardID()
	{
		return m_lbID;
	}

	public MapCoord GetMinLonLat()
	{
		// Seeds both axes with 180 so any entry's smaller value replaces it. With no entries the
		// seed itself is returned.
		MapCoord result = new MapCoord(180f, 180f);
		foreach (LeaderboardScoreEntry entry in m_scores)
		{
			result.Longitude = Mathf.Min(result.Longitude, entry.m_lonlat.Longitude);
			result.Latitude = Mathf.Min(result.Latitude, entry.m_lonlat.Latitude);
		}
		return result;
	}

	public MapCoord GetMaxLonLat()
	{
		MapCoord result = new MapCoord(-180f, -180f);
		foreach (LeaderboardScoreEntry entry in m_scores)
		{
			result.Longitude = Mathf.Max(result.Longitude, entry.m_lonlat.Longitude);
			result.Latitude = Mathf.Max(result.Latitude, entry.m_lonlat.Latitude);
		}
		return result;
	}

	public LeaderboardScoreEntry[] GetScores()
	{
		return m_scores;
	}
}
