// Stand-in for the game server's leaderboards: the players ranked by medals on the boards of the map's regions (the world, a country, a region, one city of data/map/cities.json), the regions ranked by their players' medals, points' top scorers, and each player's own ranks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal class Leaderboards
{
	// eLeaderboardLevel's names, widest first: the keys of a base's region table.
	private static readonly string[] LEVELS = { "GLOBAL", "COUNTRY", "REGION", "CITY" };
	private const string GLOBAL = "global";

	private PlayerStore m_players;
	private Pois m_pois;
	private OsmExtract m_extract;
	private ArrayList m_cities;		// {"id": "GB:ENG:1001", "name", "meta": {"lonlat", "min", "max"}}
	private Hashtable m_names;		// the names of the boards above the cities, by id

	public Leaderboards(string citiesFile, PlayerStore players, Pois pois, OsmExtract extract)
	{
		Hashtable ht = (Hashtable)MiniJSON.JsonDecode(File.ReadAllText(citiesFile));
		m_cities = (ArrayList)ht["cities"];
		m_names = ht["names"] as Hashtable ?? new Hashtable();
		m_players = players;
		m_pois = pois;
		m_extract = extract;
	}

	// A city's boards from the world down: "global", "GB", "GB:ENG", "GB:ENG:1001".
	private static string[] Path(string cityID)
	{
		string[] parts = cityID.Split(':');
		return new string[] { GLOBAL, parts[0], parts[0] + ":" + parts[1], cityID };
	}

	private static bool Within(string cityID, string boardID)
	{
		return boardID == GLOBAL || cityID == boardID || cityID.StartsWith(boardID + ":");
	}

	private static double[] Box(Hashtable city, string key)
	{
		ArrayList pair = (ArrayList)((Hashtable)city["meta"])[key];
		return new double[] { Convert.ToDouble(pair[0]), Convert.ToDouble(pair[1]) };
	}

	// The city whose box holds the spot, else the nearest: every base is on some board.
	private string CityAt(double lon, double lat)
	{
		Hashtable best = null;
		double bestDistance = double.MaxValue;
		foreach (Hashtable city in m_cities)
		{
			double[] min = Box(city, "min");
			double[] max = Box(city, "max");
			double[] centre = Box(city, "lonlat");
			double distance = (lon >= min[0] && lon <= max[0] && lat >= min[1] && lat <= max[1]) ? -1 : Bases.Distance(lon, lat, centre[0], centre[1]);
			if (distance < bestDistance)
			{
				best = city;
				bestDistance = distance;
			}
		}
		return (string)best["id"];
	}

	// The base's city as its region says, else from where it stands; null before the base is made.
	private string CityOf(ServerPlayer player)
	{
		Hashtable city = (player.m_data["region"] as Hashtable)?["CITY"] as Hashtable;
		ArrayList lonlat = player.m_data["lonlat"] as ArrayList;
		if (player.m_playerID.Length == 0 || (city == null && lonlat == null))
		{
			return null;
		}
		return city != null ? GameServer.Str(city, "id") : CityAt(Convert.ToDouble(lonlat[0]), Convert.ToDouble(lonlat[1]));
	}

	// A board's name and area: a city's from the file, a wider board's around its cities.
	private Hashtable Board(string id)
	{
		List<Hashtable> cities = m_cities.Cast<Hashtable>().Where(c => Within((string)c["id"], id)).ToList();
		Hashtable board = new Hashtable();
		board["id"] = id;
		if (cities.Count == 1 && (string)cities[0]["id"] == id)
		{
			board["name"] = cities[0]["name"];
			board["meta"] = cities[0]["meta"];
			return board;
		}
		double[] min = { cities.Min(c => Box(c, "min")[0]), cities.Min(c => Box(c, "min")[1]) };
		double[] max = { cities.Max(c => Box(c, "max")[0]), cities.Max(c => Box(c, "max")[1]) };
		board["name"] = m_names[id] ?? id;
		board["meta"] = new Hashtable { { "lonlat", new ArrayList { (min[0] + max[0]) / 2, (min[1] + max[1]) / 2 } }, { "min", new ArrayList { min[0], min[1] } }, { "max", new ArrayList { max[0], max[1] } } };
		return board;
	}

	// The base's region table as RegionData reads it: the country, and the board of each level.
	public Hashtable RegionAt(double lon, double lat)
	{
		string[] path = Path(CityAt(lon, lat));
		Hashtable region = new Hashtable();
		region["country"] = path[1];
		for (int i = 0; i < LEVELS.Length; i++)
		{
			region[LEVELS[i]] = Board(path[i]);
		}
		return region;
	}

	// The board's players with a base, by medals (then by name), ranked from 0.
	private List<ServerPlayer> Ranked(string boardID)
	{
		List<ServerPlayer> players = m_players.All().Where(p => CityOf(p) != null && Within(CityOf(p), boardID)).ToList();
		players.Sort((a, b) => a.m_medals != b.m_medals ? b.m_medals.CompareTo(a.m_medals) : string.CompareOrdinal(a.m_playerID, b.m_playerID));
		return players;
	}

	private string KnownBoard(Hashtable data)
	{
		string id = GameServer.Str(data, "lbID");
		if (id != GLOBAL && !m_cities.Cast<Hashtable>().Any(c => Within((string)c["id"], id)))
		{
			throw new Refusal(200, "UNKNOWN_LEADERBOARD");
		}
		return id;
	}

	//------------------------------------------------------------------
	// getLeaderboard {lbID} -> {lb: [{playerID, countryCode, rank, score, immuneTime, baseLevel, lonlat}]}

	public Hashtable GetLeaderboard(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		ArrayList rows = new ArrayList();
		foreach (ServerPlayer each in Ranked(KnownBoard(data)))
		{
			Hashtable row = new Hashtable();
			row["playerID"] = each.m_playerID;
			row["countryCode"] = Path(CityOf(each))[1];
			row["rank"] = rows.Count;
			row["score"] = each.m_medals;
			// Either keeps attackers away; the list shows the later end.
			double shield = ((each.m_data["powerups"] as ArrayList) ?? new ArrayList()).Cast<Hashtable>().Where(p => GameServer.Str(p, "pType") == "SHIELD").Select(p => BaseRecord.Dbl(p, "expireTime", -1)).DefaultIfEmpty(-1).Max();
			row["immuneTime"] = Math.Max(shield, BaseRecord.Dbl(each.m_data, "immuneTime", -1));
			row["baseLevel"] = GameServer.Int(each.m_data, "baseLevel", 0);
			row["lonlat"] = each.m_data["lonlat"];
			rows.Add(row);
		}
		Hashtable reply = new Hashtable();
		reply["lb"] = rows;
		return reply;
	}

	// getChildLeaderboards {lbID} -> {lbs: [{id, name, meta, score, rank}]}: the boards one level down, by their players' medals.
	public Hashtable GetChildLeaderboards(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		string id = KnownBoard(data);
		int depth = (id == GLOBAL) ? 0 : id.Split(':').Length;
		List<Hashtable> children = new List<Hashtable>();
		if (depth < LEVELS.Length - 1)
		{
			foreach (string child in m_cities.Cast<Hashtable>().Select(c => (string)c["id"]).Where(c => Within(c, id)).Select(c => Path(c)[depth + 1]).Distinct())
			{
				Hashtable board = Board(child);
				board["score"] = Ranked(child).Sum(p => p.m_medals);
				children.Add(board);
			}
		}
		children.Sort((a, b) => (int)b["score"] != (int)a["score"] ? ((int)b["score"]).CompareTo((int)a["score"]) : string.CompareOrdinal((string)a["id"], (string)b["id"]));
		for (int i = 0; i < children.Count; i++)
		{
			children[i]["rank"] = i;
		}
		Hashtable reply = new Hashtable();
		reply["lbs"] = new ArrayList(children);
		return reply;
	}

	// The "setPlayerRanks" push: the player's rank on each of its base's boards, by board id.
	public Hashtable Ranks(ServerPlayer player)
	{
		Hashtable ranks = new Hashtable();
		string city = CityOf(player);
		if (city != null)
		{
			foreach (string id in Path(city))
			{
				ranks[id] = Ranked(id).IndexOf(player);
			}
		}
		return new Hashtable { { "id", "setPlayerRanks" }, { "data", ranks } };
	}

	// createBase puts the base on its region's boards, which the base's data then carries.
	public Handler PlacingBase(Handler createBase)
	{
		return (data, player, responses) =>
		{
			Hashtable reply = (Hashtable)createBase(data, player, responses);
			ArrayList lonlat = (ArrayList)player.m_data["lonlat"];
			player.m_data["region"] = RegionAt(Convert.ToDouble(lonlat[0]), Convert.ToDouble(lonlat[1]));
			((Hashtable)reply["playerData"])["region"] = player.m_data["region"];
			return reply;
		};
	}

	// checkDamageState with getRanks asks for the player's ranks beside the base's state.
	public Handler SendingRanks(Handler checkDamageState)
	{
		return (data, player, responses) =>
		{
			object reply = checkDamageState(data, player, responses);
			if (data["getRanks"] is bool ask && ask)
			{
				responses.Add(Ranks(player));
			}
			return reply;
		};
	}

	//------------------------------------------------------------------
	// Scores of named players and of points. A point's board holds its top scorer, who keeps it.

	// getPlayersScores {playerIDs} -> {scores: [{playerID, medals, immuneTime}]}: the players the store knows.
	public Hashtable GetPlayersScores(Hashtable data, ServerPlayer none, ArrayList responses)
	{
		ArrayList scores = new ArrayList();
		foreach (object id in data["playerIDs"] as ArrayList ?? new ArrayList())
		{
			ServerPlayer player = m_players.FindByID(id as string);
			if (player != null)
			{
				scores.Add(new Hashtable { { "playerID", player.m_playerID }, { "medals", player.m_medals }, { "immuneTime", BaseRecord.Dbl(player.m_data, "immuneTime", -1) } });
			}
		}
		return new Hashtable { { "scores", scores } };
	}

	// getPOILeaderboard {osmid, offset, count} -> {scores: [{playerID, score, rank}]}
	public Hashtable GetPOILeaderboard(Hashtable data, ServerPlayer none, ArrayList responses)
	{
		ServerPlayer king = m_players.FindByID(GameServer.Str(m_pois.State(GameServer.Str(data, "osmid")), "k"));
		List<Hashtable> scores = new List<Hashtable>();
		if (king != null)
		{
			scores.Add(new Hashtable { { "playerID", king.m_playerID }, { "score", king.m_medals }, { "rank", 0 } });
		}
		int offset = Math.Max(0, GameServer.Int(data, "offset", 0));
		int count = GameServer.Int(data, "count", -1);
		return new Hashtable { { "scores", new ArrayList(scores.Skip(offset).Take(count < 0 ? int.MaxValue : count).ToList()) } };
	}

	// getPlayerPOIScores {playerID} -> {scores: [{medals, poiName, osmid, rank}]}: the named points the player tops.
	public Hashtable GetPlayerPOIScores(Hashtable data, ServerPlayer none, ArrayList responses)
	{
		ServerPlayer player = m_players.FindByID(GameServer.Str(data, "playerID"));
		ArrayList scores = new ArrayList();
		foreach (OsmExtract.Node node in m_extract.m_nodes.Values.Where(n => player != null && !string.IsNullOrEmpty(n.Tag("name"))))
		{
			if (GameServer.Str(m_pois.State(node.m_id.ToString()), "k") == player.m_playerID)
			{
				scores.Add(new Hashtable { { "medals", player.m_medals }, { "poiName", node.Tag("name") }, { "osmid", node.m_id.ToString() }, { "rank", 0 } });
			}
		}
		return new Hashtable { { "scores", scores } };
	}
}
