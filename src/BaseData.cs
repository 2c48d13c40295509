using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// One player's base as the server describes it: where it is, its level, its buildings, units,
/// resources and powerups, its battle record and damage, and the tutorial steps its owner has done.
/// Used for the player's own base and for bases about to be attacked or replayed.
/// </summary>
[Serializable]
public class BaseData
{
	public delegate void BaseDelegate(BaseData baseData);

	public event BaseDelegate repairedEvent;
	public event BaseDelegate upgradeStartedEvent;
	public event BaseDelegate upgradeFinishedEvent;

	private string m_playerID;
	private string m_dbID = string.Empty;
	private bool m_localPlayer;
	private bool m_baseCreated;
	private MapCoord m_coords = new MapCoord();
	private int m_baseLevel;
	private int m_buildersOwned = 1;
	private bool m_baseDamaged;
	private double m_damagedTime = -1.0;
	private double m_immuneTime = -1.0;
	private Hashtable m_tutorialSteps = new Hashtable();
	private TimeSequencer.Event m_upgradeEvent = new TimeSequencer.Event();

	private RegionData m_regionData = new RegionData();
	private PlayerPointsData m_pointsData = new PlayerPointsData();
	private ResourceInventory m_resources = new ResourceInventory();
	private BuildingInventory m_buildings = new BuildingInventory();
	private TankInventory m_tanks = new TankInventory();
	private PowerupData m_powerups = new PowerupData();
	private BattleData m_battleData = new BattleData();

	public void ReadBaseData(Hashtable ht, bool localPlayer)
	{
		m_localPlayer = localPlayer;
		HashTableReader reader = new HashTableReader(ht);
		m_playerID = null;
		reader.Serialise("playerID", ref m_playerID);
		reader.Serialise("dbID", ref m_dbID);
		// A player who has not chosen a place yet has no base position.
		m_coords = new MapCoord();
		m_baseCreated = m_coords.Serialise("lonlat", reader);
		m_baseLevel = 0;
		reader.Serialise("baseLevel", ref m_baseLevel);
		m_buildersOwned = 1;
		reader.Serialise("builders", ref m_buildersOwned);
		m_baseDamaged = false;
		reader.Serialise("baseDamaged", ref m_baseDamaged);
		m_damagedTime = -1.0;
		reader.Serialise("damagedTime", ref m_damagedTime);
		m_immuneTime = -1.0;
		reader.Serialise("immuneTime", ref m_immuneTime);
		double upgradeTime = -1.0;
		reader.Serialise("upgradeTime", ref upgradeTime);
		m_upgradeEvent.Set(m_playerID + " BASE Upgraded", upgradeTime, OnUpgradeFinished);
		m_tutorialSteps = ht["tutorialSteps"] as Hashtable ?? new Hashtable();

		m_regionData.ReadRegionData(ht["region"] as Hashtable);
		m_pointsData.ReadData(ht["points"] as Hashtable);
		m_resources.ReadResources(ht["resources"] as Hashtable);
		Hashtable buildings = ht["buildings"] as Hashtable;
		if (buildings == null)
		{
			buildings = new Hashtable();
			buildings["instances"] = new ArrayList();
		}
		m_buildings.ReadBuildingsData(buildings, localPlayer);
		// Silos only set the storage limits when built or upgraded, so a loaded base sets them here.
		m_resources.SetMaxNumStoredResources(eResourceType.OIL, m_buildings.GetMaxStoredResource(eResourceType.OIL));
		m_resources.SetMaxNumStoredResources(eResourceType.METAL, m_buildings.GetMaxStoredResource(eResourceType.METAL));
		m_tanks.ReadTanks(ht["tanks"] as ArrayList);
		m_powerups.ReadPowerups(ht["powerups"] as ArrayList, m_buildings);
		m_battleData.ReadBattleData(ht["battle"] as Hashtable);
		AssignTanksToGarrisons();
	}

	/// <summary>
	/// Replays keep only what is needed to rebuild the base for playback.
	/// </summary>
	public void Read(BinaryReader br)
	{
		m_localPlayer = false;
		m_playerID = br.ReadString();
		m_dbID = br.ReadString();
		m_regionData.Read(br);
		m_baseLevel = br.ReadInt32();
		float lat = br.ReadSingle();
		float lon = br.ReadSingle();
		m_coords = new MapCoord(lat, lon);
		m_baseCreated = true;
		m_buildings.Read(br);
		m_tanks.Read(br);
		AssignTanksToGarrisons();
	}

	public void Write(BinaryWriter bw)
	{
		bw.Write(m_playerID ?? string.Empty);
		bw.Write(m_dbID ?? string.Empty);
		m_regionData.Write(bw);
		bw.Write(m_baseLevel);
		bw.Write(m_coords.Latitude);
		bw.Write(m_coords.Longitude);
		m_buildings.Write(bw);
		m_tanks.Write(bw);
	}

	public string GetPlayerID()
	{
		return m_playerID;
	}

	public string GetDbID()
	{
		return m_dbID;
	}

	public bool IsLocalPlayer()
	{
		return m_localPlayer;
	}

	public bool IsBaseCreated()
	{
		return m_baseCreated;
	}

	public void CreateBase(float lat, float lon)
	{
		m_coords = new MapCoord(lat, lon);
		m_baseCreated = true;
	}

	public MapCoord GetLocationCoords()
	{
		return m_coords;
	}

	/// <summary>
	/// A copy, for placing the base building without moving the base.
	/// </summary>
	public MapCoord GetBaseCoords()
	{
		return new MapCoord(m_coords);
	}

	public int GetBaseLevel()
	{
		return m_baseLevel;
	}

	public RegionData GetRegionData()
	{
		return m_regionData;
	}

