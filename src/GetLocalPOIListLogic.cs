/*
 * Requests the points of interest in a rectangle of map tiles and keeps the parsed "pois" array. A
 * caller can then take the whole array, or use AddPOIsToList to take only those on one tile, so
 * one request can serve several tiles.
 */
using System.Collections;
using System.Collections.Generic;

public class GetLocalPOIListLogic : TransactionLogic
{
	private int m_tileXMin = -1;

	private int m_tileXMax = -1;

	private int m_tileYMin = -1;

	private int m_tileYMax = -1;

	private MapPOI[] m_pois;

	/// <summary>
	/// In the single-tile form min and max are the same tile, so the range holds exactly one tile.
	/// </summary>
	public GetLocalPOIListLogic(int tileX, int tileY)
		: base(0)
	{
		m_tileXMin = tileX;
		m_tileXMax = tileX;
		m_tileYMin = tileY;
		m_tileYMax = tileY;
	}

	public GetLocalPOIListLogic(int xMin, int xMax, int yMin, int yMax)
		: base(0)
	{
		m_tileXMin = xMin;
		m_tileXMax = xMax;
		m_tileYMin = yMin;
		m_tileYMax = yMax;
	}

	public override string GetHandlerID()
	{
		return "getLocalPOIList";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["xMin"] = m_tileXMin;
		ht["xMax"] = m_tileXMax;
		ht["yMin"] = m_tileYMin;
		ht["yMax"] = m_tileYMax;
	}

	protected override void Apply()
	{
	}

	protected override bool HandleResponse(string json)
	{
		HashTableReader hashTableReader = new HashTableReader(json);
		m_pois = hashTableReader.SerialiseArray("pois", m_pois, typeof(MapPOI), MapPOI.Read, null) as MapPOI[];
		return true;
	}

	public MapPOI[] GetPOIs()
	{
		return m_pois;
	}

	public void AddPOIsToList(int tileX, int tileY, ref List<MapPOI> poisOut)
	{
		// Needs a parsed reply. It matches the exact tile pair and appends to the caller's list
		// without clearing it.
		foreach (MapPOI poi in m_pois)
		{
			if (poi.tileX == tileX && poi.tileY == tileY)
			{
				poisOut.Add(poi);
			}
		}
	}
}
