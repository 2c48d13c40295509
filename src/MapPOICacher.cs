/*
 * Keeps a cache of zoom-11 point-of-interest tiles around a centre tile and reports their POIs
 * through a caller-supplied callback. CachePOIs takes the 3x3 block of tiles around a coordinate.
 * Tiles whose state is fresh are reported at once, and the others are queued. The ProcessQueue
 * coroutine, started in Awake, takes the queue head, creates the tile if needed, fetches state
 * when it is stale, reports its POIs and only then dequeues it. At 50 cached tiles,
 * ReleaseWorstTile drops a far, unqueued tile and reports its POIs as removed, while "poiUnlocked"
 * server messages update cached tiles in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapPOICacher : MonoBehaviour
{
	public delegate void POIAddRemoveCallback(MapPOI newPoi, bool added);

	POIAddRemoveCallback m_poiAddRemoveCallback;

	bool m_cachingCancelled;

	/// <summary>
	/// -1 matches no real tile, so the first CachePOIs call always goes on to queue tiles.
	/// </summary>
	int m_xTile = -1, m_yTile = -1;

	Dictionary<string, MapTilePOI> m_tiles = new Dictionary<string, MapTilePOI>(64);

	List<QueuedItem> m_queue = new List<QueuedItem>(8);

	class QueuedItem
	{
		public int xTile, yTile;

		public QueuedItem(int x, int y)
		{
			xTile = x;
			yTile = y;
		}
	}

	void Awake()
	{
		g_instance = this;

		StartCoroutine(ProcessQueue());
	}

	void Start()
	{
		ServerTransactionController.Instance().RegisterResponse("poiUnlocked", new ServerTransactionController.ResponseHandlerFunc(PoiUnlocked));
	}

	private void PoiUnlocked(string json, double sendTime, double recvTime, string transactionType)
	{
		HashTableReader reader = new HashTableReader(json);

		reader.Push("poi");
		
		MapPOI poi = new MapPOI();
		poi.Serialise(reader);

		reader.Pop();
		
		reader.Push("state");

		MapPOIState state = new MapPOIState();
		state.Serialise(reader);

		reader.Pop();

		poi.m_state = state;

		// Tile keys use the same "x_y" form as CachePOIs, so tile 5,7 gives "5_7"; a POI whose
		// tile is not cached is not stored anywhere.
		string tileId = poi.tileX + "_" + poi.tileY;		

		// add the poi to its tile if that tile is cached
		MapTilePOI currentTile = null;
		if (m_tiles.TryGetValue(tileId, out currentTile))
		{
			currentTile.AddPOI(poi);
		}
	}

	public MapPOI FindClosestPOI(MapCoord coord)
	{
		MapPOI closestPoi = null;
		float closestDistSq = float.MaxValue;

		foreach (MapTilePOI t in m_tiles.Values)
		{
			foreach(MapPOI poi in t.POIs.Values)
			{
				float distSq = (poi.coord - coord).sqrMagnitude;
				if(distSq < closestDistSq)
				{
					closestDistSq = distSq;
					closestPoi = poi;
				}
			}
		}

		return closestPoi;
	}

	public void CachePOIs(MapCoord coord, POIAddRemoveCallback callback)
	{
		m_poiAddRemoveCallback = callback;

		int centreX, centreY;
		MapUtils.GetTiles(coord, 11, out centreX, out centreY);

		// When the centre tile is unchanged nothing is reported or queued, though the new callback
		// has already been stored.
		if (centreX == m_xTile && centreY == m_yTile)
			return;		

		// work out the bounds
		MapBounds bounds =  TileManager.Instance().Bounds;
		Vector2 size = bounds.MaxCoord - bounds.MinCoord;
		// Bounds the size of the tile manager's current area, placed at coord; tiles not
		// overlapping it are skipped below.
		MapBounds fakeBounds = new MapBounds(coord, size.x, size.y);

		int maxTile = MapUtils.GetCountTiles(11);

		// Clamped to the tile grid, so a centre of 0 gives xMin 0 and only two columns.
		int xMin = Mathf.Max(centreX - 1, 0);
		int xMax = Mathf.Min(centreX + 1, maxTile - 1);

		int yMin = Mathf.Max(centreY - 1, 0);
		int yMax = Mathf.Min(centreY + 1, maxTile - 1);


		for (int x = xMin; x <= xMax; x++)
		{
			for (int y = yMin; y <= yMax; y++)
			{
				string tileId = x + "_" + y;

				// see if we've already cached this tile
				MapTilePOI currentTile = null;
				m_tiles.TryGetValue(tileId, out currentTile);

				// A fresh tile's POIs are reported again on each call, so the callback can receive
				// the same POI more than once.
				if(currentTile!=null && currentTile.HasValidStateData())
				{
					foreach(MapPOI tPoi in currentTile.POIs.Values)
					{
						m_poiAddRemoveCallback(tPoi, true);
					}
					continue;
				}

				// check if the tile is in the queue already
				bool tileInQueue = false;
				foreach (QueuedItem q in m_queue)
				{
					if (q.xTile == x && q.yTile == y)
					{
						tileInQueue = true;
						break;
					}
				}

				if (tileInQueue)
					continue;

				// make sure it's within the bounds of the map
				MapBounds tileBounds = MapUtils.GetTileBounds(x, y, 11);
				if (!tileBounds.Overlaps(fakeBounds))
					continue;
				
				// not in queue, queue it up
				m_queue.Add(new QueuedItem(x, y));
			}
		}

		m_xTile = centreX;
		m_yTile = centreY;

		UpdateStats();
	}

	IEnumerator ProcessQueue()
	{
		while (true)
		{
			while (m_queue.Count == 0)
				yield return 0;

			// If StopCaching runs while a request is pending, this item's POIs are not reported
			// and RemoveAt is skipped, since the queue was already cleared.
			m_cachingCancelled = false;
			QueuedItem item = m_queue[0];

			string tileId = item.xTile + "_" + item.yTile;

			// see if we've already cached this tile
			MapTilePOI poiTile = null;
			m_tiles.TryGetValue(tileId, out poiTile);

			// New tiles load any unexpired POI file from disk in their constructor.
			if (poiTile == null)
			{
				// try releasing a tile
				if (m_tiles.Count >= 50)
				{
					ReleaseWorstTile();
				}

				poiTile = new MapTilePOI(item.xTile, item.yTile);
				m_tiles[tileId] = poiTile;

				UpdateStats();
			}



			// if this tile does not have valid state data, get it
			if (!poiTile.HasValidStateData())
			{
				// request it
				GetLocalPOIStatesLogic getStateslogic = new GetLocalPOIStatesLogic(poiTile.X, poiTile.Y, poiTile.POIs.Count);
				getStateslogic.Submit(null);

				while (!getStateslogic.IsFinished())
					yield return 0;

				// On failure the tile stays without fresh state, but its POIs are still reported
				// and it is dequeued, so a later CachePOIs call can queue it again.
				if (getStateslogic.HasSucceded())
				{
					poiTile.SetSRData(getStateslogic.GetPOIs());
					poiTile.SetSRStateData(getStateslogic.GetPOIStates());
				}
			}

			if (!m_cachingCancelled)
			{
				foreach (MapPOI poi in poiTile.POIs.Values)
				{
					m_poiAddRemoveCallback(poi, true);
				}

				// Dequeued only when finished, so CachePOIs and ReleaseWorstTile still treat the
				// tile as in progress while its request runs.
				m_queue.RemoveAt(0);

				UpdateStats();
			}
		}
	}

	public void StopCaching()
	{
		m_queue.Clear();
		m_cachingCancelled = true;
	}

	void ReleaseWorstTile()
	{
		// Distance is squared and in tile units: for centre (10,10) and tile (12,13) it is 4+9=13.
		// Queued tiles are never picked, and if every tile is queued nothing is released.
		Vector2 centre = new Vector2(m_xTile, m_yTile);
		string worstTile = null;
		float worstDist = 0;
		foreach (KeyValuePair<string, MapTilePOI> tile in m_tiles)
		{
			int xTile = tile.Value.X;
			int yTile = tile.Value.Y;

			bool inQueue = false;
			foreach (QueuedItem q in m_queue)
			{
				if (xTile == q.xTile && yTile == q.yTile)
				{
					inQueue = true;
					break;
				}
			}

			if (!inQueue)
			{
				Vector2 tileCoord = new Vector2(xTile, yTile);
				float dist = (tileCoord - centre).sqrMagnitude;
				if (dist > worstDist)
				{
					worstDist = dist;
					worstTile = tile.Key;
				}
			}
		}

		if (worstTile != null)
		{
			Assert.Test(m_poiAddRemoveCallback != null, "NO POI CALLBACK");

			// telegraph to sector system that they need to delete the poi
			foreach (MapPOI poi in m_tiles[worstTile].POIs.Values)
			{
				m_poiAddRemoveCallback(poi, false);
			}

			m_tiles.Remove(worstTile);
		}
	}

	void UpdateStats()
	{
		if (DebugStats.Instance() != null)
		{
			DebugStats.Instance().AddStat("MapPOICacher", "Cached POI tiles: " + m_tiles.Count.ToString() + "/" + 50 + ", Queue: " + m_queue.Count);
		}
	}

	static MapPOICacher g_instance = null;
	public static MapPOICacher Instance()
	{

		return g_instance;
	}
}
