// Stand-in for the game server's base handlers: creating the base, its damage state, and placing, building, upgrading and moving its buildings.
using System;
using System.Collections;
using System.IO;

internal class Bases
{
	// Two bases' centres at least this many metres apart: a base covers about a map tile at zoom 18.
	private const double MIN_BASE_DISTANCE = 250.0;
	// Buildings are placed within this many metres of the base's centre.
	private const double MAX_BUILDING_DISTANCE = 2000.0;
	private const double METRES_PER_DEGREE = 111320.0;

	private PlayerStore m_players;
	private ParamDefs m_defs;
	private ParamFiles m_params;
	private string m_newBaseFile;

	public Bases(PlayerStore players, ParamDefs defs, ParamFiles paramFiles, string newBaseFile)
	{
		m_players = players;
		m_defs = defs;
		m_params = paramFiles;
		m_newBaseFile = newBaseFile;
	}

	private BaseRecord Record(ServerPlayer player)
	{
		BaseRecord record = new BaseRecord(player, m_defs);
		if (!record.IsCreated)
		{
			BaseRecord.Refuse("NO_BASE");
		}
		return record;
	}

	// Great-circle distance in metres.
	public static double Distance(double lon1, double lat1, double lon2, double lat2)
	{
		double rad = Math.PI / 180.0;
		double a = Math.Pow(Math.Sin((lat2 - lat1) * rad / 2), 2) + Math.Cos(lat1 * rad) * Math.Cos(lat2 * rad) * Math.Pow(Math.Sin((lon2 - lon1) * rad / 2), 2);
		return 2 * 6371000.0 * Math.Asin(Math.Min(1.0, Math.Sqrt(a)));
	}

	private static bool ValidCoords(double lon, double lat)
	{
		// Web Mercator, the map's projection, stops at 85.0511 degrees.
		return !double.IsNaN(lon) && !double.IsNaN(lat) && Math.Abs(lon) <= 180.0 && Math.Abs(lat) <= 85.0511;
	}

	//------------------------------------------------------------------
	// createBase {lon, lat} -> {playerData}

	public Hashtable CreateBase(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = new BaseRecord(player, m_defs);
		double lon = BaseRecord.Dbl(data, "lon", double.NaN);
		double lat = BaseRecord.Dbl(data, "lat", double.NaN);
		// The tutorial's ready-made base, played in before a place is chosen (phase ChooseBase), gives way to a new base there.
		bool replacing = record.IsCreated && GameServer.Str(BaseRecord.Table(player.m_data, "tutorialSteps"), "CurrentPhase") == "ChooseBase";
		if (record.IsCreated && !replacing)
		{
			BaseRecord.Refuse("BASE_ALREADY_CREATED");
		}
		if (!ValidCoords(lon, lat))
		{
			BaseRecord.Refuse("INVALID_LOCATION");
		}
		foreach (ServerPlayer other in m_players.All())
		{
			ArrayList lonlat = other.m_data["lonlat"] as ArrayList;
			if (other != player && lonlat != null && lonlat.Count >= 2 && Distance(lon, lat, Convert.ToDouble(lonlat[0]), Convert.ToDouble(lonlat[1])) < MIN_BASE_DISTANCE)
			{
				BaseRecord.Refuse("TOO_CLOSE_TO_OTHER_BASE");
			}
		}
		if (replacing)
		{
			// Of level 0 and empty: the lessons after the placement build its tank factory, oil farm and oil silo.
			record.Instances.Clear();
			record.Constructions.Clear();
			player.m_data["baseLevel"] = 0;
			// So do the rivals of its lessons (the bot of the revenge battle).
			BaseRecord.Table(BaseRecord.Table(player.m_data, "battle"), "rivals").Clear();
		}
		Hashtable newBase = File.Exists(m_newBaseFile) ? MiniJSON.JsonDecode(File.ReadAllText(m_newBaseFile)) as Hashtable : null;
		player.m_data["lonlat"] = new ArrayList { lon, lat };
		if (!(player.m_data["baseLevel"] is double || player.m_data["baseLevel"] is int))
		{
			player.m_data["baseLevel"] = 0;
		}
		// The starting buildings, placed around the base by their offsets in metres.
		ArrayList instances = record.Instances;
		if (!replacing && instances.Count == 0 && newBase != null && newBase["buildings"] is ArrayList)
		{
			foreach (Hashtable entry in (ArrayList)newBase["buildings"])
			{
				Hashtable def = m_defs.Building(GameServer.Str(entry, "defID"));
				if (def != null)
				{
					double east = BaseRecord.Dbl(entry, "east", 0.0);
					double north = BaseRecord.Dbl(entry, "north", 0.0);
					double entryLon = lon + east / (METRES_PER_DEGREE * Math.Cos(lat * Math.PI / 180.0));
					instances.Add(record.NewInstance(instances.Count, def, entryLon, lat + north / METRES_PER_DEGREE, false));
				}
			}
		}
		// The client clears its medals when its base is created.
		player.m_medals = 0;
		Console.WriteLine("createBase: " + (player.m_playerID.Length > 0 ? player.m_playerID : "guest " + player.m_dbID) + " at " + lat + ", " + lon + " with " + instances.Count + " buildings");
		Hashtable reply = new Hashtable();
		reply["playerData"] = player.GetOwnData();
		return reply;
	}

