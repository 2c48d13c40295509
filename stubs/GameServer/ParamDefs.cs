// Stand-in for the game server's rules lookups: building, tank, base, powerup and gem definitions read from the parameter files, as the game's readers parse them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

// Shared by the handlers: every lookup reads the files under params/ again when they change.
internal class ParamDefs
{
	public static readonly string[] TANK_TYPES = { "Tank", "Scout", "Artillery", "Air" };

	private class Loaded
	{
		public DateTime m_stamp;
		public Hashtable m_payload;
		public Dictionary<string, Hashtable> m_byID = new Dictionary<string, Hashtable>();
	}

	private string m_dir;
	private Dictionary<string, Loaded> m_files = new Dictionary<string, Loaded>();

	public ParamDefs(string dir)
	{
		m_dir = dir;
	}

	private Loaded Load(string file, string listKey)
	{
		string path = Path.Combine(m_dir, file);
		DateTime stamp = File.GetLastWriteTimeUtc(path);
		Loaded loaded;
		if (!m_files.TryGetValue(file, out loaded) || loaded.m_stamp != stamp)
		{
			loaded = new Loaded();
			loaded.m_stamp = stamp;
			loaded.m_payload = MiniJSON.JsonDecode(Encoding.UTF8.GetString(File.ReadAllBytes(path)).TrimStart('\uFEFF')) as Hashtable ?? new Hashtable();
			if (listKey != null && loaded.m_payload[listKey] is ArrayList)
			{
				foreach (object def in (ArrayList)loaded.m_payload[listKey])
				{
					loaded.m_byID[GameServer.Str(def as Hashtable, "ID")] = def as Hashtable;
				}
			}
			m_files[file] = loaded;
		}
		return loaded;
	}

	public Hashtable Section(string file, string key)
	{
		return Load(file, null).m_payload[key] as Hashtable ?? new Hashtable();
	}

	public Hashtable Building(string id)
	{
		Hashtable def;
		return Load("buildingdefinitions.json", "buildings").m_byID.TryGetValue(id ?? string.Empty, out def) ? def : null;
	}

	public Hashtable Tank(string id)
	{
		Hashtable def;
		return Load("tankdefinitions.json", "tanks").m_byID.TryGetValue(id ?? string.Empty, out def) ? def : null;
	}

	public Hashtable TankAt(string type, int level)
	{
		foreach (Hashtable def in Load("tankdefinitions.json", "tanks").m_byID.Values)
		{
			if (GameServer.Str(def, "type") == type && GameServer.Int(def, "level", 0) == level)
			{
				return def;
			}
		}
		return null;
	}

	// Zero-based base level's entry of base.levels; null past the last.
	public Hashtable BaseLevel(int level)
	{
		ArrayList levels = Section("gameparams.json", "base")["levels"] as ArrayList;
		return (levels != null && level >= 0 && level < levels.Count) ? levels[level] as Hashtable : null;
	}

	public int BaseUnitLimit()
	{
		return GameServer.Int(Section("gameparams.json", "base"), "numTanks", 0);
	}

	// How many buildings of the definition's kind the base level allows (last table entry repeats).
	public int MaxBuildings(int baseLevel, Hashtable def)
	{
		ArrayList limits = Section("gameparams.json", "buildings")["maxPerLevel"] as ArrayList;
		if (limits == null || limits.Count == 0)
		{
			return 0;
		}
		return GameServer.Int(limits[Math.Clamp(baseLevel, 0, limits.Count - 1)] as Hashtable, LimitKey(def), 0);
	}

	// The maxPerLevel key: the type, and for farms and silos their resource.
	public static string LimitKey(Hashtable def)
	{
		string type = GameServer.Str(def, "type");
		return (type == "FARM" || type == "SILO") ? type + "_" + Resource(def) : type;
	}

	public static string Resource(Hashtable def)
	{
		return GameServer.Str(def, "resource").ToUpperInvariant() == "OIL" ? "OIL" : "METAL";
	}

	public Hashtable Powerup(string type)
	{
		return Section("gameparams.json", "powerups")[type ?? string.Empty] as Hashtable;
	}

	// Table entry at index, the last one repeating past the end (as PowerupDef.Pick).
	public static object Pick(object table, int index)
	{
		ArrayList list = table as ArrayList;
		return (list != null && list.Count > 0) ? list[Math.Clamp(index, 0, list.Count - 1)] : null;
	}

	// Price of powerup level `level` at this base level (level 0 = buying it).
	public static Cost PowerupCost(Hashtable powerup, int baseLevel, int level)
	{
		Hashtable entry = Pick(powerup["levels"], level) as Hashtable;
		return Cost.Read(entry != null ? Pick(entry["costs"], baseLevel) : null);
	}

	public static float PowerupValue(Hashtable powerup, int level)
	{
		Hashtable entry = Pick(powerup["levels"], level) as Hashtable;
		return (entry != null && entry["value"] is double) ? (float)(double)entry["value"] : 0f;
	}

	// GemParams.GetGemCostForTime: the time cost graph, rounded up, at least 1 for any time left.
	public int GemsForTime(double seconds)
	{
		if (seconds <= 0.0)
		{
			return 0;
		}
		Hashtable graph = Section("segmentation.json", "gems")["timeCost"] as Hashtable;
		ArrayList keys = (graph != null ? graph["keys"] as ArrayList : null) ?? new ArrayList();
		ArrayList values = (graph != null ? graph["values"] as ArrayList : null) ?? new ArrayList();
		int count = Math.Min(keys.Count, values.Count);
		float key = (float)seconds;
		float value = 0f;
		if (count > 0)
		{
			int i = 0;
			while (i < count && Convert.ToSingle(keys[i]) < key)
			{
				i++;
			}
			if (i == count)
			{
				value = Convert.ToSingle(values[count - 1]);
			}
			else if (i == 0)
			{
				value = Convert.ToSingle(values[0]);
			}
			else
			{
				float k0 = Convert.ToSingle(keys[i - 1]);
				float k1 = Convert.ToSingle(keys[i]);
				float v0 = Convert.ToSingle(values[i - 1]);
				float v1 = Convert.ToSingle(values[i]);
				float t = (k0 != k1) ? Math.Clamp((key - k0) / (k1 - k0), 0f, 1f) : 0f;
				value = v0 + (v1 - v0) * t;
			}
		}
		return Math.Max(1, (int)Math.Ceiling(value));
	}

	// Gem price of the next builder tank when `owned` are owned (last entry repeats); -1 if none.
	public int BuilderCost(int owned)
	{
		object cost = Pick(Section("segmentation.json", "gems")["builderTankCosts"], owned);
		return (cost is double) ? (int)(double)cost : -1;
	}

	// Builders the base level allows (BaseData.GetBuildersUnlocked).
	public int BuildersUnlocked(int baseLevel)
	{
		ArrayList levels = Section("gameparams.json", "base")["levels"] as ArrayList ?? new ArrayList();
		int max = 0;
		foreach (object level in levels)
		{
			max = Math.Max(max, GameServer.Int(level as Hashtable, "builders", 0));
		}
		int unlocked = 0;
		while (unlocked < max)
		{
			int at = levels.Count;
			for (int i = 0; i < levels.Count; i++)
			{
				if (GameServer.Int(levels[i] as Hashtable, "builders", 0) > unlocked)
				{
					at = i;
					break;
				}
			}
			if (at > baseLevel)
			{
				break;
			}
			unlocked++;
		}
		return unlocked;
	}
}
