using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the leaderboards, child leaderboards, region event standings and the player's own ranks
/// that the server has sent, so screens can show them again without asking for them each time.
/// </summary>
public class PlayerLeaderboardCache
{
	// Seconds before a cached answer is asked for again.
	private const float LEADERBOARD_LIFETIME = 120.0f;
	private const float RANK_LIFETIME = 300.0f;

	private class Entry
	{
		public TransactionLogic m_logic;
		public float m_timeReceived;
	}

	private static PlayerLeaderboardCache g_instance = null;

	private ServerTransactionController m_registeredWith = null;
	private Dictionary<string, Entry> m_leaderboards = new Dictionary<string, Entry>();
	private Dictionary<string, Entry> m_childLeaderboards = new Dictionary<string, Entry>();
	private Dictionary<string, LeaderboardMetadata> m_metadata = new Dictionary<string, LeaderboardMetadata>();
	private Dictionary<string, int> m_ranks = new Dictionary<string, int>();
	private float m_ranksTime = -1.0f;
	private Entry m_eventLeaderboard = null;

	public static PlayerLeaderboardCache Instance()
	{
		if (g_instance == null)
		{
			g_instance = new PlayerLeaderboardCache();
		}
		// The server sends the player's ranks unasked (see IsRankOutOfDate), so the handler is
		// registered as soon as the transaction controller exists, and again with a new one.
		ServerTransactionController controller = ServerTransactionController.Instance();
		if (controller != null && (object)g_instance.m_registeredWith != controller)
		{
			controller.RegisterResponse("setPlayerRanks", g_instance.SetPlayerRanks);
			g_instance.m_registeredWith = controller;
		}
		return g_instance;
	}

	public void Clear()
	{
		m_leaderboards.Clear();
		m_childLeaderboards.Clear();
		m_metadata.Clear();
		m_ranks.Clear();
		m_ranksTime = -1.0f;
		m_eventLeaderboard = null;
	}

	/// <summary>
	/// Sent with requests that may carry fresh ranks back; the server then pushes "setPlayerRanks".
	/// </summary>
	public bool IsRankOutOfDate()
	{
		return m_ranksTime < 0.0f || Time.realtimeSinceStartup - m_ranksTime > RANK_LIFETIME;
	}

	/// <summary>
	/// The player's zero-based rank on the leaderboard, or -1 when not known.
	/// </summary>
	public int GetRank(string leaderboardID)
	{
		int rank;
		return (leaderboardID != null && m_ranks.TryGetValue(leaderboardID, out rank)) ? rank : -1;
	}

	public int GetRank(eLeaderboardLevel level)
	{
		return GetRank(PlayerData.GetRegionData().GetLeaderboardID(level));
	}

	/// <summary>
	/// True when the cached board was handed to the callback at once; otherwise it is fetched and the
	/// callback follows when it arrives.
	/// </summary>
	public bool GetLeaderboard(string leaderboardID, TransactionLogic.TransactionFinishedFunc callback)
	{
		return Fetch(m_leaderboards, leaderboardID, new GetLeaderboardLogic(leaderboardID), callback);
	}

	public bool GetChildLeaderboards(string leaderboardID, TransactionLogic.TransactionFinishedFunc callback)
	{
		return Fetch(m_childLeaderboards, leaderboardID, new GetChildLeaderboardsLogic(leaderboardID), callback);
	}

	/// <summary>
	/// Known metadata, else that of one of the player's own leaderboards, else a bare entry named by
	/// the ID.
	/// </summary>
	public LeaderboardMetadata GetMetadata(string leaderboardID)
	{
		LeaderboardMetadata meta;
		if (!m_metadata.TryGetValue(leaderboardID, out meta))
		{
			meta = PlayerData.GetRegionData().FindMetadata(leaderboardID);
			if (meta == null)
			{
				meta = new LeaderboardMetadata();
				meta.m_name = leaderboardID;
			}
			m_metadata[leaderboardID] = meta;
		}
		return meta;
	}

	public GetRegionEventDataLogic GetCachedEventLeaderboard()
	{
		return m_eventLeaderboard != null ? (GetRegionEventDataLogic)m_eventLeaderboard.m_logic : null;
	}

	/// <summary>
	/// -1 until the event standings have been fetched.
	/// </summary>
	public int GetRegionEventTeamScore(int teamIndex)
	{
		GetRegionEventDataLogic logic = GetCachedEventLeaderboard();
		return logic != null ? logic.GetTeamScore(teamIndex) : -1;
	}

	public void GetEventLeaderboard(TransactionLogic.TransactionFinishedFunc callback)
	{
		if (IsFresh(m_eventLeaderboard))
		{
			callback(m_eventLeaderboard.m_logic);
		}
		else
		{
			FetchEventData(callback);
		}
	}

	public void ForceGetEventData()
	{
		FetchEventData(null);
	}

	private void FetchEventData(TransactionLogic.TransactionFinishedFunc callback)
	{
		new GetRegionEventDataLogic().Submit(delegate(TransactionLogic logic)
		{
			if (logic.HasSucceded())
			{
				m_eventLeaderboard = NewEntry(logic);
				if (callback != null)
				{
					callback(logic);
				}
			}
		});
	}

	private bool Fetch(Dictionary<string, Entry> cache, string leaderboardID, TransactionLogic request, TransactionLogic.TransactionFinishedFunc callback)
	{
		Entry entry;
		if (cache.TryGetValue(leaderboardID, out entry) && IsFresh(entry))
		{
			callback(entry.m_logic);
			return true;
		}
		// Failed requests are left to the transaction error handling; the callback only gets
		// boards that arrived.
		request.Submit(delegate(TransactionLogic logic)
		{
			if (logic.HasSucceded())
			{
				cache[leaderboardID] = NewEntry(logic);
				NoteOwnRank(leaderboardID, logic as GetLeaderboardLogic);
				callback(logic);
			}
		});
		return false;
	}

	private void NoteOwnRank(string leaderboardID, GetLeaderboardLogic logic)
	{
		if (logic == null || logic.GetScores() == null)
		{
			return;
		}
		foreach (LeaderboardScoreEntry score in logic.GetScores())
		{
			if (score.m_playerID == PlayerData.GetPlayerID())
			{
				m_ranks[leaderboardID] = score.m_rank;
			}
		}
	}

	/// <summary>
	/// The push holds the player's zero-based rank keyed by leaderboard ID.
	/// </summary>
	private void SetPlayerRanks(string json, double sendTime, double recvTime, string transactionType)
	{
		Hashtable ranks = MiniJSON.JsonDecode(json) as Hashtable;
		if (ranks == null)
		{
			return;
		}
		m_ranks.Clear();
		foreach (DictionaryEntry rank in ranks)
		{
			m_ranks[rank.Key as string] = Convert.ToInt32(rank.Value);
		}
		m_ranksTime = Time.realtimeSinceStartup;
	}

	private static Entry NewEntry(TransactionLogic logic)
	{
		Entry entry = new Entry();
		entry.m_logic = logic;
		entry.m_timeReceived = Time.realtimeSinceStartup;
		return entry;
	}

	private static bool IsFresh(Entry entry)
	{
		return entry != null && Time.realtimeSinceStartup - entry.m_timeReceived < LEADERBOARD_LIFETIME;
	}
}
