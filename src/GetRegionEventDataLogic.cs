/*
 * Loads the current region event: per-team totals, the per-player score list and, when present,
 * rewards passed to the shared RegionEventData. Scores come back sorted by ascending rank. The
 * lookup and update helpers scan them linearly, act on the first entry with a matching player ID,
 * and need a parsed reply.
 */
using System;
using System.Collections;
using UnityEngine;

public class GetRegionEventDataLogic : TransactionLogic
{
	/// <summary>
	/// A leaderboard entry plus the player's team, which is read from "team" before the base
	/// fields.
	/// </summary>
	public class PlayerEventScore : LeaderboardScoreEntry
	{
		public int m_team = -1;

		public PlayerEventScore()
		{
		}

		public void Serialise(HashTableReader serialiser)
		{
			serialiser.Serialise("team", ref m_team);
			base.Serialise(serialiser);
		}

		public static PlayerEventScore Read(object ht)
		{
			PlayerEventScore playerEventScore = new PlayerEventScore();
			HashTableReader serialiser = new HashTableReader(ht as Hashtable);
			playerEventScore.Serialise(serialiser);
			return playerEventScore;
		}
	}

	private int[] m_teamScores;

	private PlayerEventScore[] m_scores;

	public GetRegionEventDataLogic()
		: base(0)
	{
	}

	public override string GetHandlerID()
	{
		return "getRegionEventData";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
	}

	protected override void Apply()
	{
	}

	protected override bool HandleResponse(string json)
	{
		HashTableReader hashTableReader = new HashTableReader(json);
		// Team totals are read as plain ints. GetTeamScore indexes this array directly, so a team
		// index must lie in 0..GetNumTeams()-1.
		m_teamScores = hashTableReader.SerialiseArray("teamScores", m_teamScores, typeof(int), HashTableReader.StaticCastInt, HashTableWriter.Passthrough) as int[];
		m_scores = (hashTableReader.SerialiseArray("scores", m_scores, typeof(PlayerEventScore), PlayerEventScore.Read, null) as PlayerEventScore[]);
		// Sorting is skipped for a null or empty array. Otherwise ranks 2, 1 become 1, 2.
		if (m_scores != null && m_scores.Length > 0)
		{
			Array.Sort(m_scores, (PlayerEventScore a, PlayerEventScore b) => (a.m_rank < b.m_rank) ? (-1) : ((a.m_rank > b.m_rank) ? 1 : 0));
		}
		RegionEventData regionEventData = PlayerData.GetRegionEventData();
		// Rewards are forwarded only if the reply holds a "setPlayerRewards" object.
		if (hashTableReader.Push("setPlayerRewards"))
		{
			regionEventData.SetRewards(hashTableReader.GetHashtable());
		}
		hashTableReader.Pop();
		return true;
	}

	public int GetTeamScore(int teamIndex)
	{
		return m_teamScores[teamIndex];
	}

	public int GetNumTeams()
	{
		return m_teamScores.Length;
	}

	public PlayerEventScore[] GetScores()
	{
		return m_scores;
	}

	public int GetPlayerScore(string playerID)
	{
		foreach (PlayerEventScore score in m_scores)
		{
			if (score.m_playerID == playerID)
			{
				return score.m_score;
			}
		}
		// A player who is not in the list scores 0.
		return 0;
	}

	public void UpdatePlayerImmuneTime(string playerID, double newImmuneTime)
	{
		foreach (PlayerEventScore score in m_scores)
		{
			if (score.m_playerID == playerID)
			{
				score.m_immuneTime = newImmuneTime;
				break;
			}
		}
	}
}
