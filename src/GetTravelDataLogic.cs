/*
 * Loads travel information for a region: player scores, per-region medal totals and per-region map
 * info. Player scores are kept as an array, region scores as a list with duplicates dropped, and
 * region info as a dictionary keyed by region ID. The public fields are filled only by
 * HandleResponse, so they stay null until a reply has been parsed.
 */
using System.Collections;
using System.Collections.Generic;

public class GetTravelDataLogic : TransactionLogic
{
	public class PlayerScore
	{
		public string m_playerID;

		public string m_regionID;

		public int m_medals = -1;

		public int m_rank = -1;

		public PlayerScore()
		{
		}

		public void Serialise(HashTableReader serialiser)
		{
			serialiser.Serialise("playerID", ref m_playerID);
			serialiser.Serialise("regionID", ref m_regionID);
			serialiser.Serialise("medals", ref m_medals);
			serialiser.Serialise("rank", ref m_rank);
		}

		public static PlayerScore Read(object ht)
		{
			PlayerScore playerScore = new PlayerScore();
			HashTableReader serialiser = new HashTableReader(ht as Hashtable);
			playerScore.Serialise(serialiser);
			return playerScore;
		}
	}

	public class RegionScore
	{
		public string m_regionID;

		public int m_medals = -1;

		public RegionScore()
		{
		}

		public void Serialise(HashTableReader serialiser)
		{
			serialiser.Serialise("regionID", ref m_regionID);
			serialiser.Serialise("medals", ref m_medals);
		}

		public static RegionScore Read(object ht)
		{
			RegionScore regionScore = new RegionScore();
			HashTableReader serialiser = new HashTableReader(ht as Hashtable);
			regionScore.Serialise(serialiser);
			return regionScore;
		}
	}

	public class RegionInfo
	{
		public string m_regionID;

		public string m_name;

		/// <summary>
		/// Each coordinate starts at 0,0 and is filled in place by its own Serialise call.
		/// </summary>
		public MapCoord m_lonlat = new MapCoord(0f, 0f);

		public MapCoord m_min = new MapCoord(0f, 0f);

		public MapCoord m_max = new MapCoord(0f, 0f);

		public RegionInfo()
		{
		}

		public void Serialise(HashTableReader serialiser)
		{
			serialiser.Serialise("regionID", ref m_regionID);
			serialiser.Serialise("name", ref m_name);
			// The three coordinates sit inside a nested "meta" object. Push enters it and Pop
			// leaves it, so later reads return to the entry's top level.
			serialiser.Push("meta");
			m_lonlat.Serialise("lonlat", serialiser);
			m_min.Serialise("min", serialiser);
			m_max.Serialise("max", serialiser);
			serialiser.Pop();
		}

		public static RegionInfo Read(object ht)
		{
			RegionInfo regionInfo = new RegionInfo();
			HashTableReader serialiser = new HashTableReader(ht as Hashtable);
			regionInfo.Serialise(serialiser);
			return regionInfo;
		}
	}

	public PlayerScore[] m_playerScores;

	public List<RegionScore> m_regionScores;

	public Dictionary<string, RegionInfo> m_regionInfo;

	private string m_regionID;

	public GetTravelDataLogic(string regionID)
		: base(TransactionLogic.eProperties.ORDER_DEPENDENT)
	{
		m_regionID = regionID;
	}

	public override string GetHandlerID()
	{
		return "getTravelData";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["regionID"] = m_regionID;
	}

	protected override void Apply()
	{
	}

	protected override bool HandleResponse(string json)
	{
		HashTableReader hashTableReader = new HashTableReader(json);
		// Player scores are stored as returned, with no de-duplication.
		m_playerScores = hashTableReader.SerialiseArray("players", m_playerScores, typeof(PlayerScore), PlayerScore.Read, null) as PlayerScore[];
		RegionScore[] regionScores = hashTableReader.SerialiseArray("regions", null, typeof(RegionScore), RegionScore.Read, null) as RegionScore[];
		m_regionScores = new List<RegionScore>(regionScores.Length);
		// Tracks the region IDs already taken. The 32 is only the starting capacity.
		List<string> seenRegionIDs = new List<string>(32);
		foreach (RegionScore regionScore in regionScores)
		{
			// The first score for a region wins and order is kept. For example, A 10, B 4, A 7
			// yields A 10, B 4.
			if (!seenRegionIDs.Contains(regionScore.m_regionID))
			{
				seenRegionIDs.Add(regionScore.m_regionID);
				m_regionScores.Add(regionScore);
			}
		}
		RegionInfo[] regionInfos = hashTableReader.SerialiseArray("info", null, typeof(RegionInfo), RegionInfo.Read, null) as RegionInfo[];
		m_regionInfo = new Dictionary<string, RegionInfo>(regionInfos.Length);
		foreach (RegionInfo regionInfo in regionInfos)
		{
			// Assigning through the indexer means a repeated region ID overwrites the earlier
			// info, so here the last one wins, unlike the scores above.
			m_regionInfo[regionInfo.m_regionID] = regionInfo;
		}
		return true;
	}
}
