// Stand-in for the game server's map points of interest and base lookups: the named POIs of the extract, their states, and players' bases near a place.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;

internal class Pois
{
	private const int POI_ZOOM = 11;		// MapSettings.POI_TILE_ZOOM
	private const int MAX_OPPONENTS = 50;
	private const int POI_LEVELS = 4;		// entries of the game params' pois.health

	// Tag of an OSM node -> MapPOI.eType; "shop" with any value is a SHOP.
	private static readonly Dictionary<string, int> KINDS = new Dictionary<string, int>
	{
		{ "aeroway=aerodrome", 0 }, { "railway=station", 1 }, { "amenity=bus_station", 1 }, { "amenity=pub", 2 }, { "amenity=bar", 2 },
		{ "amenity=cafe", 3 }, { "amenity=fast_food", 4 }, { "amenity=restaurant", 5 }, { "amenity=school", 6 }, { "amenity=university", 6 },
		{ "amenity=fuel", 7 }, { "amenity=bank", 8 }, { "amenity=hospital", 9 }, { "amenity=pharmacy", 9 }, { "amenity=cinema", 10 },
		{ "amenity=theatre", 10 }, { "amenity=police", 11 }, { "amenity=place_of_worship", 12 }, { "amenity=townhall", 13 },
		{ "amenity=library", 13 }, { "amenity=fire_station", 14 }, { "tourism=hotel", 16 }, { "leisure=sports_centre", 17 },
		{ "leisure=stadium", 18 },
	};

	private class Poi
	{
		public OsmExtract.Node m_node;
		public int m_kind;
		public int m_tileX;
		public int m_tileY;
	}

	private List<Poi> m_pois = new List<Poi>();
	private PlayerStore m_players;
	private string m_file;		// null: states kept in memory only
	private Hashtable m_states;		// osmid -> {"m": immune until, "d": destroyer, "a": attacker, "l": level, "k": top scorer}

	public Pois(OsmExtract extract, PlayerStore players, string file)
	{
		m_players = players;
		m_file = file;
		m_states = (file != null && File.Exists(file)) ? (Hashtable)MiniJSON.JsonDecode(File.ReadAllText(file)) : new Hashtable();
		foreach (OsmExtract.Node node in extract.m_nodes.Values)
		{
			int kind = -1;
			node.m_tags.ForEach(t => kind = KINDS.TryGetValue(t.Key + "=" + t.Value, out int k) ? k : (t.Key == "shop") ? 15 : kind);
			if (kind >= 0 && !string.IsNullOrEmpty(node.Tag("name")))
			{
				Poi poi = new Poi { m_node = node, m_kind = kind };
				GetTiles(node.m_lat, node.m_lon, out poi.m_tileX, out poi.m_tileY);
				m_pois.Add(poi);
			}
		}
		m_pois.Sort((a, b) => a.m_node.m_id.CompareTo(b.m_node.m_id));
	}

	// MapUtils.GetTiles in the client's float arithmetic, so both ends put a POI on the same tile.
	private static void GetTiles(double lat, double lon, out int x, out int y)
	{
		float n = 1 << POI_ZOOM;
		float latRad = (float)lat * MathF.PI / 180;
		x = (int)MathF.Floor(((float)lon + 180) / 360 * n);
		y = (int)MathF.Floor((1 - MathF.Log(MathF.Tan(latRad) + (1 / MathF.Cos(latRad))) / MathF.PI) / 2 * n);
	}

	// A POI's state, made on first use: not immune, nobody's, at a level fixed by its id.
	public Hashtable State(string osmid)
	{
		Hashtable state = m_states[osmid] as Hashtable;
		if (state == null)
		{
			state = new Hashtable();
			state["m"] = -1.0;
			state["d"] = string.Empty;
			state["a"] = string.Empty;
			state["l"] = (int)(FNV1a_32.GetHash(osmid) % POI_LEVELS);
			m_states[osmid] = state;
		}
		return state;
	}