	//------------------------------------------------------------------
	// checkDamageState {versions, getRanks} -> {status: STRONG/NOT_DAMAGED, baseData: {PLAYER + medalsCache}}

	public Hashtable CheckDamageState(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = new BaseRecord(player, m_defs);
		m_params.AddChanged(data, responses);
		bool damaged = record.IsDamaged();
		// The game reads the base back only when it is damaged.
		Hashtable baseData = damaged ? player.GetOwnData() : player.GetPlayerData();
		baseData["medalsCache"] = player.m_medals;
		Hashtable reply = new Hashtable();
		reply["status"] = damaged ? "STRONG" : "NOT_DAMAGED";
		reply["baseData"] = baseData;
		return reply;
	}

	//------------------------------------------------------------------
	// Construction

	// startConstruction {instID, defID, lat, lon, cost}
	public Hashtable StartConstruction(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		int id = GameServer.Int(data, "instID", -1);
		Hashtable def = m_defs.Building(GameServer.Str(data, "defID"));
		double lon = BaseRecord.Dbl(data, "lon", double.NaN);
		double lat = BaseRecord.Dbl(data, "lat", double.NaN);
		ArrayList baseLonLat = (ArrayList)player.m_data["lonlat"];
		if (def == null || GameServer.Int(def, "level", 0) != 0)
		{
			BaseRecord.Refuse("UNKNOWN_BUILDING");
		}
		if (!ValidCoords(lon, lat) || Distance(lon, lat, Convert.ToDouble(baseLonLat[0]), Convert.ToDouble(baseLonLat[1])) > MAX_BUILDING_DISTANCE)
		{
			BaseRecord.Refuse("INVALID_LOCATION");
		}
		if (id < 0 || record.FindBuilding(id) != null || record.FindConstruction(id) != null)
		{
			BaseRecord.Refuse("ID_IN_USE");
		}
		if (record.Level < GameServer.Int(def, "baseLevel", 0))
		{
			BaseRecord.Refuse("BASE_LEVEL_TOO_LOW");
		}
		if (record.CountOfKind(def) >= m_defs.MaxBuildings(record.Level, def))
		{
			BaseRecord.Refuse("BUILDING_LIMIT_REACHED");
		}
		if (record.BuildersFree() <= 0)
		{
			BaseRecord.Refuse("NO_FREE_BUILDER");
		}
		Cost cost = Cost.Read(def["cost"]);
		int buildTime = GameServer.Int(def, "buildTime", 0);
		if (GameServer.Str(def, "type") == "POWERUP_LAB" && def["instanceCosts"] is ArrayList && ((ArrayList)def["instanceCosts"]).Count > 0)
		{
			// Each powerup lab costs more than the one before (BuildingInventory.ResetPowerupLabCost).
			int labs = record.CountOfKind(def);
			int index = Math.Min(labs, ((ArrayList)def["instanceCosts"]).Count - 1);
			cost.m_oil = Convert.ToInt32(((ArrayList)def["instanceCosts"])[index]);
			buildTime = Convert.ToInt32(ParamDefs.Pick(def["instanceBuildTimes"], index) ?? 0.0);
		}
		record.Require(cost);
		record.Pay(cost);
		Hashtable construction = new Hashtable();
		construction["ID"] = id;
		construction["defID"] = GameServer.Str(def, "ID");
		construction["damaged"] = false;
		construction["lon"] = lon;
		construction["lat"] = lat;
		construction["finishTime"] = record.m_now + Math.Max(buildTime * 60, 1);
		record.Constructions.Add(construction);
		return BaseRecord.Status();
	}

