/*
 * Looks up one player's scores across points of interest, sending only the given player ID. The
 * parsed "scores" array is kept in the order received. Each element is built by Score.Read, which
 * wraps the raw table in a reader and fills medals, POI name, ID and rank.
 */
using System.Collections;

public class GetPlayerPOIScoresLogic : TransactionLogic
{
	public class Score
	{
		public int m_rank;

		public string m_poiName;

		public string m_osmid;

		public int m_medals = -1;

		public Score()
		{
		}

		/// <summary>
		/// Takes the HashTableSerialiser type. Read supplies a HashTableReader, which fills each
		/// field by reference.
		/// </summary>
		public void Serialise(HashTableSerialiser serialiser)
		{
			serialiser.Serialise("medals", ref m_medals);
			serialiser.Serialise("poiName", ref m_poiName);
			serialiser.Serialise("osmid", ref m_osmid);
			serialiser.Serialise("rank", ref m_rank);
		}

		public static Score Read(object ht)
		{
			Score score = new Score();
			HashTableReader serialiser = new HashTableReader(ht as Hashtable);
			score.Serialise(serialiser);
			return score;
		}
	}

	private string m_playerID;

	private Score[] m_scores;

	public GetPlayerPOIScoresLogic(string playerID)
		: base(0)
	{
		m_playerID = playerID;
	}

	public override string GetHandlerID()
	{
		return "getPlayerPOIScores";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = m_playerID;
	}

	protected override void Apply()
	{
	}

	protected override bool HandleResponse(string json)
	{
		HashTableReader hashTableReader = new HashTableReader(json);
		m_scores = hashTableReader.SerialiseArray("scores", m_scores, typeof(Score), Score.Read, null) as Score[];
		return true;
	}

	public Score[] GetScores()
	{
		return m_scores;
	}
}