	public void Save()
	{
		if (m_file != null)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(m_file));
			File.WriteAllText(m_file, MiniJSON.JsonEncode(m_states));
		}
	}

	private ArrayList PoisOn(int xMin, int xMax, int yMin, int yMax)
	{
		ArrayList list = new ArrayList();
		foreach (Poi poi in m_pois.FindAll(p => p.m_tileX >= xMin && p.m_tileX <= xMax && p.m_tileY >= yMin && p.m_tileY <= yMax))
		{
			Hashtable ht = new Hashtable();
			ht["id"] = poi.m_node.m_id.ToString();
			ht["name"] = WebUtility.HtmlEncode(poi.m_node.Tag("name"));		// MapPOI decodes it
			ht["cat"] = poi.m_kind.ToString();
			ht["loc"] = new ArrayList { poi.m_node.m_lon, poi.m_node.m_lat };
			ht["tx"] = poi.m_tileX;
			ht["ty"] = poi.m_tileY;
			list.Add(ht);
		}
		return list;
	}

	// The POIs of one zoom-11 tile, each state as the JSON text of {m,d,a,l}, and the top scorers.
	// All the tile's POIs are sent whatever "num" (the client's count) says.
	public Hashtable GetLocalPOIStates(Hashtable data, ServerPlayer none, ArrayList responses)
	{
		int x = GameServer.Int(data, "tileX", -1);
		int y = GameServer.Int(data, "tileY", -1);
		ArrayList pois = PoisOn(x, x, y, y);
		Hashtable states = new Hashtable();
		ArrayList scores = new ArrayList();
		foreach (Hashtable poi in pois)
		{
			string id = (string)poi["id"];
			Hashtable state = (Hashtable)State(id).Clone();
			if (state["k"] is string king && king.Length > 0)
			{
				scores.Add(new Hashtable { { "i", id }, { "p", king } });
			}
			state.Remove("k");
			states[id] = MiniJSON.JsonEncode(state);
		}
		Hashtable reply = new Hashtable();
		reply["states"] = states;
		reply["pois"] = pois;
		reply["scores"] = scores;
		return reply;
	}

	public Hashtable GetLocalPOIList(Hashtable data, ServerPlayer none, ArrayList responses)
	{
		Hashtable reply = new Hashtable();
		reply["pois"] = PoisOn(GameServer.Int(data, "xMin", 0), GameServer.Int(data, "xMax", -1), GameServer.Int(data, "yMin", 0), GameServer.Int(data, "yMax", -1));
		return reply;
	}

	// Records the state of a POI the client names; unknown ids get one too.
	public Hashtable CreatePOI(Hashtable data, ServerPlayer none, ArrayList responses)
	{
		string osmid = GameServer.Str(data, "osmid");
		if (osmid.Length == 0)
		{
			throw new Refusal(400, "BAD_REQUEST");
		}
		Hashtable reply = new Hashtable();
		reply["status"] = m_states.ContainsKey(osmid) ? "EXISTS" : "CREATED";
		State(osmid);
		Save();
		return reply;
	}

	// Legacy: the client reads nothing of it; every base is listed.
	public Hashtable GetLocalBaseList(Hashtable data, ServerPlayer none, ArrayList responses)
	{
		Hashtable reply = new Hashtable();
		reply["bases"] = Bases(-90, -180, 90, 180, -1);
		return reply;
	}

	// The reply's data is the array of bases in the box (min/max as [lon,lat]), those nearest the
	// asker's medals ("med") first.
	public object GetOpponentsInArea(Hashtable data, ServerPlayer none, ArrayList responses)
	{
		ArrayList min = data["min"] as ArrayList;
		ArrayList max = data["max"] as ArrayList;
		if (min == null || max == null || min.Count != 2 || max.Count != 2)
		{
			throw new Refusal(400, "BAD_REQUEST");
		}
		return Bases(Convert.ToDouble(min[1]), Convert.ToDouble(min[0]), Convert.ToDouble(max[1]), Convert.ToDouble(max[0]), GameServer.Int(data, "med", -1));
	}

	private ArrayList Bases(double minLat, double minLon, double maxLat, double maxLon, int medals)
	{
		List<ServerPlayer> ranked = new List<ServerPlayer>(m_players.All()).FindAll(p => p.m_playerID.Length > 0 && p.m_data["lonlat"] is ArrayList);
		ranked.Sort((a, b) => b.m_medals.CompareTo(a.m_medals));
		List<ServerPlayer> found = ranked.FindAll(p =>
		{
			ArrayList lonlat = (ArrayList)p.m_data["lonlat"];
			double lon = Convert.ToDouble(lonlat[0]);
			double lat = Convert.ToDouble(lonlat[1]);
			return lat >= minLat && lat <= maxLat && lon >= minLon && lon <= maxLon;
		});
		if (medals >= 0)
		{
			found.Sort((a, b) => Math.Abs(a.m_medals - medals).CompareTo(Math.Abs(b.m_medals - medals)));
		}
		ArrayList bases = new ArrayList();
		foreach (ServerPlayer player in found.GetRange(0, Math.Min(found.Count, MAX_OPPONENTS)))
		{
			bases.Add(LiteBase(player, ranked.IndexOf(player)));
		}
		return bases;
	}

	// LiteBaseData's table; rank is the 0-based place by medals among all bases.
	private static Hashtable LiteBase(ServerPlayer player, int rank)
	{
		Hashtable data = player.m_data;
		double upgradeTime = Double(data, "upgradeTime", -1);
		double shieldTime = -1;
		foreach (object powerup in data["powerups"] as ArrayList ?? new ArrayList())
		{
			if (GameServer.Str(powerup as Hashtable, "pType") == "SHIELD")
			{
				shieldTime = Double((Hashtable)powerup, "expireTime", -1);
			}
		}
		Hashtable ht = new Hashtable();
		ht["playerID"] = player.m_playerID;
		ht["countryCode"] = GameServer.Str(data["region"] as Hashtable, "country");
		ht["medals"] = player.m_medals;
		// A base upgrade that has run out counts as done, as the client counts it.
		ht["level"] = GameServer.Int(data, "baseLevel", 0) + ((upgradeTime > 0 && upgradeTime <= GameServer.Now()) ? 1 : 0);
		ht["rank"] = rank;
		ht["damaged"] = data["baseDamaged"] is bool damaged && damaged;
		ht["immuneTime"] = Double(data, "immuneTime", -1);
		ht["shieldTime"] = shieldTime;
		ht["lonlat"] = data["lonlat"];
		return ht;
	}

	internal static double Double(Hashtable ht, string key, double fallback)
	{
		object value = ht[key];
		return (value is double || value is int || value is long) ? Convert.ToDouble(value) : fallback;
	}
}
