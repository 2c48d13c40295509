/*
 * Keeps a player's achievement state: lifetime counters, an unlocked flag and a claimed flag for
 * each achievement id, and a short queue of achievement types waiting to be announced.
 * ReadAchievementData fills both flag dictionaries and must run before any method that indexes
 * them, since a missing key throws. Game events bump a counter and call CheckForNewUnlock for the
 * affected type, which compares GetProgress against the thresholds held in GameParams. Battle
 * counters can be snapshotted by StorePreBattleStats and rolled back by RestorePreBattleStats,
 * which then withdraws unclaimed unlocks the lower counts no longer reach.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AchievementData
{
	/// <summary>
	/// Groups the battle counters so the whole set can be snapshotted and restored as one object.
	/// </summary>
	[Serializable]
	public class BattleStats
	{
		public int m_buildingsDestroyed;

		public int m_unitsDestroyed;

		public int m_totalOilLooted;

		public int m_totalMetalLooted;

		public int m_airstrikesUsed;

		public int m_artilleryKilledByScouts;

		public int m_defencesKilledByArtillery;

		public BattleStats()
		{
			m_buildingsDestroyed = 0;
			m_unitsDestroyed = 0;
			m_totalOilLooted = 0;
			m_totalMetalLooted = 0;
			m_airstrikesUsed = 0;
			m_artilleryKilledByScouts = 0;
			m_defencesKilledByArtillery = 0;
		}

		/// <summary>
		/// Copies every field one by one, so the new instance shares no state with the source and
		/// later increments to one leave the other unchanged.
		/// </summary>
		public BattleStats(BattleStats other)
		{
			m_buildingsDestroyed = other.m_buildingsDestroyed;
			m_unitsDestroyed = other.m_unitsDestroyed;
			m_totalOilLooted = other.m_totalOilLooted;
			m_totalMetalLooted = other.m_totalMetalLooted;
			m_airstrikesUsed = other.m_airstrikesUsed;
			m_artilleryKilledByScouts = other.m_artilleryKilledByScouts;
			m_defencesKilledByArtillery = other.m_defencesKilledByArtillery;
		}
	}

	/// <summary>
	/// Caps the notification queue. Once it is full, new unlocks still set their flags but their
	/// type is not queued.
	/// </summary>
	private const int MAX_NOTIFICATIONS_QUEUED = 3;

	/// <summary>
	/// Not persisted: ReadAchievementData clears every entry, and unlocks are rebuilt from current
	/// progress by CalculateUnlockStatus or by later event checks.
	/// </summary>
	private Dictionary<AchievementId, bool> m_unlocked = new Dictionary<AchievementId, bool>();

	/// <summary>
	/// The persisted half of the state, written back from the packed "claimed" bit array on load.
	/// </summary>
	private Dictionary<AchievementId, bool> m_claimed = new Dictionary<AchievementId, bool>();

	private int m_consumablesBuilt;

	private int m_totalOilFarmed;

	private int m_totalMetalFarmed;

	private int m_totalUnitsBuilt;

	private int m_threeStarsWon;

	private int m_basesDestroyed;

	/// <summary>
	/// Snapshot taken by StorePreBattleStats and read back by RestorePreBattleStats, together with
	/// the basesDestroyed and battle-stats snapshots below.
	/// </summary>
	private int m_threeStarsWon_preBattle;

	private int m_basesDestroyed_preBattle;

	/// <summary>
	/// Holds achievement types rather than ids, and a type can be queued more than once.
	/// List.Remove drops only its first occurrence.
	/// </summary>
	private List<AchievementType> m_pendingNotifications = new List<AchievementType>();

	private BattleStats m_battleStats_preBattle = new BattleStats();

	private BattleStats m_battleStats = new BattleStats();

	public int m_rivalsRetaliatedAgainst;

	public int m_leaderboardPlayersDefeated;

	/// <summary>
	/// Returns the live object rather than a copy, so changes made by the caller alter the tracked
	/// stats.
	/// </summary>
	public BattleStats GetBattleStats()
	{
		return m_battleStats;
	}

	/// <summary>
	/// With a null table, both flags are cleared for every id and the four non-battle counters are
	/// zeroed. The loops cast 0 to count-1 to AchievementId, which reaches every id only if the
	/// enum values run upward from 0 without gaps.
	/// </summary>
	public void ReadAchievementData(Hashtable ht, BaseData baseData)
	{
		int idCount = Enum.GetValues(typeof(AchievementId)).Length;
		if (ht == null)
		{
			for (int i = 0; i < idCount; i++)
			{
				AchievementId key = (AchievementId)i;
				m_claimed[key] = false;
				m_unlocked[key] = false;
			}
			m_totalUnitsBuilt = 0;
			m_totalOilFarmed = 0;
			m_totalMetalFarmed = 0;
			m_consumablesBuilt = 0;
			return;
		}
		HashTableReader hashTableReader = new HashTableReader(ht);
		int[] claimedWords = hashTableReader.SerialiseArray("claimed", null, typeof(int), HashTableReader.StaticCastInt, HashTableWriter.Passthrough) as int[];
		for (int j = 0; j < idCount; j++)
		{
			int wordIndex = j / 32;
			int bitIndex = j - wordIndex * 32;
			// Claimed flags are read as a bit set packed 32 per int: id j sits at bit (j % 32) of
			// word (j / 32). For example, id 37 is bit 5 of claimedWords[1]. Ids past the end of the
			// stored array read as unclaimed, so adding new ids keeps old saves loadable.
			bool claimed = wordIndex < claimedWords.Length && (claimedWords[wordIndex] & (1 << bitIndex)) != 0;
			AchievementId id = (AchievementId)j;
			m_claimed[id] = claimed;
			// Unlocked flags always start false after a load. CalculateUnlockStatus has to run
			// afterwards to restore them from progress.
			m_unlocked[id] = false;
		}
		// All counters live under a "stats" sub-table. Push and Pop must stay paired so later
		// reads resolve against the right level.
		hashTableReader.Push("stats");
		hashTableReader.Serialise("unitsBuilt", ref m_totalUnitsBuilt);
		hashTableReader.Serialise("oilFarmed", ref m_totalOilFarmed);
		hashTableReader.Serialise("metalFarmed", ref m_totalMetalFarmed);
		hashTableReader.Serialise("consumablesBuilt", ref m_consumablesBuilt);
		hashTableReader.Serialise("buildingsDestroyed", ref m_battleStats.m_buildingsDestroyed);
		hashTableReader.Serialise("unitsDestroyed", ref m_battleStats.m_unitsDestroyed);
		hashTableReader.Serialise("oilLooted", ref m_battleStats.m_totalOilLooted);
		hashTableReader.Serialise("metalLooted", ref m_battleStats.m_totalMetalLooted);
		hashTableReader.Serialise("airUsed", ref m_battleStats.m_airstrikesUsed);
		hashTableReader.Serialise("artilleryKilledByScouts", ref m_battleStats.m_artilleryKilledByScouts);
		hashTableReader.Serialise("defencesKilledByArtillery", ref m_battleStats.m_defencesKilledByArtillery);
		hashTableReader.Serialise("rivalsRevenged", ref m_rivalsRetaliatedAgainst);
		hashTableReader.Serialise("lbPlayersDefeated", ref m_leaderboardPlayersDefeated);
		hashTableReader.Serialise("numThreeStarWins", ref m_threeStarsWon);
		hashTableReader.Pop();
		// Bases destroyed is rebuilt from the battle history's successful-attack count, not read
		// from the "stats" table.
		m_basesDestroyed = baseData.GetBattleData().GetNumSuccessfulAttacks();
		m_pendingNotifications.Clear();
	}

	/// <summary>
	/// Rechecks every achievement type. Right after a load, every id that progress already reaches
	/// is unlocked here, so unclaimed ones can fill the notification queue up to its cap.
	/// </summary>
	public void CalculateUnlockStatus(bool log = false)
	{
		foreach (AchievementType type in Enum.GetValues(typeof(AchievementType)))
		{
			CheckForNewUnlock(type, log);
		}
	}

	/// <summary>
	/// Marks the id claimed and removes its type from the notification queue. It then logs the
	/// reward amounts and the current progress for that type to analytics.
	/// </summary>
	public void ClaimedAchievement(AchievementId id)
	{
		m_claimed[id] = true;
		AchievementType type = GameParams.Instance().m_achievementParams.GetType(id);
		m_pendingNotifications.Remove(type);
		int medals = 0;
		int gems = 0;
		GameParams.Instance().m_achievementParams.GetAchievementReward(id, out gems, out medals);
		Dictionary<string, string> paramsDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
		paramsDictionary.Add("achievement_id", id.ToString());
		paramsDictionary.Add("achievement_type", type.ToString());
		paramsDictionary.Add("earned_gems", gems.ToString());
		paramsDictionary.Add("earned_medals", medals.ToString());
		paramsDictionary.Add("achievement_progress", GetProgress(type).ToString());
		AnalyticsTracker.Instance().LogEvent("achievement_claimed", paramsDictionary);
	}

	/// <summary>
	/// Only ever turns unlocked flags from false to true. For example, with thresholds 10 and 50
	/// and progress 60, both ids unlock in one call. If the first was already claimed, only the
	/// second counts as new, and the type is queued once.
	/// </summary>
	private void CheckForNewUnlock(AchievementType type, bool log = false)
	{
		int progress = GetProgress(type);
		bool hasNewUnlock = false;
		List<AchievementId> ids = GameParams.Instance().m_achievementParams.GetIds(type);
		foreach (AchievementId item in ids)
		{
			if (!m_unlocked[item] && GameParams.Instance().m_achievementParams.IsAchievementUnlocked(item, progress))
			{
				m_unlocked[item] = true;
				// A claimed id still gets its unlocked flag set, so that the unlocked and claimed
				// counts agree. It raises no notification and no analytics event.
				if (!m_claimed[item])
				{
					hasNewUnlock = true;
					if (log)
					{
						Dictionary<string, string> paramsDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
						paramsDictionary.Add("achievement_id", item.ToString());
						paramsDictionary.Add("achievement_progress", progress.ToString());
						AnalyticsTracker.Instance().LogEvent("achievement_unlock", paramsDictionary);
					}
				}
			}
		}
		if (hasNewUnlock && m_pendingNotifications.Count < MAX_NOTIFICATIONS_QUEUED)
		{
			m_pendingNotifications.Add(type);
		}
	}

	/// <summary>
	/// Reverses unlocks that current progress no longer supports, sparing claimed ids. If anything
	/// is revoked, the type leaves the queue even when other ids of that type are still unlocked
	/// and unclaimed.
	/// </summary>
	private void VerifyCurrentUnlocks(AchievementType type)
	{
		int progress = GetProgress(type);
		List<AchievementId> ids = GameParams.Instance().m_achievementParams.GetIds(type);
		bool anyRevoked = false;
		foreach (AchievementId item in ids)
		{
			if (m_unlocked[item] && !m_claimed[item] && !GameParams.Instance().m_achievementParams.IsAchievementUnlocked(item, progress))
			{
				m_unlocked[item] = false;
				anyRevoked = true;
			}
		}
		if (anyRevoked)
		{
			m_pendingNotifications.Remove(type);
		}
	}

	public bool HasPendingNotifications()
	{
		return m_pendingNotifications.Count > 0;
	}

	/// <summary>
	/// Returns the oldest queued type and removes it. On an empty queue the List indexer throws, so
	/// callers check HasPendingNotifications first.
	/// </summary>
	public AchievementType GetNotification()
	{
		AchievementType result = m_pendingNotifications[0];
		m_pendingNotifications.RemoveAt(0);
		return result;
	}

	/// <summary>
	/// Counts unlocked ids among those configured for the type. The indexer throws if an id was
	/// never loaded into the dictionary.
	/// </summary>
	public int GetUnlockedLevels(AchievementType type)
	{
		int unlockedCount = 0;
		List<AchievementId> ids = GameParams.Instance().m_achievementParams.GetIds(type);
		foreach (AchievementId item in ids)
		{
			if (m_unlocked[item])
			{
				unlockedCount++;
			}
		}
		return unlockedCount;
	}

	public int GetClaimedLevels(AchievementType type)
	{
		int claimedCount = 0;
		List<AchievementId> ids = GameParams.Instance().m_achievementParams.GetIds(type);
		foreach (AchievementId item in ids)
		{
			if (m_claimed[item])
			{
				claimedCount++;
			}
		}
		return claimedCount;
	}

	public bool IsClaimed(AchievementId id)
	{
		return m_claimed[id];
	}

	/// <summary>
	/// Scans every enum id. It returns true at the first one that is unlocked but not yet claimed.
	/// </summary>
	public bool HasUnclaimedAchievements()
	{
		foreach (AchievementId item in Enum.GetValues(typeof(AchievementId)))
		{
			if (m_unlocked[item] && !m_claimed[item])
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Passes the raw progress through AchievementParams.GetDisplayedValue before it is shown to
	/// the player.
	/// </summary>
	public int GetDisplayedProgress(AchievementType type)
	{
		return AchievementParams.GetDisplayedValue(type, GetProgress(type));
	}

	/// <summary>
	/// Progress is either a counter held here or a live value read from player inventories and base
	/// data. Until the tutorial finishes every type reports 0, though the counters keep
	/// accumulating in the meantime.
	/// </summary>
	public int GetProgress(AchievementType type)
	{
		if (!TutorialController.Instance().IsFinished())
		{
			return 0;
		}
		switch (type)
		{
		case AchievementType.increaseUnitLimitToX:
			return PlayerData.GetBuildingInventory().GetMaxTankUnitSpace();
		case AchievementType.buildXConsumables:
			return m_consumablesBuilt;
		case AchievementType.buildXRoadblocks:
			return PlayerData.GetBuildingInventory().m_roadblocks.Count;
		case AchievementType.buildEachTurret:
		{
			// Each of the three tower kinds adds at most 1, giving a result from 0 to 3. For
			// example, 2 anti-tank, 0 anti-scout and 1 anti-artillery towers give 1 + 0 + 1 = 2.
			int turretKinds = Mathf.Min(PlayerData.GetBuildingInventory().m_antiTankTowers.Count, 1) + Mathf.Min(PlayerData.GetBuildingInventory().m_antiScoutTowers.Count, 1);
			return turretKinds + Mathf.Min(PlayerData.GetBuildingInventory().m_antiArtilleryTowers.Count, 1);
		}
		case AchievementType.haveXPowerupsActive:
			return PlayerData.GetPowerupData().GetActivePowerups().Count;
		case AchievementType.upgradeBaseToLevelX:
			return PlayerData.GetBaseData().GetBaseLevel();
		case AchievementType.completeXUnitUpgrades:
		{
			int totalLevels = 0;
			// Sums the level of every tank definition, so each upgrade of any unit type adds one.
			foreach (TankDefinition definition in PlayerData.GetTankInventory().m_definitions)
			{
				totalLevels += definition.m_level;
			}
			return totalLevels;
		}
		case AchievementType.buyABuilderTank:
			// The first builder does not count. For example, 1 owned gives 0 after clamping, while
			// 2 or more give 1.
			return (int)Mathf.Clamp01(PlayerData.GetBaseData().GetBuildersOwned() - 1);
		case AchievementType.farmXOil:
			return m_totalOilFarmed;
		case AchievementType.farmXMetal:
			return m_totalMetalFarmed;
		case AchievementType.buildXUnits:
			return m_totalUnitsBuilt;
		case AchievementType.destroyXBases:
			return m_basesDestroyed;
		case AchievementType.destroyXBuildings:
			return m_battleStats.m_buildingsDestroyed;
		case AchievementType.destroyXUnits:
			return m_battleStats.m_unitsDestroyed;
		case AchievementType.win3StarsXTimes:
			return m_threeStarsWon;
		case AchievementType.defendXTimes:
			return PlayerData.GetBattleData().GetNumSuccessfulDefends();
		case AchievementType.lootXOil:
			return m_battleStats.m_totalOilLooted;
		case AchievementType.lootXMetal:
			return m_battleStats.m_totalMetalLooted;
		case AchievementType.retaliateAgainstXUniqueRivals:
			return m_rivalsRetaliatedAgainst;
		case AchievementType.defeatXLeaderboardPlayers:
			return m_leaderboardPlayersDefeated;
		case AchievementType.useXAirstrikes:
			return m_battleStats.m_airstrikesUsed;
		case AchievementType.destroyXArtilleryWithScouts:
			return m_battleStats.m_artilleryKilledByScouts;
		case AchievementType.destroyXDefencesWithArtillery:
			return m_battleStats.m_defencesKilledByArtillery;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Only buildings whose definition is a MineDefinition count as consumables. A null id skips
	/// that count but still rechecks all four building-related types.
	/// </summary>
	public void BuildingFinished(string buildingDefId)
	{
		if (buildingDefId != null)
		{
			if (BuildingStore.Instance().FindBuilding(buildingDefId) is MineDefinition)
			{
				m_consumablesBuilt++;
			}
		}
		CheckForNewUnlock(AchievementType.increaseUnitLimitToX);
		CheckForNewUnlock(AchievementType.buildXConsumables);
		CheckForNewUnlock(AchievementType.buildXRoadblocks);
		CheckForNewUnlock(AchievementType.buildEachTurret);
	}

	public void BuildingUpgradeFinished()
	{
		CheckForNewUnlock(AchievementType.increaseUnitLimitToX);
	}

	public void PowerupBought()
	{
		CheckForNewUnlock(AchievementType.haveXPowerupsActive);
	}

	public void BaseUpgradeFinished()
	{
		CheckForNewUnlock(AchievementType.upgradeBaseToLevelX);
	}

	public void UnitUpgradeComplete()
	{
		CheckForNewUnlock(AchievementType.completeXUnitUpgrades);
	}

	public void BuilderTankBought()
	{
		CheckForNewUnlock(AchievementType.buyABuilderTank);
	}

	/// <summary>
	/// Only oil and metal are tracked. Any other resource type changes nothing and triggers no
	/// check.
	/// </summary>
	public void ResourcesFarmed(eResourceType resource, int count)
	{
		switch (resource)
		{
		case eResourceType.OIL:
			m_totalOilFarmed += count;
			CheckForNewUnlock(AchievementType.farmXOil);
			break;
		case eResourceType.METAL:
			m_totalMetalFarmed += count;
			CheckForNewUnlock(AchievementType.farmXMetal);
			break;
		}
	}

	public void UnitsBuilt(int count)
	{
		m_totalUnitsBuilt += count;
		CheckForNewUnlock(AchievementType.buildXUnits);
	}

	/// <summary>
	/// Only defender-side objects count, and units and buildings go to separate totals. Kill-method
	/// counters need a non-null attacker: artillery destroying a turret, defence or blockade
	/// counts, as does a scout destroying an object with artillery armour.
	/// </summary>
	public void ObjectDestroyedInBattle(TeamObject destroyed, TeamObject attacker)
	{
		if (!PreventBattleAchievements() && !destroyed.m_isAttacker)
		{
			BattleTarget.Type type = destroyed.GetComponent<BattleTarget>().m_type;
			BattleTarget.eArmorType armourType = destroyed.GetComponent<BattleTarget>().m_armourType;
			if (BattleTarget.IsUnitType(type))
			{
				m_battleStats.m_unitsDestroyed++;
				CheckForNewUnlock(AchievementType.destroyXUnits);
			}
			else
			{
				m_battleStats.m_buildingsDestroyed++;
				CheckForNewUnlock(AchievementType.destroyXBuildings);
			}
			if (!(attacker == null))
			{
				BattleTarget.Type attackerType = attacker.GetComponent<BattleTarget>().m_type;
				if (attackerType == BattleTarget.Type.Artillery && (type == BattleTarget.Type.Turret || type == BattleTarget.Type.Defence || type == BattleTarget.Type.Blockade))
				{
					m_battleStats.m_defencesKilledByArtillery++;
					CheckForNewUnlock(AchievementType.destroyXDefencesWithArtillery);
				}
				if (attackerType == BattleTarget.Type.Scout && armourType == BattleTarget.eArmorType.Artillery)
				{
					m_battleStats.m_artilleryKilledByScouts++;
					CheckForNewUnlock(AchievementType.destroyXArtilleryWithScouts);
				}
			}
		}
	}

	/// <summary>
	/// Counts only while PreventBattleAchievements allows it.
	/// </summary>
	public void AirstikeUsed()
	{
		if (!PreventBattleAchievements())
		{
			m_battleStats.m_airstrikesUsed++;
			CheckForNewUnlock(AchievementType.useXAirstrikes);
		}
	}

	/// <summary>
	/// Passes false so loot still counts after the battle has finished, as long as the game is
	/// headed to the enemy base. Zero or negative amounts are ignored.
	/// </summary>
	public void ResourcesLooted(int oil, int metal)
	{
		if (!PreventBattleAchievements(false))
		{
			if (oil > 0)
			{
				m_battleStats.m_totalOilLooted += oil;
				CheckForNewUnlock(AchievementType.lootXOil);
			}
			if (metal > 0)
			{
				m_battleStats.m_totalMetalLooted += metal;
				CheckForNewUnlock(AchievementType.lootXMetal);
			}
		}
	}

	public void BaseDestroyed()
	{
		if (!PreventBattleAchievements())
		{
			m_basesDestroyed++;
			CheckForNewUnlock(AchievementType.destroyXBases);
		}
	}

	public void ThreeStarsWon()
	{
		if (!PreventBattleAchievements())
		{
			m_threeStarsWon++;
			CheckForNewUnlock(AchievementType.win3StarsXTimes);
		}
	}

	/// <summary>
	/// Decides which counter to raise from the source recorded on the target-base overview screen.
	/// A rival win counts only while that rival record's m_battlesWon is 0.
	/// </summary>
	public void BattleWon()
	{
		if (PreventBattleAchievements(false))
		{
			return;
		}
		TargetBaseOverviewScreen targetBaseOverviewScreen = FEScreenManager.Instance().FindScreenComponent<TargetBaseOverviewScreen>("TargetBaseOverview");
		if (targetBaseOverviewScreen.GetSource() == "leaderboard" || targetBaseOverviewScreen.GetSource() == "war_leaderboard")
		{
			m_leaderboardPlayersDefeated++;
			CheckForNewUnlock(AchievementType.defeatXLeaderboardPlayers);
		}
		else if (targetBaseOverviewScreen.GetSource() == "retaliate_button" || targetBaseOverviewScreen.GetSource() == "rivals_list")
		{
			BattleData.Rival rival = PlayerData.GetBattleData().FindRivalData(BattleController.Instance().m_defenderName);
			if (rival.m_battlesWon == 0)
			{
				m_rivalsRetaliatedAgainst++;
				CheckForNewUnlock(AchievementType.retaliateAgainstXUniqueRivals);
			}
		}
	}

	/// <summary>
	/// Blocks stat changes during a state switch, or when the target state is anything other than
	/// EnemyBase. With mustBeDuringBattle set, a finished battle also blocks them and fires an
	/// assertion.
	/// </summary>
	private bool PreventBattleAchievements(bool mustBeDuringBattle = true)
	{
		if (GameStateController.Instance().IsStateSwitchInProgress() || GameStateController.Instance().GetTargetState() != GameStateController.eState.EnemyBase)
		{
			return true;
		}
		if (mustBeDuringBattle && BattleController.Instance().IsBattleFinished())
		{
			Assert.Test(false, "Battle finished but trying to affect achievement stats");
			return true;
		}
		return false;
	}

	/// <summary>
	/// Successful defends come from the battle data, so this type is rechecked once that data has
	/// loaded.
	/// </summary>
	public void LoadedBattleData()
	{
		CheckForNewUnlock(AchievementType.defendXTimes);
	}

	/// <summary>
	/// Snapshots only the three-star count, the bases-destroyed count and the battle stats. The
	/// rival and leaderboard counters are not included.
	/// </summary>
	public void StorePreBattleStats()
	{
		m_threeStarsWon_preBattle = m_threeStarsWon;
		m_basesDestroyed_preBattle = m_basesDestroyed;
		m_battleStats_preBattle = new BattleStats(m_battleStats);
	}

	/// <summary>
	/// Copies the snapshot rather than aliasing it, so the snapshot survives for a later restore.
	/// It then rechecks each battle-driven type whose counter may have dropped.
	/// </summary>
	public void RestorePreBattleStats()
	{
		m_threeStarsWon = m_threeStarsWon_preBattle;
		m_basesDestroyed = m_basesDestroyed_preBattle;
		m_battleStats = new BattleStats(m_battleStats_preBattle);
		VerifyCurrentUnlocks(AchievementType.destroyXBases);
		VerifyCurrentUnlocks(AchievementType.destroyXBuildings);
		VerifyCurrentUnlocks(AchievementType.destroyXUnits);
		VerifyCurrentUnlocks(AchievementType.win3StarsXTimes);
		VerifyCurrentUnlocks(AchievementType.lootXOil);
		VerifyCurrentUnlocks(AchievementType.lootXMetal);
		VerifyCurrentUnlocks(AchievementType.useXAirstrikes);
		VerifyCurrentUnlocks(AchievementType.destroyXArtilleryWithScouts);
		VerifyCurrentUnlocks(AchievementType.destroyXDefencesWithArtillery);
	}
}
