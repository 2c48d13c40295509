/*
 * Requests player bases inside the box between two map coordinates, sending both corners and a
 * medal count under "med". The reply is a bare JSON array. Every entry in it is added to the
 * PlayerBaseCache singleton, but only some are kept in m_bases.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GetOpponentsInAreaLogic : TransactionLogic
{
	private MapCoord m_min;

	private MapCoord m_max;

	private int m_medals = -1;

	public List<LiteBaseData> m_bases;

	public GetOpponentsInAreaLogic(MapCoord min, MapCoord max, int medals)
		: base(0)
	{
		m_min = min;
		m_max = max;
		m_medals = medals;
	}

	public override string GetHandlerID()
	{
		return "getOpponentsInArea";
	}

	protected override void GetData(Hashtable ht)
	{
		HashTableWriter hashTableWriter = new HashTableWriter(ht);
		m_min.Serialise("min", hashTableWriter);
		m_max.Serialise("max", hashTableWriter);
		hashTableWriter.Serialise("med", ref m_medals);
	}

	protected override void Apply()
	{
	}

	protected override bool HandleResponse(string json)
	{
		ArrayList entries = (ArrayList)MiniJSON.JsonDecode(json);
		string playerID = PlayerData.GetPlayerID();
		m_bases = new List<LiteBaseData>(entries.Count);
		foreach (object entry in entries)
		{
			HashTableReader serialiser = new HashTableReader(entry as Hashtable);
			LiteBaseData liteBaseData = PlayerBaseCache.Instance().AddLiteBase(serialiser);
			// An entry is kept only if it has at least 5 medals, its player is not yet in m_bases,
			// and it is not the local player. For example, two entries for the same player with 8
			// and 6 medals keep just the first.
			if (liteBaseData.m_medals >= 5 && !ResultsContainsPlayer(liteBaseData.m_playerID) && liteBaseData.m_playerID != playerID)
			{
				m_bases.Add(liteBaseData);
			}
		}
		return true;
	}

	/// <summary>
	/// Scans m_bases linearly by player ID.
	/// </summary>
	private bool ResultsContainsPlayer(string playerID)
	{
		foreach (LiteBaseData liteBase in m_bases)
		{
			if (liteBase.m_playerID == playerID)
			{
				return true;
			}
		}
		return false;
	}
}
