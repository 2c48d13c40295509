/*
 * Holds every level of every building, keyed by ID, and is reached through a static instance set
 * in Awake. Read decrypts the server's payload, builds the definition subclass matching each
 * entry's type and lets it read its own fields. It then sorts tank factories, research labs and
 * powerup labs into their own lists. Lookups go through FindBuilding, and limit queries pair a
 * definition with the per-base-level tables in GameParams.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every level of every building, from the building definitions file the server sends.
/// </summary>
public class BuildingStore : MonoBehaviour
{
	public enum UiStatType
	{
		Capacity,
		Rate,
		Health,
		DeployCount,
		UnitLimit,
		Damage,
		Range,
		FireRate,
	}

	public List<TankFactoryDefinition> m_tankFactories = new List<TankFactoryDefinition>();
	public List<ResearchLabDefinition> m_researchLabs = new List<ResearchLabDefinition>();
	public List<PowerupLabDefinition> m_powerupLabs = new List<PowerupLabDefinition>();
	private Dictionary<string, BuildingDefinition> m_definitions = new Dictionary<string, BuildingDefinition>();

	private static BuildingStore g_instance = null;
	/// <summary>
	/// Returns null until a BuildingStore's Awake has run.
	/// </summary>
	public static BuildingStore Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
	}

	private void OnDestroy()
	{
		// Only the registered store clears the slot, so destroying an older copy after a newer
		// one's Awake keeps the newer one.
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	public int Read(Hashtable data)
	{
		string encrypted = data["encrypted"] as string;
		string json = Encryption.Instance().Decrypt(encrypted);
		HashTableReader reader = new HashTableReader(json);

		// Everything is cleared before parsing, so a building missing from the new payload is gone
		// afterwards.
		m_definitions.Clear();
		m_tankFactories.Clear();
		m_researchLabs.Clear();
		m_powerupLabs.Clear();
		foreach (object building in (ArrayList)reader.GetValue("buildings"))
		{
			Hashtable ht = (Hashtable)building;
			// Enum.Parse ignores case but throws on an unknown type name, which ends the read
			// partway with the store already cleared.
			BuildingDefinition definition = Create((eBuildingType)Enum.Parse(typeof(eBuildingType), (string)ht["type"], true));
			definition.Serialise(new HashTableReader(ht));
			// A duplicate ID keeps whichever entry came later.
			m_definitions[definition.ID] = definition;
		}
		// Lists in level order, so searches find the lowest level first
		foreach (BuildingDefinition definition in m_definitions.Values)
		{
			if (definition is TankFactoryDefinition)
			{
				m_tankFactories.Add((TankFactoryDefinition)definition);
			}
			else if (definition is ResearchLabDefinition)
			{
				m_researchLabs.Add((ResearchLabDefinition)definition);
			}
			else if (definition is PowerupLabDefinition)
			{
				m_powerupLabs.Add((PowerupLabDefinition)definition);
			}
		}
		m_tankFactories.Sort((a, b) => a.m_level.CompareTo(b.m_level));
		m_researchLabs.Sort((a, b) => a.m_level.CompareTo(b.m_level));
		m_powerupLabs.Sort((a, b) => a.m_level.CompareTo(b.m_level));

		// The hash is taken over the encrypted text, not the decoded JSON.
		return (int)FNV1a_32.GetHash(encrypted);
	}

	private static BuildingDefinition Create(eBuildingType type)
	{
		switch (type)
		{
			case eBuildingType.FARM: return new FarmDefinition();
			case eBuildingType.SILO: return new SiloDefinition();
			case eBuildingType.TANK_FACTORY: return new TankFactoryDefinition();
			case eBuildingType.GARRISON: return new GarrisonDefinition();
			case eBuildingType.POWERUP_LAB: return new PowerupLabDefinition();
			case eBuildingType.RESEARCH_LAB: return new ResearchLabDefinition();
			case eBuildingType.MINE: return new MineDefinition();
			case eBuildingType.HAMMER: return new HammerDefinition();
			case eBuildingType.SPIKES: return new SpikesDefinition();
			// All three tower types share TurretDefinition; any type not listed gets the plain
			// BuildingDefinition.
			case eBuildingType.ANTI_TANK_TOWER:
			case eBuildingType.ANTI_SCOUT_TOWER:
			case eBuildingType.ANTI_ARTILLERY_TOWER: return new TurretDefinition();
		}
		return new BuildingDefinition();
	}

	public BuildingDefinition FindBuilding(string id)
	{
		BuildingDefinition definition = null;
		if (id != null)
		{
			m_definitions.TryGetValue(id, out definition);
		}
		return definition;
	}

	/// <summary>
	/// The ID must be in the store: for an unknown or null ID FindBuilding returns null and this
	/// call throws, as does GetConstructionPrefabName.
	/// </summary>
	public string GetNiceName(string id)
	{
		return FindBuilding(id).GetNiceName();
	}

	public string GetConstructionPrefabName(string id)
	{
		return FindBuilding(id).m_constructionPrefab;
	}

	public int GetMaxBuildingsAtBaseLevel(int baseLevel, BuildingDefinition definition)
	{
		BuildingParams.LevelLimits[] limits = GameParams.Instance().m_buildings.m_maxBuildingPerLevel;
		// Levels past the table's end use its last row: with five rows, base level 7 reads row 4.
		// The table needs at least one row, and baseLevel must not be negative.
		return limits[Mathf.Min(baseLevel, limits.Length - 1)].GetMaxNumBuildings(definition.m_type, definition.GetResourceType());
	}

	// Definitions that need exactly this base level
	public List<BuildingDefinition> GetBuildingsUnlockedAtLevel(int baseLevel)
	{
		List<BuildingDefinition> result = new List<BuildingDefinition>();
		foreach (BuildingDefinition definition in m_definitions.Values)
		{
			if (definition.m_baseLevel == baseLevel)
			{
				result.Add(definition);
			}
		}
		return result;
	}

	public static List<UiStatType> GetBuildingStatTypes(eBuildingType type)
	{
		List<UiStatType> result = new List<UiStatType>();
		switch (type)
		{
			case eBuildingType.FARM:
				result.Add(UiStatType.Capacity);
				result.Add(UiStatType.Rate);
				break;
			case eBuildingType.SILO:
				result.Add(UiStatType.Capacity);
				break;
			case eBuildingType.GARRISON:
				result.Add(UiStatType.DeployCount);
				result.Add(UiStatType.UnitLimit);
				break;
			case eBuildingType.ANTI_TANK_TOWER:
			case eBuildingType.ANTI_SCOUT_TOWER:
			case eBuildingType.ANTI_ARTILLERY_TOWER:
				result.Add(UiStatType.Damage);
				result.Add(UiStatType.Range);
				result.Add(UiStatType.FireRate);
				break;
		}
		// Health is added for every type and always last, so a tower lists Damage, Range,
		// FireRate, Health, and a type with no case gets Health alone.
		result.Add(UiStatType.Health);
		return result;
	}
}
