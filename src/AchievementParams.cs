/*
 * Holds the reward and target data for every achievement, grouped by type into up to three levels
 * each. Init builds three lookups: id to type, type to its ordered ids, and id to level params.
 * The level-params lookup points at the same objects stored in each type's Achievement.levels
 * array, so the id-based and the type-plus-level accessors read the same data. Serialise calls
 * Init first and then reads or writes each id's level params under the enum name. The other
 * lookups depend on Init having run, because the dictionaries start empty.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Defines an achievement, its levels and the triggers to measure reward
/// </summary>
[Serializable]
public class AchievementParams
{
	/// <summary>
	/// Fixed size of each Achievement.levels array. A type linked to more than three ids in Init
	/// would index past the array in LinkTypeAndAchievement and throw IndexOutOfRangeException.
	/// </summary>
	public const int ACHIEVEMENT_LEVELS = 3;
	
	/// <summary>
	/// Target and reward for one level of one achievement type. The same instance is reached both
	/// through Achievement.levels and through m_paramsForAchievement.
	/// </summary>
	[Serializable]
	public class AchievementLevelParams
	{
		/// <summary>
		/// Not among the serialised keys below, so serialisation never changes it. GetDisplayOrder
		/// returns whatever value it holds.
		/// </summary>
		public int displayOrder = 0;
		/// <summary>
		/// Progress threshold compared with &gt;= in IsAchievementUnlocked. At the default of 0,
		/// any non-negative progress already counts as unlocked.
		/// </summary>
		public int target = 0;
		
		public int rewardMedals = 0;
		public int rewardGems = 0;

		public AchievementLevelParams()
		{
		}

		/// <summary>
		/// Passes each field by ref under short keys ("medals" for rewardMedals, "gems" for
		/// rewardGems), so one routine both reads and writes depending on the serialiser.
		/// </summary>
		public void Serialise(HashTableSerialiser serialiser)
		{
			serialiser.Serialise("target", ref target);
			serialiser.Serialise("medals", ref rewardMedals);
			serialiser.Serialise("gems", ref rewardGems);
		}
	}
	
	[Serializable]
	public class Achievement
	{
		/// <summary>
		/// The array is allocated with three null slots. LinkTypeAndAchievement creates the element
		/// objects as ids are linked, so unlinked slots stay null.
		/// </summary>
		public AchievementLevelParams[] levels = new AchievementLevelParams[ACHIEVEMENT_LEVELS];
	}
	
	public AchievementParams()
	{
	}

	/// <summary>
	/// The three maps are filled only by Init and are empty before it runs. Any lookup through
	/// GetType, GetIds, GetId or GetAchievementLevelParams before Init throws KeyNotFoundException.
	/// </summary>
	Dictionary<AchievementId, AchievementType> m_typeForAchievement = new Dictionary<AchievementId, AchievementType>();
	/// <summary>
	/// List order is level order: the position an id gets here is the index of its slot in
	/// Achievement.levels.
	/// </summary>
	Dictionary<AchievementType, List<AchievementId>> m_achievementsForType = new Dictionary<AchievementType, List<AchievementId>>();
	/// <summary>
	/// Values are references to the level objects inside the Achievement fields, not copies.
	/// Writing through one path is visible through the other.
	/// </summary>
	Dictionary<AchievementId, AchievementLevelParams> m_paramsForAchievement = new Dictionary<AchievementId, AchievementLevelParams>();

	/// <summary>
	/// The level index is the number of ids already linked to the type. For example, the third call
	/// for farmXOil sees Count == 2 and binds farmXOil_2 to m_farmXOil.levels[2].
	/// </summary>
	void LinkTypeAndAchievement(AchievementId achievement, AchievementType type)
	{
		m_typeForAchievement[achievement] = type;
		if(!m_achievementsForType.ContainsKey(type))
		{
			m_achievementsForType[type] = new List<AchievementId>();
		}
		
		int typeIndex = m_achievementsForType[type].Count;
		m_achievementsForType[type].Add(achievement);
		
		// An existing level object is kept rather than replaced, so data already in the
		// Achievement fields survives a repeated Init.
		if(GetAchievement(type).levels[typeIndex] == null)
		{
			GetAchievement(type).levels[typeIndex] = new AchievementLevelParams();
		}
		m_paramsForAchievement[achievement] = GetAchievement(type).levels[typeIndex];
	}
	
	/// <summary>
	/// Clearing first makes Init repeatable: lists restart at index 0 and rebind to the same level
	/// objects. The call order below fixes which id becomes which level.
	/// </summary>
	public void Init()
	{
		m_typeForAchievement.Clear();
		m_achievementsForType.Clear();
		m_paramsForAchievement.Clear();
		
		LinkTypeAndAchievement(AchievementId.upgradeBaseToLevelX_0, AchievementType.upgradeBaseToLevelX);
		LinkTypeAndAchievement(AchievementId.upgradeBaseToLevelX_1, AchievementType.upgradeBaseToLevelX);
		LinkTypeAndAchievement(AchievementId.upgradeBaseToLevelX_2, AchievementType.upgradeBaseToLevelX);
		
		LinkTypeAndAchievement(AchievementId.increaseUnitLimitToX_0, AchievementType.increaseUnitLimitToX);
		LinkTypeAndAchievement(AchievementId.increaseUnitLimitToX_1, AchievementType.increaseUnitLimitToX);
		LinkTypeAndAchievement(AchievementId.increaseUnitLimitToX_2, AchievementType.increaseUnitLimitToX);

		// Only one id is linked for this type, so its level count is 1 and IsMultiLevelAchievement
		// returns false. Slots 1 and 2 stay null.
		LinkTypeAndAchievement(AchievementId.buildEachTurret_0, AchievementType.buildEachTurret);

		LinkTypeAndAchievement(AchievementId.buildXRoadblocks_0, AchievementType.buildXRoadblocks);
		LinkTypeAndAchievement(AchievementId.buildXRoadblocks_1, AchievementType.buildXRoadblocks);
		LinkTypeAndAchievement(AchievementId.buildXRoadblocks_2, AchievementType.buildXRoadblocks);

		LinkTypeAndAchievement(AchievementId.buildXConsumables_0, AchievementType.buildXConsumables);
		LinkTypeAndAchievement(AchievementId.buildXConsumables_1, AchievementType.buildXConsumables);
		LinkTypeAndAchievement(AchievementId.buildXConsumables_2, AchievementType.buildXConsumables);

		LinkTypeAndAchievement(AchievementId.farmXOil_0, AchievementType.farmXOil);
		LinkTypeAndAchievement(AchievementId.farmXOil_1, AchievementType.farmXOil);
		LinkTypeAndAchievement(AchievementId.farmXOil_2, AchievementType.farmXOil);
	
		LinkTypeAndAchievement(AchievementId.farmXMetal_0, AchievementType.farmXMetal);
		LinkTypeAndAchievement(AchievementId.farmXMetal_1, AchievementType.farmXMetal);
		LinkTypeAndAchievement(AchievementId.farmXMetal_2, AchievementType.farmXMetal);
		
		LinkTypeAndAchievement(AchievementId.buildXUnits_0, AchievementType.buildXUnits);
		LinkTypeAndAchievement(AchievementId.buildXUnits_1, AchievementType.buildXUnits);
		LinkTypeAndAchievement(AchievementId.buildXUnits_2, AchievementType.buildXUnits);
	
		// Single-level type, like buildEachTurret.
		LinkTypeAndAchievement(AchievementId.buyABuilderTank_0, AchievementType.buyABuilderTank);

		LinkTypeAndAchievement(AchievementId.haveXPowerupsActive_0, AchievementType.haveXPowerupsActive);
		LinkTypeAndAchievement(AchievementId.haveXPowerupsActive_1, AchievementType.haveXPowerupsActive);
		LinkTypeAndAchievement(AchievementId.haveXPowerupsActive_2, AchievementType.haveXPowerupsActive);
	
		LinkTypeAndAchievement(AchievementId.completeXUnitUpgrades_0, AchievementType.completeXUnitUpgrades);
		LinkTypeAndAchievement(AchievementId.completeXUnitUpgrades_1, AchievementType.completeXUnitUpgrades);
		LinkTypeAndAchievement(AchievementId.completeXUnitUpgrades_2, AchievementType.completeXUnitUpgrades);

		LinkTypeAndAchievement(AchievementId.destroyXBases_0, AchievementType.destroyXBases);
		LinkTypeAndAchievement(AchievementId.destroyXBases_1, AchievementType.destroyXBases);
		LinkTypeAndAchievement(AchievementId.destroyXBases_2, AchievementType.destroyXBases);
		
		LinkTypeAndAchievement(AchievementId.destroyXBuildings_0, AchievementType.destroyXBuildings);
		LinkTypeAndAchievement(AchievementId.destroyXBuildings_1, AchievementType.destroyXBuildings);
		LinkTypeAndAchievement(AchievementId.destroyXBuildings_2, AchievementType.destroyXBuildings);

		LinkTypeAndAchievement(AchievementId.destroyXUnits_0, AchievementType.destroyXUnits);
		LinkTypeAndAchievement(AchievementId.destroyXUnits_1, AchievementType.destroyXUnits);
		LinkTypeAndAchievement(AchievementId.destroyXUnits_2, AchievementType.destroyXUnits);
		
		LinkTypeAndAchievement(AchievementId.win3StarsXTimes_0, AchievementType.win3StarsXTimes);
		LinkTypeAndAchievement(AchievementId.win3StarsXTimes_1, AchievementType.win3StarsXTimes);
		LinkTypeAndAchievement(AchievementId.win3StarsXTimes_2, AchievementType.win3StarsXTimes);

		LinkTypeAndAchievement(AchievementId.defendXTimes_0, AchievementType.defendXTimes);
		LinkTypeAndAchievement(AchievementId.defendXTimes_1, AchievementType.defendXTimes);
		LinkTypeAndAchievement(AchievementId.defendXTimes_2, AchievementType.defendXTimes);
		
		LinkTypeAndAchievement(AchievementId.lootXOil_0, AchievementType.lootXOil);
		LinkTypeAndAchievement(AchievementId.lootXOil_1, AchievementType.lootXOil);
		LinkTypeAndAchievement(AchievementId.lootXOil_2, AchievementType.lootXOil);

		LinkTypeAndAchievement(AchievementId.lootXMetal_0, AchievementType.lootXMetal);
		LinkTypeAndAchievement(AchievementId.lootXMetal_1, AchievementType.lootXMetal);
		LinkTypeAndAchievement(AchievementId.lootXMetal_2, AchievementType.lootXMetal);

		LinkTypeAndAchievement(AchievementId.retaliateAgainstXUniqueRivals_0, AchievementType.retaliateAgainstXUniqueRivals);
		LinkTypeAndAchievement(AchievementId.retaliateAgainstXUniqueRivals_1, AchievementType.retaliateAgainstXUniqueRivals);
		LinkTypeAndAchievement(AchievementId.retaliateAgainstXUniqueRivals_2, AchievementType.retaliateAgainstXUniqueRivals);

		LinkTypeAndAchievement(AchievementId.defeatXLeaderboardPlayers_0, AchievementType.defeatXLeaderboardPlayers);
		LinkTypeAndAchievement(AchievementId.defeatXLeaderboardPlayers_1, AchievementType.defeatXLeaderboardPlayers);
		LinkTypeAndAchievement(AchievementId.defeatXLeaderboardPlayers_2, AchievementType.defeatXLeaderboardPlayers);

		LinkTypeAndAchievement(AchievementId.useXAirstrikes_0, AchievementType.useXAirstrikes);
		LinkTypeAndAchievement(AchievementId.useXAirstrikes_1, AchievementType.useXAirstrikes);
		LinkTypeAndAchievement(AchievementId.useXAirstrikes_2, AchievementType.useXAirstrikes);

		LinkTypeAndAchievement(AchievementId.destroyXArtilleryWithScouts_0, AchievementType.destroyXArtilleryWithScouts);
		LinkTypeAndAchievement(AchievementId.destroyXArtilleryWithScouts_1, AchievementType.destroyXArtilleryWithScouts);
		LinkTypeAndAchievement(AchievementId.destroyXArtilleryWithScouts_2, AchievementType.destroyXArtilleryWithScouts);

		LinkTypeAndAchievement(AchievementId.destroyXDefencesWithArtillery_0, AchievementType.destroyXDefencesWithArtillery);
		LinkTypeAndAchievement(AchievementId.destroyXDefencesWithArtillery_1, AchievementType.destroyXDefencesWithArtillery);
		LinkTypeAndAchievement(AchievementId.destroyXDefencesWithArtillery_2, AchievementType.destroyXDefencesWithArtillery);
	}

	/// <summary>
	/// One Achievement per AchievementType. GetAchievement's switch is the only mapping from type
	/// to field, so a new type needs a field, a case there and links in Init.
	/// </summary>
	public Achievement m_upgradeBaseToLevelX = new Achievement();
	public Achievement m_increaseUnitLimitToX = new Achievement();

	public Achievement m_buildEachTurret = new Achievement();
	public Achievement m_buildXRoadblocks = new Achievement();
	public Achievement m_buildXConsumables = new Achievement();

	public Achievement m_farmXOil = new Achievement();
	public Achievement m_farmXMetal = new Achievement();

	public Achievement m_buildXUnits = new Achievement();
	public Achievement m_buyABuilderTank = new Achievement();

	public Achievement m_haveXPowerupsActive = new Achievement();
	public Achievement m_completeXUnitUpgrades = new Achievement();
	
	public Achievement m_destroyXBases = new Achievement();
	public Achievement m_destroyXBuildings = new Achievement();
	public Achievement m_destroyXUnits = new Achievement();
	public Achievement m_win3StarsXTimes = new Achievement();

	public Achievement m_defendXTimes = new Achievement();
	public Achievement m_lootXOil = new Achievement();
	public Achievement m_lootXMetal = new Achievement();
	
	public Achievement m_retaliateAgainstXUniqueRivals = new Achievement();
	public Achievement m_defeatXLeaderboardPlayers = new Achievement();
	
	public Achievement m_useXAirstrikes = new Achievement();
	public Achievement m_destroyXArtilleryWithScouts = new Achievement();
	public Achievement m_destroyXDefencesWithArtillery = new Achievement();

	public void Serialise(HashTableSerialiser serialiser)
	{
		// Rebuilds the lookups so every linked id has a level object before it is serialised.
		Init();
		
		// Walks every value of the enum. An id with no link in Init has no dictionary entry, and
		// GetAchievementLevelParams would throw KeyNotFoundException.
		foreach(AchievementId achievementId in Enum.GetValues(typeof(AchievementId)))
		{
			// The key is the enum member's name, such as "farmXOil_1". The level's own Serialise
			// method group is handed to the serialiser as a delegate.
			serialiser.Serialise(achievementId.ToString(), GetAchievementLevelParams(achievementId).Serialise);
		}
	}

	public AchievementType GetType(AchievementId id)
	{
		return m_typeForAchievement[id];
	}

	public List<AchievementId> GetIds(AchievementType type)
	{
		return m_achievementsForType[type];
	}
	
	public AchievementId GetId(AchievementType type, int level)
	{
		// level indexes the ordered id list, so valid values run from 0 to GetLevelCount(type) -
		// 1. Anything else throws ArgumentOutOfRangeException.
		return m_achievementsForType[type][level];
	}
	
	public AchievementLevelParams GetAchievementLevelParams(AchievementId achievement)
	{
		return m_paramsForAchievement[achievement];
	}
	
	/// <summary>
	/// Returns the instance held in the field, so callers can change its levels in place.
	/// </summary>
	public Achievement GetAchievement(AchievementType type)
	{
		switch(type)
		{
			case AchievementType.upgradeBaseToLevelX: return m_upgradeBaseToLevelX;
			case AchievementType.increaseUnitLimitToX: return m_increaseUnitLimitToX;
				
			case AchievementType.buildEachTurret: return m_buildEachTurret; 
			case AchievementType.buildXRoadblocks: return m_buildXRoadblocks;
			case AchievementType.buildXConsumables: return m_buildXConsumables;
				
			case AchievementType.farmXOil: return m_farmXOil;
			case AchievementType.farmXMetal: return m_farmXMetal;
				
			case AchievementType.buildXUnits: return m_buildXUnits;
			case AchievementType.buyABuilderTank: return m_buyABuilderTank;
				
			case AchievementType.haveXPowerupsActive: return m_haveXPowerupsActive;
			case AchievementType.completeXUnitUpgrades: return m_completeXUnitUpgrades;
				
			case AchievementType.destroyXBases: return m_destroyXBases;
			case AchievementType.destroyXBuildings: return m_destroyXBuildings;
			case AchievementType.destroyXUnits: return m_destroyXUnits;
			case AchievementType.win3StarsXTimes: return m_win3StarsXTimes;
			
			case AchievementType.defendXTimes: return m_defendXTimes;
			case AchievementType.lootXOil: return m_lootXOil;
			case AchievementType.lootXMetal: return m_lootXMetal;
			
			case AchievementType.retaliateAgainstXUniqueRivals: return m_retaliateAgainstXUniqueRivals;
			case AchievementType.defeatXLeaderboardPlayers: return m_defeatXLeaderboardPlayers;

			case AchievementType.useXAirstrikes: return m_useXAirstrikes;
			case AchievementType.destroyXArtilleryWithScouts: return m_destroyXArtilleryWithScouts;
			case AchievementType.destroyXDefencesWithArtillery: return m_destroyXDefencesWithArtillery;
		}
		
		// After the log, null is returned, and callers below that read .levels then throw
		// NullReferenceException.
		UnityEngine.Debug.LogError("Unknown achievement type " + type);
		return null;
	}
	
	public bool IsAchievementUnlocked(AchievementType type, int level, int progress)
	{
		// Uses the levels array directly, so it works without Init, but a level slot that was
		// never linked is null. Example: target 10 with progress 10 gives true, and progress 9
		// gives false.
		return progress >= GetAchievement(type).levels[level].target;
	}

	public bool IsAchievementUnlocked(AchievementId id, int progress)
	{
		// Resolves through the id map, so Init must have run.
		return progress >= GetAchievementLevelParams(id).target;
	}

	public void GetAchievementReward(AchievementType type, int level, out int gems, out int medals)
	{
		Achievement achievement = GetAchievement(type);
		// Gems and medals come from the same level object, returned as out parameters.
		gems = achievement.levels[level].rewardGems;
		medals = achievement.levels[level].rewardMedals;
	}
	
	public void GetAchievementReward(AchievementId id, out int gems, out int medals)
	{
		AchievementLevelParams achievementParams = GetAchievementLevelParams(id);
		gems = achievementParams.rewardGems;
		medals = achievementParams.rewardMedals;
	}
	
	public bool IsMultiLevelAchievement(AchievementType type)
	{
		// True only for types linked to more than one id in Init, which rules out buildEachTurret
		// and buyABuilderTank.
		return GetLevelCount(type) > 1;
	}
	
	public int GetLevelCount(AchievementType type)
	{
		// Counts linked ids rather than non-null slots in the levels array. It needs Init, because
		// GetIds indexes the dictionary directly.
		return GetIds(type).Count;
	}
	
	public int GetDisplayOrder(AchievementType type, int level)
	{
		Achievement achievement = GetAchievement(type);
		return achievement.levels[level].displayOrder;
	}
	
	public int GetTarget(AchievementType type, int level)
	{
		Achievement achievement = GetAchievement(type);
		return achievement.levels[level].target;
	}
	
	public int GetDisplayedTarget(AchievementType type, int level)
	{
		// The stored target is converted for display, while unlock checks keep using the raw
		// target.
		return GetDisplayedValue(type, GetTarget(type, level));
	}

	/// <summary>
	/// Only upgradeBaseToLevelX is shifted: a stored target of 4 is shown as 5. Every other type
	/// returns the value unchanged.
	/// </summary>
	public static int GetDisplayedValue(AchievementType type, int value)
	{
		switch(type)
		{
		case AchievementType.upgradeBaseToLevelX:
			return value + 1;
		}
		
		return value;
	}

	public int GetTarget(AchievementId id)
	{
		AchievementLevelParams achievementParams = GetAchievementLevelParams(id);
		return achievementParams.target;
	}

	public static string GetAchievementName(AchievementType type)
	{
		// The localization key is built from the enum name, for example
		// "TEXT_Achievement_farmXOil_Title".
		return Localization.Get("TEXT_Achievement_" + type + "_Title");
	}
	
	public static string GetAchievementDescription(AchievementType type, int displayedTarget)
	{
		switch(type)
		{
			case AchievementType.haveXPowerupsActive:
			{
				// A displayed target of exactly 1 for haveXPowerupsActive picks the separate
				// "_nonplural_Label" key and passes the raw number. Every other case falls through
				// to the general label.
				if(displayedTarget == 1)
				{
					return Localization.Get("TEXT_Achievement_" + type + "_nonplural_Label", displayedTarget);
				}
				break;
			}
		}
		
		// The general label receives the target formatted by NGUIUtils.GetNiceNumber rather than
		// the raw integer.
		return Localization.Get("TEXT_Achievement_" + type + "_Label", NGUIUtils.GetNiceNumber(displayedTarget));
	}
}
