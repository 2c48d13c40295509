using UnityEngine;


using System.Collections;
using System.Collections.Generic;

public class MapWayCacher : MonoBehaviour
{
	/// <summary>
	/// Tiles are always fetched and keyed at this zoom, whatever the view zoom is.
	/// </summary>
	private const int CACHE_ZOOM_LEVEL = 13;
	private const int CACHE_MATRIX_SIZE = 5;

	/// <summary>
	/// int.MinValue ensures the first CacheWays call never matches and always fills the queue.
	/// </summary>
	private int m_xTile = int.MinValue;
	private int m_yTile = int.MinValue;
	
	private Dictionary<string, MapTileWays> m_tiles = new Dictionary<string, MapTileWays>(64);
	private List<TileCoord> m_queue = new List<TileCoord>(9);

	private class TileCoord
	{
		public int x;
		public int y;

		public TileCoord(int _x, int _y)
		{
			x = _x;
			y = _y;
		}
	}

	public delegate void WaysCallback(List<MapTileWays> ways);

	private static MapWayCacher g_instance = null;

	void Awake()
	{
		g_instance = this;
		StartCoroutine(ProcessQueue());
	}

	public void CacheWays(MapCoord coord)
	{
		int xTile = 0;
		int yTile = 0;
		
		MapUtils.GetTiles(coord, CACHE_ZOOM_LEVEL, out xTile, out yTile);
		
		if (xTile == m_xTile && yTile == m_yTile)
		{
			return;
		}

		m_xTile = xTile;
		m_yTile = yTile;
		
		// Clearing drops every pending tile, including tiles queued by ReturnWays.
		m_queue.Clear();
		
		// http://en.wikipedia.org/wiki/Ulam_spiral
		int x = 0;
		int y = 0;
		int deltaX = 0;
		int deltaY = -1;
		int matrixSize = CACHE_MATRIX_SIZE;
		int tileCount = matrixSize * matrixSize;

		// Walks 25 steps in a square spiral out from the centre, so the nearest tiles are queued
		// first.
		for(int i = 0; i < tileCount; ++i)
		{
			if(-(xTile / 2) < x && x <= xTile / 2 && -(yTile / 2) < y && y <= yTile / 2)
			{
				m_queue.Add(new TileCoord(xTile + x, yTile + y));
			}

			// A corner of the spiral is reached here, so the step direction turns 90 degrees.
			if(x == y || ((x < 0) && (x == -y)) || ((x > 0) && (x == 1 - y)))
			{
				matrixSize = deltaX;
				deltaX = -deltaY;
				deltaY = matrixSize;
			}

			x += deltaX;
			y += deltaY;
		}
	}
	
	public void GetTileWays(MapCoord min, MapCoord max, WaysCallback callback)
	{
		StartCoroutine(ReturnWays(min, max, callback));
	}

	/// <summary>
	/// Waits up to 10 seconds of real time. The callback receives only valid tiles, which may be an
	/// empty list.
	/// </summary>
	private IEnumerator ReturnWays(MapCoord min, MapCoord max, WaysCallback callback)
	{
		int x1 = 0;
		int y1 = 0;

		MapUtils.GetTiles(min, CACHE_ZOOM_LEVEL, out x1, out y1);

		int x2 = 0;
		int y2 = 0;

		MapUtils.GetTiles(max, CACHE_ZOOM_LEVEL, out x2, out y2);

		int xMin = Mathf.Min(x1, x2);
		int xMax = Mathf.Max(x1, x2);

		int yMin = Mathf.Min(y1, y2);
		int yMax = Mathf.Max(y1, y2);

		for(int x = xMin; x <= xMax; ++x)
		{
			for(int y = yMin; y <= yMax; ++y)
			{
				m_queue.Add(new TileCoord(x, y));
			}
		}

		float timeout = Time.realtimeSinceStartup + 10f;//Need to put a timeout here as we use tile coordinates to hash and not the actual min/max of the collider
		//For example if we jump elsewhere on the map because we are zoomed way out, the tile coordinate system would have treated the point as if the clicked location was at our
		//current camera location.

		bool waiting = true;

		while(waiting && Time.realtimeSinceStartup < timeout)
		{
			waiting = false;

			for(int x = xMin; x <= xMax; ++x)
			{
				for(int y = yMin; y <= yMax; ++y)
				{
					// The key format "x_y" must match the one built in ProcessQueue.
					string tileId = x.ToString() + "_" + y.ToString();
					if(!m_tiles.ContainsKey(tileId) || !m_tiles[tileId].IsValid())
					{
						waiting = true;
					}
				}
			}

			if(waiting)
			{
				yield return 0;
			}
		}

		List<MapTileWays> ways = new List<MapTileWays>();

		for(int x = xMin; x <= xMax; ++x)
		{
			for(int y = yMin; y <= yMax; ++y)
			{
				string tileId = x.ToString() + "_" + y.ToString();
				
				if(m_tiles.ContainsKey(tileId))
				{
					MapTileWays tile = m_tiles[tileId];
					if(tile.IsValid())
					{
						ways.Add(tile);
					}
					else
					{
						// Drop the invalid tile so a later request fetches it again.
						m_tiles.Remove(tileId);
					}
				}
			}
		}

		callback(ways);
		yield break;
	}

	/// <summary>
	/// Downloads one tile at a time. A tile already in m_tiles is skipped, so a failed download is
	/// requested again only once a timed out lookup has dropped it.
	/// </summary>
	private IEnumerator ProcessQueue()
	{
		while(true)
		{
			while(m_queue.Count == 0)
			{
				yield return 0;
			}

			TileCoord tile = m_queue[0];
			m_queue.RemoveAt(0);
			
			string tileId = tile.x + "_" + tile.y;

			if(!m_tiles.ContainsKey(tileId))
			{
				MapTileWays wayTile = new MapTileWays(tile.x, tile.y, CACHE_ZOOM_LEVEL);
	
				// Stored before downloading so that repeated queue entries for the same tile are
				// skipped while it loads.
				m_tiles[tileId] = wayTile;

				if(!wayTile.IsValid())
				{
					string url = MapSettings.GetTileWaysUrl(tile.x, tile.y, CACHE_ZOOM_LEVEL);
	
					WWW download = new WWW(url);
					
					yield return download;
					
					if(!string.IsNullOrEmpty(download.error))
					{
						Debug.LogWarning(("Error: " + download.error + ", URL: " + url));
					}
					
					if (download.isDone && string.IsNullOrEmpty(download.error))
					{
						wayTile.WaysDownloaded(true, download.bytes);
					}
					else
					{
						wayTile.WaysDownloaded(false, null);
					}
				}
			}
		}
	}

	public static MapWayCacher Instance()
	{
		return g_instance;
	}
}
