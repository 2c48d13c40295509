/*
 * Requests a page of the score table for one point of interest, described by its ID, a start
 * offset and an entry count. The "scores" array is kept as returned, with no sorting. This request
 * sends no player ID or auth token.
 */
using System.Collections;

public class GetPOILeaderboardLogic : TransactionLogic
{
	private string m_osmid = string.Empty;

	private int m_offset = -1;

	private int m_count = -1;

	private PlayerPOIScore[] m_scores;

	public GetPOILeaderboardLogic(string osmid, int offset, int count)
		: base(0)
	{
		m_osmid = osmid;
		m_offset = offset;
		m_count = count;
	}

	public override string GetHandlerID()
	{
		return "getPOILeaderboard";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["osmid"] = m_osmid;
		ht["offset"] = m_offset;
		ht["count"] = m_count;
	}

	protected override void Apply()
	{
	}

	protected override bool HandleResponse(string json)
	{
		HashTableReader hashTableReader = new HashTableReader(json);
		m_scores = hashTableReader.SerialiseArray("scores", m_scores, typeof(PlayerPOIScore), PlayerPOIScore.Read, null) as PlayerPOIScore[];
		return true;
	}

	public PlayerPOIScore[] GetScores()
	{
		return m_scores;
	}
}