	private void FinishConstruction(BaseRecord record, Hashtable construction)
	{
		Hashtable def = m_defs.Building(GameServer.Str(construction, "defID"));
		bool damaged = construction["damaged"] is bool && (bool)construction["damaged"];
		record.Constructions.Remove(construction);
		record.Instances.Add(record.NewInstance(GameServer.Int(construction, "ID", -1), def, BaseRecord.Dbl(construction, "lon", 0.0), BaseRecord.Dbl(construction, "lat", 0.0), damaged));
		if (GameServer.Str(def, "type") == "MINE")
		{
			record.AddStat("consumablesBuilt", 1);
		}
	}

	private Hashtable Construction(BaseRecord record, Hashtable data)
	{
		Hashtable construction = record.FindConstruction(GameServer.Int(data, "instID", -1));
		if (construction == null || m_defs.Building(GameServer.Str(construction, "defID")) == null)
		{
			BaseRecord.Refuse("CONSTRUCTION_NOT_FOUND");
		}
		return construction;
	}

	// finishConstruction {instID, defID}
	public Hashtable FinishConstruction(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		Hashtable building = record.FindBuilding(GameServer.Int(data, "instID", -1));
		if (building != null && GameServer.Str(building, "defID") == GameServer.Str(data, "defID"))
		{
			return BaseRecord.Status();		// finished already
		}
		Hashtable construction = Construction(record, data);
		record.RequireDue(BaseRecord.Dbl(construction, "finishTime", 0.0));
		FinishConstruction(record, construction);
		return BaseRecord.Status();
	}

	// instantFinishConstruction {instID, gems} -> {gems: charged}
	public Hashtable InstantFinishConstruction(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		Hashtable construction = Construction(record, data);
		int gems = record.GemPrice(GameServer.Int(data, "gems", 0), BaseRecord.Dbl(construction, "finishTime", 0.0) - record.m_now);
		record.Add("gems", -gems);
		FinishConstruction(record, construction);
		Hashtable reply = BaseRecord.Status();
		reply["gems"] = gems;
		return reply;
	}

	// setBuildingPosition {instID, lon, lat, defID}
	public Hashtable SetBuildingPosition(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		int id = GameServer.Int(data, "instID", -1);
		Hashtable building = record.FindBuilding(id) ?? record.FindConstruction(id);
		double lon = BaseRecord.Dbl(data, "lon", double.NaN);
		double lat = BaseRecord.Dbl(data, "lat", double.NaN);
		ArrayList baseLonLat = (ArrayList)player.m_data["lonlat"];
		if (building == null)
		{
			BaseRecord.Refuse("BUILDING_NOT_FOUND");
		}
		if (!ValidCoords(lon, lat) || Distance(lon, lat, Convert.ToDouble(baseLonLat[0]), Convert.ToDouble(baseLonLat[1])) > MAX_BUILDING_DISTANCE)
		{
			BaseRecord.Refuse("INVALID_LOCATION");
		}
		building["lon"] = lon;
		building["lat"] = lat;
		return BaseRecord.Status();
	}

	//------------------------------------------------------------------
	// Building upgrades

	// startBuildingUpgrade {instID, defID, cost}
	public Hashtable StartBuildingUpgrade(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		Hashtable building = record.FindBuilding(GameServer.Int(data, "instID", -1));
		Hashtable def = (building != null) ? record.Def(building) : null;
		if (def == null || GameServer.Str(building, "defID") != GameServer.Str(data, "defID"))
		{
			BaseRecord.Refuse("BUILDING_NOT_FOUND");
		}
		Hashtable next = m_defs.Building(GameServer.Str(def, "upgradeID"));
		if (next == null)
		{
			BaseRecord.Refuse("NOT_UPGRADABLE");
		}
		if (BaseRecord.Dbl(building, "upgradeTime", -1.0) > 0.0)
		{
			BaseRecord.Refuse("ALREADY_UPGRADING");
		}
		if (record.Level < GameServer.Int(next, "baseLevel", 0))
		{
			BaseRecord.Refuse("BASE_LEVEL_TOO_LOW");
		}
		if (record.BuildersFree() <= 0)
		{
			BaseRecord.Refuse("NO_FREE_BUILDER");
		}
		Cost cost = Cost.Read(next["cost"]);
		record.Require(cost);
		record.Pay(cost);
		building["upgradeTime"] = record.m_now + Math.Max(GameServer.Int(next, "buildTime", 0) * 60, 1);
		// A farm stops farming while it is upgraded, and what it held is lost (FarmInstance).
		if (GameServer.Str(def, "type") == "FARM")
		{
			BaseRecord.Concrete(building)["farmStartTime"] = -1.0;
		}
		return BaseRecord.Status();
	}

