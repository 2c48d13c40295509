using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DalvoVik.OSM;

/// <summary>
/// Queues vector tiles at zoom 13, fetches them one at a time, and keeps them in memory keyed by
/// "x_y". A tile still invalid when a lookup times out is removed so it can be fetched again.
/// </summary>
public class MapVectorCacher : MonoBehaviour
{
	public delegate void VectorsCallback(List<MapTileVectors> vectors);
	
	private const int CACHE_ZOOM_LEVEL = 13;
	private const int CACHE_MATRIX_SIZE = 5;
	private static MapVectorCacher g_instance = null;
	
	private int m_xTile = int.MinValue;
	private int m_yTile = int.MinValue;
	private Dictionary<string, MapTileVectors> m_tiles = new Dictionary<string, MapTileVectors>(64);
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
	
	void Awake()
	{
		g_instance = this;
		StartCoroutine( ProcessQueue() );
	}
	
	public void CacheVectors( MapCoord coord )
	{
		int xTile;
		int yTile;
		MapUtils.GetTiles( coord, CACHE_ZOOM_LEVEL, out xTile, out yTile );
		// Check if the tile has changed.
		if( xTile != m_xTile || yTile != m_yTile )
		{
			m_xTile = xTile;
			m_yTile = yTile;
			
			// Build the queue of tiles to fetch/cache.
			// Doing it this spiral algorithm way means we fetch the tiles closest to the target first.
			m_queue.Clear();
			int x = 0;
			int y = 0;
			int dx = 0;
			int dy = -1;
			int tmp = 0;
			// The spiral visits 25 offsets around the centre tile, which is a 5x5 block.
			int fetches = CACHE_MATRIX_SIZE * CACHE_MATRIX_SIZE;
			for(int i = 0; i < fetches; ++i)
			{
				// The bounds test uses half the tile coordinates themselves, not the matrix size.
				if( ( (-xTile / 2) < x) && (x <= (xTile / 2) ) && ( (-yTile / 2) < y) && ( y <= (yTile / 2) ) )
				{
					m_queue.Add ( new TileCoord(xTile+x, yTile+y) );
				}
				// check if the spiral has changed direction
				if(x == y || (x < 0 && x == -y) || (x > 0 && x == 1 - y))
				{
					tmp = dx;
					dx = -dy;
					dy = tmp;
				}
				// move to the next tile
				x += dx;
				y += dy;
			}
		}
	}
	
	public void GetTileVectors( MapBounds bounds, VectorsCallback callback )
	{
		// Start a coroutine to wait for the tiles and return them.
		StartCoroutine( ReturnVectors( bounds, callback ) );
	}
	
	private IEnumerator ReturnVectors( MapBounds bounds, VectorsCallback callback )
	{
		int xMinTile = 0;
		int yMinTile = 0;
		MapUtils.GetTiles( bounds.MinCoord, CACHE_ZOOM_LEVEL, out xMinTile, out yMinTile );
		int xMaxTile = 0;
		int yMaxTile = 0;
		MapUtils.GetTiles( bounds.MaxCoord, CACHE_ZOOM_LEVEL, out xMaxTile, out yMaxTile );

		int xMin = Mathf.Min(xMinTile, xMaxTile);
		int xMax = Mathf.Max(xMinTile, xMaxTile);
		int yMin = Mathf.Min(yMinTile, yMaxTile);
		int yMax = Mathf.Max(yMinTile, yMaxTile);
		for(int x = xMin; x <= xMax; x++)
		{
			for(int y = yMin; y <= yMax; y++)
			{
				// These tiles are appended behind any queued spiral tiles, and duplicates are
				// skipped later by ProcessQueue.
				m_queue.Add ( new TileCoord(x, y) );
			}
		}
		
		// Allow a max of 10 seconds to wait for the tiles to download
		// before giving up.
		float timeout = Time.realtimeSinceStartup + 10.0f;
		bool waiting = true;
		// The loop polls once a frame until every tile in range is valid or 10 real seconds have
		// passed.
		while(waiting == true && Time.realtimeSinceStartup < timeout)
		{
			waiting = false;
			for(int x = xMin; x <= xMax; x++)
			{
				for(int y = yMin; y <= yMax; y++)
				{
					string tileId = x.ToString() + "_" + y.ToString();
					if(m_tiles.ContainsKey( tileId ) == false || m_tiles[tileId].IsValid() == false)
					{
						waiting = true;
					}
				}
			}
			if(waiting == true)
			{
				yield return 0;
			}
		}
		
		// Return all the valid tile vectors.
		List<MapTileVectors> vectors = new List<MapTileVectors>();
		for(int x = xMin; x <= xMax; x++)
		{
			for(int y = yMin; y <= yMax; y++)
			{
				string tileId = x.ToString() + "_" + y.ToString();
				if(m_tiles.ContainsKey( tileId ) == true)
				{
					MapTileVectors tile = m_tiles[tileId];
					if(tile.IsValid() == true)
					{
						vectors.Add(tile);
					}
					else
					{
						// Drop the invalid tile so a later request fetches it again.
						m_tiles.Remove(tileId);
					}
				}
			}
		}
		// The callback may get only part of the tiles, or an empty list, after a timeout.
		callback.Invoke(vectors);
	}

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
			string tileId = tile.x.ToString() + "_" + tile.y.ToString();
			if(m_tiles.ContainsKey(tileId) == false)
			{
				MapTileVectors vectorTile = new MapTileVectors(tile.x, tile.y, CACHE_ZOOM_LEVEL);
				// The tile is stored before its download finishes. A failed download leaves it
				// invalid until a timed out lookup drops it so it can be requested again.
				m_tiles[ tileId ] = vectorTile;
				if(vectorTile.IsValid() == false)
				{
					while(R2Vector.Instance().DownloadVectorData( vectorTile.Bounds.MinCoord, 
		      		                                      		vectorTile.Bounds.MaxCoord, 
		      		                                      		vectorTile.VectorsDownloaded,
		      		                                      		null ) == false)
					{
						// A false return means the downloader refused the request. It is retried
						// every half second, and that blocks the rest of the queue.
						yield return new WaitForSeconds(0.5f);
					}
				}
			}
		}
	}
	
	public static MapVectorCacher Instance()
	{
		return g_instance;
	}
}
