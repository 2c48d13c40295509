// Stand-in for the game server's view of one player's base: the PLAYER table's resources, buildings, units, powerups and timers, read and changed as the game's BaseData reads them.
using System;
using System.Collections;

// An ItemCost as the game writes it: {"oil","metal","gems"}.
internal class Cost
{
	public int m_oil;
	public int m_metal;
	public int m_gems;

	public static Cost Read(object ht)
	{
		Cost cost = new Cost();
		cost.m_oil = GameServer.Int(ht as Hashtable, "oil", 0);
		cost.m_metal = GameServer.Int(ht as Hashtable, "metal", 0);
		cost.m_gems = GameServer.Int(ht as Hashtable, "gems", 0);
		return cost;
	}

	public void Add(Cost other, int times)
	{
		m_oil += other.m_oil * times;
		m_metal += other.m_metal * times;
		m_gems += other.m_gems * times;
	}
}

// Wraps a player's PLAYER table. Handlers check everything first and change the table only once
// nothing can refuse, because a refused transaction must leave the record as it was.
internal class BaseRecord
{
	// Timers are started a little later on the server than on the client (the request is sent after
	// the client applied it), so a timer counts as run out this many seconds early.
	public const double SLACK = 15.0;

	public ServerPlayer m_player;
	public Hashtable m_data;
	public ParamDefs m_defs;
	public double m_now;

	public BaseRecord(ServerPlayer player, ParamDefs defs)
	{
		m_player = player;
		m_data = player.m_data;
		m_defs = defs;
		m_now = GameServer.Now();
		Settle();
	}

	public static double Dbl(Hashtable ht, string key, double fallback)
	{
		object value = (ht != null) ? ht[key] : null;
		return (value is double || value is int || value is long || value is float) ? Convert.ToDouble(value) : fallback;
	}

	public static Hashtable Table(Hashtable ht, string key)
	{
		Hashtable table = ht[key] as Hashtable;
		if (table == null)
		{
			ht[key] = table = new Hashtable();
		}
		return table;
	}

	public static ArrayList List(Hashtable ht, string key)
	{
		ArrayList list = ht[key] as ArrayList;
		if (list == null)
		{
			ht[key] = list = new ArrayList();
		}
		return list;
	}

	public static void Refuse(string result)
	{
		throw new Refusal(200, result);
	}

	// The base upgrade has no finish request: once its time has passed it is applied here.
	public void Settle()
	{
		double upgradeTime = Dbl(m_data, "upgradeTime", -1.0);
		if (upgradeTime > 0.0 && m_now >= upgradeTime - SLACK)
		{
			m_data["baseLevel"] = Level + 1;
			m_data.Remove("upgradeTime");
		}
	}

	public bool IsCreated
	{
		get { return m_data["lonlat"] is ArrayList; }
	}

	public int Level
	{
		get { return GameServer.Int(m_data, "baseLevel", 0); }
	}

	public bool IsUpgrading
	{
		get { return Dbl(m_data, "upgradeTime", -1.0) > 0.0; }
	}

	public int Builders
	{
		get { return GameServer.Int(m_data, "builders", 1); }
	}

	// BaseData.GetBuildersAvailable: each construction and each upgrade keeps a builder busy.
	public int BuildersFree()
	{
		int busy = Constructions.Count + (IsUpgrading ? 1 : 0);
		foreach (Hashtable building in Instances)
		{
			if (Dbl(building, "upgradeTime", -1.0) > 0.0)
			{
				busy++;
			}
		}
		return Builders - busy;
	}

	//--- resources
	public int Get(string resource)
	{
		return GameServer.Int(m_data["resources"] as Hashtable, resource, 0);
	}

	public void Add(string resource, int amount)
	{
		Table(m_data, "resources")[resource] = Get(resource) + amount;
	}

	public void Require(Cost cost)
	{
		if (cost.m_oil > Get("oil") || cost.m_metal > Get("metal"))
		{
			Refuse("NOT_ENOUGH_RESOURCES");
		}
		if (cost.m_gems > Get("gems"))
		{
			Refuse("NOT_ENOUGH_GEMS");
		}
	}