	public PlayerPointsData GetPointsData()
	{
		return m_pointsData;
	}

	public ResourceInventory GetResourceInventory()
	{
		return m_resources;
	}

	public BuildingInventory GetBuildingInventory()
	{
		return m_buildings;
	}

	public TankInventory GetTankInventory()
	{
		return m_tanks;
	}

	public PowerupData GetPowerupData()
	{
		return m_powerups;
	}

	public BattleData GetBattleData()
	{
		return m_battleData;
	}

	/// <summary>
	/// The live table: tutorial steps are written into it and then sent with SetTutorialStepLogic.
	/// </summary>
	public Hashtable GetTutorialSteps()
	{
		return m_tutorialSteps;
	}

	public int GetBuildersOwned()
	{
		return m_buildersOwned;
	}

	/// <summary>
	/// How many builders the base level allows the player to own.
	/// </summary>
	public int GetBuildersUnlocked()
	{
		BaseParams baseParams = GameParams.Instance().m_baseParams;
		int unlocked = 0;
		while (unlocked < baseParams.GetMaxNumBuilders() && baseParams.GetBaseLevelToUnlockBuilder(unlocked) <= m_baseLevel)
		{
			unlocked++;
		}
		return unlocked;
	}

	/// <summary>
	/// Each construction, building upgrade and base upgrade keeps one builder busy.
	/// </summary>
	public int GetBuildersAvailable()
	{
		int busy = m_buildings.m_constructions.Count + (IsUpgrading() ? 1 : 0);
		foreach (BuildingInstance building in m_buildings.m_buildings)
		{
			if (building.IsUpgrading())
			{
				busy++;
			}
		}
		return m_buildersOwned - busy;
	}

	public void AddBuilder()
	{
		m_buildersOwned++;
	}

	public bool IsUpgrading()
	{
		return m_upgradeEvent.IsActive();
	}

	public float GetUpgradeTimeRemaining()
	{
		return m_upgradeEvent.GetTimeRemaining();
	}

	public void StartUpgrade()
	{
		BaseParams.BaseDefinition nextLevel = GameParams.Instance().m_baseParams.m_params[m_baseLevel + 1];
		// Build time is in minutes, with at least a second so the timer is always set.
		m_upgradeEvent.Set(m_playerID + " BASE Upgraded", ServerTime.GetCurrentTimeInSeconds() + Mathf.Max(nextLevel.m_buildTime * 60, 1), OnUpgradeFinished);
		if (upgradeStartedEvent != null)
		{
			upgradeStartedEvent(this);
		}
	}

	public void FinishUpgrade()
	{
		m_baseLevel++;
		m_upgradeEvent.Cancel();
		if (upgradeFinishedEvent != null)
		{
			upgradeFinishedEvent(this);
		}
	}

	/// <summary>
	/// No request is sent when the timer runs out: the server raises the level itself once the
	/// upgrade time has passed. Other players' bases are left as loaded.
	/// </summary>
	private void OnUpgradeFinished()
	{
		if (m_localPlayer)
		{
			FinishUpgrade();
			PlayerData.GetAchievements().BaseUpgradeFinished();
		}
	}

	public bool IsBaseBuildingDamaged()
	{
		return m_baseDamaged;
	}

	public bool IsDamaged()
	{
		return m_baseDamaged || m_buildings.m_buildings.Exists((BuildingInstance b) => b.IsDamaged()) || m_buildings.m_constructions.Exists((ConstructionInstance c) => c.IsDamaged());
	}

	public double GetDamagedTime()
	{
		return m_damagedTime;
	}

	public void Repair()
	{
		double now = ServerTime.GetCurrentTimeInSeconds();
		m_baseDamaged = false;
		foreach (BuildingInstance building in m_buildings.m_buildings)
		{
			if (building.IsDamaged())
			{
				building.Repair(now, m_damagedTime);
			}
		}
		foreach (ConstructionInstance construction in m_buildings.m_constructions)
		{
			if (construction.IsDamaged())
			{
				construction.Repair(now, m_damagedTime);
			}
		}
		m_damagedTime = -1.0;
		if (repairedEvent != null)
		{
			repairedEvent(this);
		}
	}

	/// <summary>
	/// Server time until which the base cannot be attacked; -1 when it can.
	/// </summary>
	public double GetImmuneTime()
	{
		return m_immuneTime;
	}

	public void SetImmuneTime(double immuneTime)
	{
		m_immuneTime = immuneTime;
	}

	/// <summary>
	/// Garrisons that chose a unit type are filled with it first; the others then share the ground
	/// units left over, in type order.
	/// </summary>
	public void AssignTanksToGarrisons()
	{
		int[] remaining = new int[m_tanks.m_unitCounts.Length];
		for (int i = 0; i < remaining.Length; i++)
		{
			remaining[i] = m_tanks.m_unitCounts[i];
		}
		foreach (GarrisonInstance garrison in m_buildings.m_garrisons)
		{
			garrison.ClearDefendingTanks();
			if (garrison.IsSpawnTypeSet())
			{
				FillGarrison(garrison, (int)garrison.GetSpawnType(), remaining);
			}
		}
		foreach (GarrisonInstance garrison in m_buildings.m_garrisons)
		{
			if (!garrison.IsSpawnTypeSet())
			{
				for (int i = 0; i < remaining.Length; i++)
				{
					if ((TankDefinition.TankType)i != TankDefinition.TankType.Air)
					{
						FillGarrison(garrison, i, remaining);
					}
				}
			}
		}
	}

	private void FillGarrison(GarrisonInstance garrison, int type, int[] remaining)
	{
		while (remaining[type] > 0 && garrison.HasDefendingSpace())
		{
			garrison.AddDefendingTank(m_tanks.m_definitions[type]);
			remaining[type]--;
		}
	}
}
