/*
 * Central constants and helpers for the map: zoom limits, cache sizes, tile URL building and the
 * on-disk cache layout. Tile image URLs come from the current MapServices pattern, and road query
 * URLs get their bounding box from the tile's corner coordinates. Cache paths nest as persistent
 * data path, TileCache, service name, cache, zoom, x and y. The image cache limit depends on the
 * device memory level reported by DeviceTweaks.
 */
using UnityEngine;
using System.IO;
using System.Globalization;

public class MapSettings 
{
	public const int MIN_ZOOM = 1;
	public const int MAX_ZOOM = 18;
	public const float LEVEL_LAT_RANGE = 0.0096f;
	public const float LEVEL_LON_RANGE = 0.015f;
	/// <summary>
	/// At this zoom tiles are treated as identical for POI caching purposes.
	/// </summary>
	public const int POI_TILE_ZOOM = 11; // Zoom factor at which we consider "tiles" to be identical for POI caching purposes.
	public const double POI_STATE_EXPIRY = 5 * 60; // Five minutes

	/// <summary>
	/// Image cache limits per device memory level, chosen by MaxCachedTileImages.
	/// </summary>
	public const int MAX_CACHED_TILE_IMAGES_VERY_LOW_MEM = 50;
	public const int MAX_CACHED_TILE_IMAGES_LOW_MEM = 100;
	public const int MAX_CACHED_TILE_IMAGES_MED_MEM = 150;
	public const int MAX_CACHED_TILE_IMAGES_HIGH_MEM = 200;
	public const int MAX_CACHED_TILE_VECTORS = 5;
	public const int MAX_CACHED_TILE_POIS = 50;
	
	private static string m_osmMapPath = string.Empty;

	/// <summary>
	/// Fills the current service pattern with zoom, x and y in that order, for example zoom 4, x 3,
	/// y 5 fills {0}=4, {1}=3, {2}=5.
	/// </summary>
	public static string GetTileImageUrl(int xtile, int ytile, int zoom)
	{
		return string.Format(MapServices.Instance().GetImageUrl(), zoom, xtile, ytile);
	}

	public static string GetTileWaysUrl(int xtile, int ytile, int zoom)
	{
		string url = MapServices.Instance().GetWaysUrl();
		// The MIN values come from the corner at (x, y+1) and the MAX values from the corner at
		// (x+1, y).
		MapCoord topLeft = MapUtils.GetLonLat(xtile, ytile + 1, zoom);
		MapCoord bottomRight = MapUtils.GetLonLat(xtile + 1, ytile, zoom);
		url = url.Replace("{TYPES}", GetWayTypes());
		// ToString uses the invariant culture, so the bbox values always use a decimal point.
		url = url.Replace("{MINLON}", topLeft.Longitude.ToString(CultureInfo.InvariantCulture));
		url = url.Replace("{MINLAT}", topLeft.Latitude.ToString(CultureInfo.InvariantCulture));
		url = url.Replace("{MAXLON}", bottomRight.Longitude.ToString(CultureInfo.InvariantCulture));
		url = url.Replace("{MAXLAT}", bottomRight.Latitude.ToString(CultureInfo.InvariantCulture));
		return url;
	}

	/// <summary>
	/// For zoom 4 and service "GameMap" this gives TileCache/GameMap/cache/4 under the persistent
	/// data path.
	/// </summary>
	public static string GetZoompath(int zoom, string mapService){
		return GetWorkPath("cache", mapService) + Path.DirectorySeparatorChar + zoom.ToString();
	}
	
	public static string GetWorkPath(string file, string mapService)
	{
		string path = MapCachePath;
		path += Path.DirectorySeparatorChar;
		path += mapService;
		path += Path.DirectorySeparatorChar;
		path += file;
		return path;
	}
	
	public static string MapCachePath
	{
		get
		{
			// The path is built lazily on first use and kept in a static, so
			// Application.persistentDataPath is only read once.
			if(m_osmMapPath.Length == 0)
			{
				m_osmMapPath = Path.Combine(Application.persistentDataPath, "TileCache");
			}
			return m_osmMapPath;
		}
	}
	
	public static string GetXPath(int x, int zoom, string mapService)
	{
		return GetZoompath(zoom, mapService) + Path.DirectorySeparatorChar + x.ToString();
	}
	
	/// <summary>
	/// Appends y to a path from GetXPath, so x 3 and y 5 at zoom 4 end in .../cache/4/3/5.
	/// </summary>
	public static string GetYPath(string xpath, int y)
	{
		return xpath + Path.DirectorySeparatorChar + y.ToString();
	}

	public static string GetVectorPath()
	{
		return MapCachePath + Path.DirectorySeparatorChar + "vector" + Path.DirectorySeparatorChar;
	}

	public static string GetPoiPath()
	{
		return MapCachePath + Path.DirectorySeparatorChar + "poi" + Path.DirectorySeparatorChar;
	}

	public static int CacheExpiryTime()
	{
		// 7 days × 24 hours × 60 minutes gives 10080.
		return 10080; // 7 days in minutes
	}

	private static string GetWayTypes()
	{
		return "primary|secondary|tertiary|motorway_link|trunk|motorway";
	}

	private static string GetMinorWayTypes()
	{
		return "residential|unclassified";
	}

	/// <summary>
	/// Contains does a substring test on the pipe-joined list, so "motorway_link" and "motorway"
	/// both match, as does any fragment of the list.
	/// </summary>
	public static bool IsMainRoad(string roadType)
	{
		return GetWayTypes().Contains(roadType);
	}

	public static bool IsMinorRoad(string roadType)
	{
		return GetMinorWayTypes().Contains(roadType);
	}

	/// <summary>
	/// Memory levels other than VERY_LOW, LOW and MED all fall through to the high-memory limit of
	/// 200.
	/// </summary>
	public static int MaxCachedTileImages()
	{
		if(DeviceTweaks.GetDeviceMemLevel() == DeviceTweaks.eMemLevel.VERY_LOW)
		{
			return MAX_CACHED_TILE_IMAGES_VERY_LOW_MEM;
		}
		else if(DeviceTweaks.GetDeviceMemLevel() == DeviceTweaks.eMemLevel.LOW)
		{
			return MAX_CACHED_TILE_IMAGES_LOW_MEM;
		}
		else if(DeviceTweaks.GetDeviceMemLevel() == DeviceTweaks.eMemLevel.MED)
		{
			return MAX_CACHED_TILE_IMAGES_MED_MEM;
		}
		return MAX_CACHED_TILE_IMAGES_HIGH_MEM;
	}
}