	public void Pay(Cost cost)
	{
		Add("oil", -cost.m_oil);
		Add("metal", -cost.m_metal);
		Add("gems", -cost.m_gems);
	}

	public void Refund(Cost cost)
	{
		Add("oil", cost.m_oil);
		Add("metal", cost.m_metal);
		Add("gems", cost.m_gems);
	}

	// Gems to finish something now that has `remaining` seconds left. The client priced it a moment
	// earlier, so its offer stands when it is what the time cost a few seconds either way; otherwise
	// the server's price is charged. Returns the charge, checked but not yet paid.
	public int GemPrice(int offered, double remaining)
	{
		int price = m_defs.GemsForTime(remaining);
		if (offered >= m_defs.GemsForTime(remaining - SLACK) && offered <= m_defs.GemsForTime(remaining + SLACK))
		{
			price = offered;
		}
		if (price > Get("gems"))
		{
			Refuse("NOT_ENOUGH_GEMS");
		}
		return price;
	}

	// Silos built (not under construction) give the storage of their resource ("METAL"/"OIL").
	public int Storage(string resource)
	{
		int total = 0;
		foreach (Hashtable building in Instances)
		{
			Hashtable def = Def(building);
			if (def != null && GameServer.Str(def, "type") == "SILO" && ParamDefs.Resource(def) == resource)
			{
				total += GameServer.Int(def, "capacity", 0);
			}
		}
		return total;
	}

	//--- buildings
	public ArrayList Instances
	{
		get { return List(Table(m_data, "buildings"), "instances"); }
	}

	public ArrayList Constructions
	{
		get { return List(Table(m_data, "buildings"), "constructions"); }
	}

	public Hashtable FindBuilding(int id)
	{
		return Find(Instances, id);
	}

	public Hashtable FindConstruction(int id)
	{
		return Find(Constructions, id);
	}

	private static Hashtable Find(ArrayList list, int id)
	{
		foreach (Hashtable entry in list)
		{
			if (GameServer.Int(entry, "ID", -1) == id)
			{
				return entry;
			}
		}
		return null;
	}

	// The building with this ID, refused unless it is of the type.
	public Hashtable Building(int id, string type)
	{
		Hashtable building = FindBuilding(id);
		Hashtable def = (building != null) ? Def(building) : null;
		if (def == null || GameServer.Str(def, "type") != type)
		{
			Refuse("BUILDING_NOT_FOUND");
		}
		return building;
	}

	public Hashtable Def(Hashtable instance)
	{
		return m_defs.Building(GameServer.Str(instance, "defID"));
	}

	public static Hashtable Concrete(Hashtable instance)
	{
		return Table(instance, "concrete");
	}

	// Buildings and constructions counted against the same maxPerLevel entry as def.
	public int CountOfKind(Hashtable def)
	{
		string key = ParamDefs.LimitKey(def);
		int count = 0;
		foreach (ArrayList list in new ArrayList[] { Instances, Constructions })
		{
			foreach (Hashtable entry in list)
			{
				Hashtable other = Def(entry);
				if (other != null && ParamDefs.LimitKey(other) == key)
				{
					count++;
				}
			}
		}
		return count;
	}

	// A finished building as BuildingInstance reads it, its concrete part as the type's Build leaves it.
	public Hashtable NewInstance(int id, Hashtable def, double lon, double lat, bool damaged)
	{
		Hashtable building = new Hashtable();
		building["ID"] = id;
		building["defID"] = GameServer.Str(def, "ID");
		building["lon"] = lon;
		building["lat"] = lat;
		building["upgradeTime"] = -1.0;
		building["damaged"] = damaged;
		Hashtable concrete = new Hashtable();
		switch (GameServer.Str(def, "type"))
		{
		case "FARM":
			concrete["farmStartTime"] = m_now;
			break;
		case "GARRISON":
			concrete["spawnType"] = -1;
			break;
		case "RESEARCH_LAB":
			concrete["researchDef"] = string.Empty;
			concrete["timeOfResearch"] = -1.0;
			break;
		case "TANK_FACTORY":
			concrete["build"] = new ArrayList();
			concrete["finishTime"] = -1.0;
			break;
		}
		building["concrete"] = concrete;
		return building;
	}

