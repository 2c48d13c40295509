/*
 * Fetches the score table and current state for one point of interest, sending the player's
 * credentials, the POI's ID and its tile. The reply's "state" object is read straight into the
 * MapPOI passed to the constructor, so the caller's object is updated in place.
 */
using System.Collections;

public class GetPOIAttackDataLogic : TransactionLogic
{
	private MapPOI m_poi;

	private PlayerPOIScore[] m_scores;

	public GetPOIAttackDataLogic(MapPOI poi)
		: base(0)
	{
		m_poi = poi;
	}

	public override string GetHandlerID()
	{
		return "getPOIAttackData";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["osmid"] = m_poi.id;
		MapUtils.GetTiles(m_poi.coord, 11, out int tileX, out int tileY);
		ht["tileX"] = tileX;
		ht["tileY"] = tileY;
	}

	protected override void Apply()
	{
	}

	protected override bool HandleResponse(string json)
	{
		HashTableReader hashTableReader = new HashTableReader(json);
		m_scores = hashTableReader.SerialiseArray("scores", m_scores, typeof(PlayerPOIScore), PlayerPOIScore.Read, null) as PlayerPOIScore[];
		if (m_poi.m_state == null)
		{
			m_poi.m_state = new MapPOIState();
		}
		hashTableReader.Push("state");
		m_poi.m_state.Serialise(hashTableReader);
		hashTableReader.Pop();
		return true;
	}

	public int GetAIMedalsReward()
	{
		return 5;
	}

	public PlayerPOIScore[] GetScores()
	{
		return m_scores;
	}
}
