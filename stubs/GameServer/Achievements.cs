// Stand-in for the game server's achievement handler: a claimed level is checked against the player's progress and its reward paid once.
using System;
using System.Collections;

internal class Achievements
{
	private ParamDefs m_defs;

	public Achievements(ParamDefs defs)
	{
		m_defs = defs;
	}

	// claimAchievement {aType, level}: the level's medals and gems (gameparams achievements), once the progress reaches its
	// target. The claimed flags are the bit set AchievementData reads, 32 ids (AchievementId values) a word.
	public Hashtable ClaimAchievement(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = new BaseRecord(player, m_defs);
		AchievementType type = 0;
		AchievementId id = 0;
		string name = GameServer.Str(data, "aType") + "_" + GameServer.Int(data, "level", -1);
		Hashtable level = m_defs.Section("gameparams.json", "achievements")[name] as Hashtable;
		if (!Enum.TryParse(GameServer.Str(data, "aType"), out type) || !Enum.TryParse(name, out id) || level == null)
		{
			BaseRecord.Refuse("UNKNOWN_ACHIEVEMENT");
		}
		Hashtable achievements = BaseRecord.Table(player.m_data, "achievements");
		ArrayList claimed = BaseRecord.List(achievements, "claimed");
		int word = (int)id / 32;
		int bit = 1 << ((int)id % 32);
		while (claimed.Count <= word)
		{
			claimed.Add(0);
		}
		int flags = Convert.ToInt32(claimed[word]);
		if ((flags & bit) != 0)
		{
			BaseRecord.Refuse("ALREADY_CLAIMED");
		}
		int progress = Progress(record, type, BaseRecord.Table(achievements, "stats"));
		if (progress >= 0 && progress < GameServer.Int(level, "target", 0))
		{
			BaseRecord.Refuse("NOT_UNLOCKED");
		}
		claimed[word] = flags | bit;
		int medals = GameServer.Int(level, "medals", 0);
		int gems = GameServer.Int(level, "gems", 0);
		player.m_medals += medals;
		record.Add("gems", gems);
		Hashtable reply = BaseRecord.Status();
		reply["medals"] = medals;
		reply["gems"] = gems;
		return reply;
	}

	// As AchievementData.GetProgress, from the record and the stats the transactions added up; -1 for the counts of
	// battle events no transaction reports (kills by kind, airstrikes, rivals, leaderboard wins): those rest on the
	// client's word.
	private static int Progress(BaseRecord record, AchievementType type, Hashtable stats)
	{
		Hashtable battle = BaseRecord.Table(record.m_data, "battle");
		switch (type)
		{
		case AchievementType.upgradeBaseToLevelX:
			return record.Level;
		case AchievementType.increaseUnitLimitToX:
			return record.UnitSpace();
		case AchievementType.buildXRoadblocks:
			return Count(record, "ROADBLOCK");
		case AchievementType.buildEachTurret:
			return Math.Min(Count(record, "ANTI_TANK_TOWER"), 1) + Math.Min(Count(record, "ANTI_SCOUT_TOWER"), 1) + Math.Min(Count(record, "ANTI_ARTILLERY_TOWER"), 1);
		case AchievementType.haveXPowerupsActive:
			int active = 0;
			foreach (Hashtable powerup in record.Powerups)
			{
				active += BaseRecord.Dbl(powerup, "expireTime", -1.0) > record.m_now - BaseRecord.SLACK ? 1 : 0;
			}
			return active;
		case AchievementType.completeXUnitUpgrades:
			int levels = 0;
			foreach (string tank in ParamDefs.TANK_TYPES)
			{
				levels += GameServer.Int(record.TankDef(tank), "level", 0);
			}
			return levels;
		case AchievementType.buyABuilderTank:
			return Math.Clamp(record.Builders - 1, 0, 1);
		case AchievementType.destroyXBases:
			return GameServer.Int(battle, "successfulAttacks", 0);
		case AchievementType.defendXTimes:
			return GameServer.Int(battle, "successfulDefends", 0);
		case AchievementType.farmXOil:
			return GameServer.Int(stats, "oilFarmed", 0);
		case AchievementType.farmXMetal:
			return GameServer.Int(stats, "metalFarmed", 0);
		case AchievementType.buildXUnits:
			return GameServer.Int(stats, "unitsBuilt", 0);
		case AchievementType.buildXConsumables:
			return GameServer.Int(stats, "consumablesBuilt", 0);
		case AchievementType.destroyXBuildings:
			return GameServer.Int(stats, "buildingsDestroyed", 0);
		case AchievementType.win3StarsXTimes:
			return GameServer.Int(stats, "numThreeStarWins", 0);
		case AchievementType.lootXOil:
			return GameServer.Int(stats, "oilLooted", 0);
		case AchievementType.lootXMetal:
			return GameServer.Int(stats, "metalLooted", 0);
		default:
			return -1;
		}
	}

	private static int Count(BaseRecord record, string buildingType)
	{
		int count = 0;
		foreach (Hashtable building in record.Instances)
		{
			count += GameServer.Str(record.Def(building), "type") == buildingType ? 1 : 0;
		}
		return count;
	}
}
