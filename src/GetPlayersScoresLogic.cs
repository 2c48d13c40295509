/*
 * Fetches medal scores for a given list of players and returns one entry per requested player,
 * sorted by medals. The list is only built once HandleResponse has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class GetPlayersScoresLogic : TransactionLogic
{
	private string[] m_playerIDs;

	private List<LeaderboardPlayerScore> m_scores;

	public GetPlayersScoresLogic(string[] playerIDs)
		: base(0)
	{
		m_playerIDs = playerIDs;
	}

	public override string GetHandlerID()
	{
		return "getPlayersScores";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerIDs"] = m_playerIDs;
	}

	protected override void Apply()
	{
	}

	protected override bool HandleResponse(string json)
	{
		HashTableReader hashTableReader = new HashTableReader(json);
		LeaderboardPlayerScore[] receivedScores = hashTableReader.SerialiseArray("scores", null, typeof(LeaderboardPlayerScore), LeaderboardPlayerScore.Read, null) as LeaderboardPlayerScore[];
		m_scores = new List<LeaderboardPlayerScore>(m_playerIDs.Length);
		m_scores.AddRange(receivedScores);
		List<string> receivedIDs = new List<string>(receivedScores.Length);
		foreach (LeaderboardPlayerScore score in receivedScores)
		{
			receivedIDs.Add(score.m_playerID);
		}
		// A requested player missing from the reply gets a placeholder entry that carries only
		// their ID, so the list covers everyone asked for.
		foreach (string playerID in m_playerIDs)
		{
			if (!receivedIDs.Contains(playerID))
			{
				m_scores.Add(new LeaderboardPlayerScore { m_playerID = playerID });
			}
		}
		// Sorts by medals descending, with ties broken by player ID ascending. For example,
		// (b,10), (a,3), (c,10) becomes (b,10), (c,10), (a,3).
		m_scores.Sort((LeaderboardPlayerScore a, LeaderboardPlayerScore b) => (a.m_medals <= b.m_medals) ? ((a.m_medals >= b.m_medals) ? a.m_playerID.CompareTo(b.m_playerID) : 1) : (-1));
		return true;
	}

	public List<LeaderboardPlayerScore> GetScores()
	{
		return m_scores;
	}
}
