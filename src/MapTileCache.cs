/*
 * Keeps the in-memory tile images in a dictionary keyed "x_y_zoom", bounded by a limit that
 * depends on the device. GetTileImage returns a cached image or creates one, first evicting the
 * unused tile farthest from the map controller's coordinates when the cache is full. Clear and
 * SetZoomExtents release images and cancel pending downloads. Every few evictions, and on each
 * clear, Unity is asked to unload unused assets.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class MapTileCache : MonoBehaviour 
{
	private static MapTileCache g_instance = null;

	private Dictionary<string, MapTileImage> m_images = new Dictionary<string, MapTileImage>(128);
	/// <summary>
	/// Counts evictions so that unused assets are unloaded once every m_cleanupFrequency evictions.
	/// </summary>
	private int m_unloadCount = 0;
	private int m_maxCachedTileImages = 0;
	/// <summary>
	/// Set equal to the cache limit, so with a limit of 150 every 150th eviction unloads assets.
	/// </summary>
	private int m_cleanupFrequency = 0;
	private int m_minZoom = MapSettings.MIN_ZOOM;
	private int m_maxZoom = MapSettings.MAX_ZOOM;

	void Awake()
	{
		g_instance = this;
		m_maxCachedTileImages = MapSettings.MaxCachedTileImages();
		m_cleanupFrequency = m_maxCachedTileImages;
	}

	public static MapTileCache Instance()
	{
		return g_instance;
	}

	public MapTileImage GetTileImage(int x, int y, int zoom)
	{
		// Zooms outside the current extents get no image, and callers then hide the tile.
		if(zoom < m_minZoom || zoom > m_maxZoom)
		{
			return null;
		}
		// Tile (3,5) at zoom 4 gets the key "3_5_4".
		string key = string.Join("_", new string[]{x.ToString(), y.ToString(), zoom.ToString()});
		if(m_images.ContainsKey(key))
		{
			return m_images[key];
		}

		if(m_images.Count >= m_maxCachedTileImages)
		{
			// If every cached image is in use nothing is evicted and the cache grows past the
			// limit.
			ReleaseWorstTile();
		}

		MapTileImage image = new MapTileImage(x, y, zoom);
		m_images[key] = image;

		UpdateStats();
		return image;
	}

	public void Clear(bool includingDiskCache = false)
	{
		// Pending downloads are dropped first so none completes into an image that has already
		// been released.
		MapTileDownloader.Instance().Clear();
		foreach(MapTileImage image in m_images.Values)
		{
			image.Release();
		}
		m_images.Clear();
		Resources.UnloadUnusedAssets();
		UpdateStats();
		if(includingDiskCache)
		{
			ClearDiskCache();
		}
	}

	private void ClearDiskCache()
	{
		string imagePath = MapSettings.GetWorkPath("cache", MapServices.Instance().GetName());	
		foreach(string tile in Directory.GetFiles(imagePath, "*.png", SearchOption.AllDirectories))
		{
			File.Delete(tile);
		}
	}

	/// <summary>
	/// A change of range cancels all downloads and releases only the images whose zoom falls
	/// outside the new range.
	/// </summary>
	public void SetZoomExtents(int minZoom, int maxZoom)
	{
		if(minZoom != m_minZoom || maxZoom != m_maxZoom)
		{
			m_minZoom = minZoom;
			m_maxZoom = maxZoom;
			MapTileDownloader.Instance().Clear();
			// Keys are copied into a list because removing entries while enumerating the
			// dictionary itself would throw.
			List<string> keys = new List<string>(m_images.Keys);
			foreach(string key in keys)
			{
				MapTileImage image = m_images[key];
				if(image.Zoom < m_minZoom || image.Zoom > m_maxZoom)
				{
					image.Release();
					m_images.Remove(key);
				}
			}

			Resources.UnloadUnusedAssets();
			UpdateStats();
		}
	}

	/// <summary>
	/// Picks the image not in use whose corner coordinate is farthest, by squared distance, from
	/// the controller's current coordinates. A tile at distance exactly 0 is never chosen because
	/// the comparison is strictly greater than the starting value of 0.
	/// </summary>
	private void ReleaseWorstTile()
	{
		MapCoord coordsLatLon = MapController.Instance().GetCoords();
		
		string worstTileKey = null;
		MapTileImage worstTile = null;
		float furthest = 0;
		foreach(KeyValuePair<string, MapTileImage> pair in m_images)
		{
			if(pair.Value.InUse())
			{
				continue;
			}
			MapCoord pos = MapUtils.GetLonLat(pair.Value.X, pair.Value.Y, pair.Value.Zoom);
			float distance = (pos - coordsLatLon).sqrMagnitude;
			if(distance > furthest)
			{
				furthest = distance;
				worstTile = pair.Value;
				worstTileKey = pair.Key;
			}
		}

		if(worstTile != null)
		{
			worstTile.Release();
			m_images.Remove(worstTileKey);
			if(++m_unloadCount % m_cleanupFrequency == 0)
			{
				Resources.UnloadUnusedAssets();
			}
		}
	}

	private void UpdateStats()
	{
		if(DebugStats.Instance() != null)
		{
			DebugStats.Instance().AddStat("MapTileCache", "Cached image tile: " + m_images.Count.ToString() + "/" + m_maxCachedTileImages);
		}
	}
}