	// The building being upgraded from the request's defID, or null when that upgrade is done.
	private Hashtable Upgrading(BaseRecord record, Hashtable data)
	{
		Hashtable building = record.FindBuilding(GameServer.Int(data, "instID", -1));
		if (building == null || record.Def(building) == null)
		{
			BaseRecord.Refuse("BUILDING_NOT_FOUND");
		}
		bool upgrading = BaseRecord.Dbl(building, "upgradeTime", -1.0) > 0.0 && m_defs.Building(GameServer.Str(record.Def(building), "upgradeID")) != null;
		return (upgrading && GameServer.Str(building, "defID") == GameServer.Str(data, "defID")) ? building : null;
	}

	private void ApplyUpgrade(BaseRecord record, Hashtable building)
	{
		Hashtable def = record.Def(building);
		double completed = Math.Min(BaseRecord.Dbl(building, "upgradeTime", record.m_now), record.m_now);
		building["defID"] = GameServer.Str(def, "upgradeID");
		building["upgradeTime"] = -1.0;
		if (GameServer.Str(def, "type") == "FARM")
		{
			BaseRecord.Concrete(building)["farmStartTime"] = completed;
		}
	}

	// finishBuildingUpgrade {instID, defID (the level left)}
	public Hashtable FinishBuildingUpgrade(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		Hashtable building = Upgrading(record, data);
		if (building != null)
		{
			record.RequireDue(BaseRecord.Dbl(building, "upgradeTime", 0.0));
			ApplyUpgrade(record, building);
		}
		return BaseRecord.Status();
	}

	// instantFinishBuildingUpgrade {instID, gems, defID, lon, lat} -> {gems: charged}
	public Hashtable InstantFinishBuildingUpgrade(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		Hashtable building = Upgrading(record, data);
		if (building == null)
		{
			BaseRecord.Refuse("NOT_UPGRADING");
		}
		int gems = record.GemPrice(GameServer.Int(data, "gems", 0), BaseRecord.Dbl(building, "upgradeTime", 0.0) - record.m_now);
		record.Add("gems", -gems);
		ApplyUpgrade(record, building);
		Hashtable reply = BaseRecord.Status();
		reply["gems"] = gems;
		return reply;
	}

	//------------------------------------------------------------------
	// Base upgrades: no finish request, BaseRecord.Settle raises the level once the time has come.

	// startBaseUpgrade {baseLevel, cost}
	public Hashtable StartBaseUpgrade(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		Hashtable next = m_defs.BaseLevel(record.Level + 1);
		if (record.IsUpgrading)
		{
			BaseRecord.Refuse("ALREADY_UPGRADING");
		}
		if (GameServer.Int(data, "baseLevel", -1) != record.Level)
		{
			BaseRecord.Refuse("WRONG_LEVEL");
		}
		if (next == null)
		{
			BaseRecord.Refuse("NOT_UPGRADABLE");
		}
		if (record.BuildersFree() <= 0)
		{
			BaseRecord.Refuse("NO_FREE_BUILDER");
		}
		Cost cost = Cost.Read(next["cost"]);
		record.Require(cost);
		record.Pay(cost);
		player.m_data["upgradeTime"] = record.m_now + Math.Max(GameServer.Int(next, "buildTime", 0) * 60, 1);
		return BaseRecord.Status();
	}

	// instantFinishBaseUpgrade {gems} -> {gems: charged}
	public Hashtable InstantFinishBaseUpgrade(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		Hashtable reply = BaseRecord.Status();
		if (!record.IsUpgrading)
		{
			// Settled a moment ago (within the slack): nothing left to pay for.
			reply["gems"] = 0;
			return reply;
		}
		int gems = record.GemPrice(GameServer.Int(data, "gems", 0), BaseRecord.Dbl(player.m_data, "upgradeTime", 0.0) - record.m_now);
		record.Add("gems", -gems);
		player.m_data["baseLevel"] = record.Level + 1;
		player.m_data.Remove("upgradeTime");
		reply["gems"] = gems;
		return reply;
	}
}
