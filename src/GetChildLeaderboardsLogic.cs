using System.Collections;

/// <summary>
/// Requests the leaderboards one level below a leaderboard (the countries of the world board, the
/// regions of a country, the cities of a region), each with its name, map area and score.
/// </summary>
public class GetChildLeaderboardsLogic : TransactionLogic
{
	public class ChildLeaderboard
	{
		public string m_id;

		public LeaderboardMetadata m_meta = new LeaderboardMetadata();

		// Medals of the leaderboard's players together.
		public int m_score;

		public int m_rank = -1;

		public static object Read(object ht)
		{
			ChildLeaderboard child = new ChildLeaderboard();
			HashTableReader reader = new HashTableReader(ht as Hashtable);
			reader.Serialise("id", ref child.m_id);
			reader.Serialise("score", ref child.m_score);
			reader.Serialise("rank", ref child.m_rank);
			child.m_meta.Serialise(reader);
			return child;
		}
	}

	private string m_lbID = string.Empty;

	private ChildLeaderboard[] m_children = new ChildLeaderboard[0];

	public GetChildLeaderboardsLogic(string lbID)
		: base(0)
	{
		m_lbID = lbID;
	}

	public override string GetHandlerID()
	{
		return "getChildLeaderboards";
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
		m_children = hashTableReader.SerialiseArray("lbs", m_children, typeof(ChildLeaderboard), ChildLeaderboard.Read, null) as ChildLeaderboard[];
		return true;
	}

	public string GetLeaderboardID()
	{
		return m_lbID;
	}

	public ChildLeaderboard[] GetChildren()
	{
		return m_children;
	}
}
