/*
 * Holds the list of tile image services and picks the one whose URL pattern MapSettings formats
 * into tile requests. Awake builds the list and registers the static instance, and Start clears
 * the tile cache, disk included, when the stored tile version differs from TILE_VERSION. It also
 * supplies the ways and POI query URL patterns, with the ways source chosen by
 * BuildSettings.UseProductionServers. NextService and SetService change the index that GetImageUrl
 * and GetName read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MapServices : MonoBehaviour
{
	/// <summary>
	/// Bumping this value makes the next Start clear every cached tile, since it no longer matches
	/// the stored "TileVersion".
	/// </summary>
	protected const int TILE_VERSION = 1;
	private static MapServices g_instance = null;
	private const string m_apiKey = "YOUR_CLOUDMADE_API_KEY";
	private const int m_tileResolution = 256;
	private const int m_mapStyle = 3121;
	/// <summary>
	/// Index into m_services; outside production index 0 is the local GameMap service, while in
	/// production index 0 is the first remote service.
	/// </summary>
	public int m_currentService = 0;
	public string m_cloudMadeMapTheme = "80506";
	public string m_cloudMadeLevelTheme = "77635";

	/// <summary>
	/// Pairs a name, used as the cache directory name, with a URL pattern where {0} is zoom, {1}
	/// tile x and {2} tile y, matching the argument order in MapSettings.GetTileImageUrl.
	/// </summary>
	private class Service
	{
		public string serviceName = string.Empty;
		public string url = string.Empty;
		public Service(string _name, string _url)
		{
			serviceName = _name;
			url = _url;
		}
	}
	private List<Service> m_services = new List<Service>(4);

	void Awake()
	{
		// The instance is set in Awake so other components can reach it from their Start.
		g_instance = this;
		// Clearing first keeps the list from growing if Awake runs again.
		m_services.Clear();
		// Away from production the tiles come from the map service GetMapURL names.
		if(!BuildSettings.UseProductionServers())
		{
			m_services.Add(new Service("GameMap", GetMapURL() + "tiles/{0}/{1}/{2}.png"));
		}
		m_services.Add(new Service("Cloudmade_Map", "http://c.ctile.cloudmade.com/" + m_apiKey + "/" + m_mapStyle + "@2x/" + m_tileResolution + "/{0}/{1}/{2}.png" + "?token=" + "YOUR_CLOUDMADE_TOKEN"));
		m_services.Add(new Service("Cloudmade_Level", "http://tile.cloudmade.com/" + "YOUR_CLOUDMADE_LEVEL_API_KEY" + "/" + m_cloudMadeLevelTheme + "/" + m_tileResolution + "/{0}/{1}/{2}.png"));
		m_services.Add(new Service("OpenStreetMap_MAPNIK", "http://tile.openstreetmap.org/{0}/{1}/{2}.png"));
		m_services.Add(new Service("Google_Satelite", "http://khm.google.de/kh?v=92&x={1}&y={2}&z={0}" ));
	}

	// Use this for initialization
	IEnumerator Start () 
	{
		if(PlayerPrefs.HasKey("TileVersion"))
		{
			int oldVersion = PlayerPrefs.GetInt("TileVersion");
			// The cache is cleared only when a stored version exists and differs. A first run just
			// stores the version.
			if(oldVersion != TILE_VERSION)
			{
				// Waits a frame at a time until MapTileCache has registered itself, because Awake
				// order between the two components is not fixed.
				while(MapTileCache.Instance() == null)
				{
					yield return 0;
				}
				MapTileCache.Instance().Clear(true);
			}	
		}
		PlayerPrefs.SetInt("TileVersion", TILE_VERSION);
	}

	public static MapServices Instance()
	{
		return g_instance;
	}

	public string GetImageUrl()
	{
		return m_services[m_currentService].url;
	}

	// The map service address: the setting GAME_MAP_URL, by default this machine.
	public static string GetMapURL()
	{
		string url = System.Environment.GetEnvironmentVariable("GAME_MAP_URL");
		if(string.IsNullOrEmpty(url))
		{
			url = "http://127.0.0.1:8520/";
		}
		// A trailing slash is added when missing, so appending a path such as tiles/... always
		// yields a well-formed URL.
		return url.EndsWith("/") ? url : url + "/";
	}

	public string GetWaysUrl()
	{
		if(!BuildSettings.UseProductionServers())
		{
			// The {TYPES} and bbox placeholders are filled in by MapSettings.GetTileWaysUrl.
			return GetMapURL() + "xapi?highway={TYPES}&bbox={MINLON},{MINLAT},{MAXLON},{MAXLAT}";
		}
		return "http://open.mapquestapi.com/xapi/api/0.6/way[highway={TYPES}][bbox={MINLON},{MINLAT},{MAXLON},{MAXLAT}]";
	}

	public string GetPOIsUrl()
	{
		return "http://open.mapquestapi.com/xapi/api/0.6/node[{TAG}={TYPES}][bbox={MINLON},{MINLAT},{MAXLON},{MAXLAT}]";
	}

	public string GetName()
	{
		return m_services[m_currentService].serviceName;
	}

	public void NextService()
	{
		// Passes the next index to MathUtils.Wrap with bounds 0 and the last list index.
		m_currentService = MathUtils.Wrap(m_currentService + 1, 0, m_services.Count - 1);
	}

	public void SetService(int index)
	{
		m_currentService = index;
	}

	public int GetService()
	{
		return m_currentService;
	}

	public int GetTileResolution()
	{
		return m_tileResolution;
	}
}