	public bool IsDamaged()
	{
		if (m_data["baseDamaged"] is bool && (bool)m_data["baseDamaged"])
		{
			return true;
		}
		foreach (ArrayList list in new ArrayList[] { Instances, Constructions })
		{
			foreach (Hashtable entry in list)
			{
				if (entry["damaged"] is bool && (bool)entry["damaged"])
				{
					return true;
				}
			}
		}
		return false;
	}

	//--- units
	// The "tanks" entry of a type, added at level 0 with none when missing.
	public Hashtable Tanks(string type)
	{
		ArrayList tanks = List(m_data, "tanks");
		foreach (Hashtable entry in tanks)
		{
			if (GameServer.Str(entry, "tType") == type)
			{
				return entry;
			}
		}
		Hashtable added = new Hashtable();
		added["tType"] = type;
		added["level"] = 0;
		added["num"] = 0;
		tanks.Add(added);
		return added;
	}

	// The definition the player builds of the type: its researched level.
	public Hashtable TankDef(string type)
	{
		ArrayList tanks = m_data["tanks"] as ArrayList ?? new ArrayList();
		int level = 0;
		foreach (Hashtable entry in tanks)
		{
			if (GameServer.Str(entry, "tType") == type)
			{
				level = GameServer.Int(entry, "level", 0);
			}
		}
		return m_defs.TankAt(type, level);
	}

	// Unit space: the base's allowance plus each built garrison's (BuildingInventory.GetMaxTankUnitSpace).
	public int UnitSpace()
	{
		int space = m_defs.BaseUnitLimit();
		foreach (Hashtable building in Instances)
		{
			Hashtable def = Def(building);
			if (def != null && GameServer.Str(def, "type") == "GARRISON")
			{
				space += GameServer.Int(def, "unitLimit", 0);
			}
		}
		return space;
	}

	// Space taken by units held and by every factory's batch.
	public int UnitSpaceUsed()
	{
		int used = 0;
		foreach (string type in ParamDefs.TANK_TYPES)
		{
			Hashtable def = TankDef(type);
			int num = 0;
			foreach (Hashtable entry in m_data["tanks"] as ArrayList ?? new ArrayList())
			{
				if (GameServer.Str(entry, "tType") == type)
				{
					num = GameServer.Int(entry, "num", 0);
				}
			}
			used += num * GameServer.Int(def, "storage", 1);
		}
		foreach (Hashtable building in Instances)
		{
			foreach (Hashtable entry in Concrete(building)["build"] as ArrayList ?? new ArrayList())
			{
				used += GameServer.Int(entry, "num", 0) * GameServer.Int(TankDef(GameServer.Str(entry, "tType")), "storage", 1);
			}
		}
		return used;
	}

	//--- powerups
	public ArrayList Powerups
	{
		get { return List(m_data, "powerups"); }
	}

	// The powerup of the type whose time has not run out by `at`.
	public Hashtable Powerup(string type, double at)
	{
		foreach (Hashtable entry in Powerups)
		{
			if (GameServer.Str(entry, "pType") == type && Dbl(entry, "expireTime", -1.0) > at)
			{
				return entry;
			}
		}
		return null;
	}

	//--- achievements: the stats the client counts up itself, so the record keeps pace
	public void AddStat(string key, int amount)
	{
		Hashtable achievements = Table(m_data, "achievements");
		List(achievements, "claimed");
		Hashtable stats = Table(achievements, "stats");
		stats[key] = GameServer.Int(stats, key, 0) + amount;
	}

	// Refused unless the time has come (less the slack).
	public void RequireDue(double time)
	{
		if (m_now < time - SLACK)
		{
			Refuse("NOT_READY");
		}
	}

	public static Hashtable Status()
	{
		Hashtable reply = new Hashtable();
		reply["status"] = "SUCCESS";
		return reply;
	}
}
