// Stand-in for the game server's base action handlers: farms, tank factories, garrisons, research, powerups, builders, repair, salvage, level-ups and tutorial steps.
using System;
using System.Collections;

internal class BaseActions
{
	private ParamDefs m_defs;

	public BaseActions(ParamDefs defs)
	{
		m_defs = defs;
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

	//------------------------------------------------------------------
	// Farms

	// collectFarm {ID, collected, numPowerup, farmStartTime, collectTime} -> {collected, farmStartTime}
	public Hashtable CollectFarm(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		Hashtable farm = record.Building(GameServer.Int(data, "ID", -1), "FARM");
		Hashtable def = record.Def(farm);
		if (BaseRecord.Dbl(farm, "upgradeTime", -1.0) > 0.0)
		{
			BaseRecord.Refuse("NOT_READY");
		}
		// As FarmInstance: whole minutes since the start times the rate, up to the capacity, and no
		// more than the silos have room for; a farm powerup adds its share within the room left.
		int rate = Math.Max(GameServer.Int(def, "rate", 0), 1);
		double start = BaseRecord.Dbl(BaseRecord.Concrete(farm), "farmStartTime", record.m_now);
		int ready = (int)Math.Max(0L, Math.Min((long)Math.Floor((float)(record.m_now - start) / 60.0f) * rate, GameServer.Int(def, "capacity", 0)));
		string resource = ParamDefs.Resource(def);
		string key = resource.ToLowerInvariant();
		int room = record.Storage(resource) - record.Get(key);
		int collected = Math.Max(0, Math.Min(ready, room));
		int bonus = 0;
		Hashtable powerup = record.Powerup(resource + "_FARM", record.m_now);
		Hashtable powerupDef = m_defs.Powerup(resource + "_FARM");
		if (powerup != null && powerupDef != null)
		{
			bonus = (int)Math.Ceiling((float)collected * ParamDefs.PowerupValue(powerupDef, GameServer.Int(powerup, "level", 0)));
			bonus = Math.Max(0, Math.Min(bonus, room - collected));
		}
		double newStart = record.m_now - (float)(ready - collected) / rate * 60.0f;
		record.Add(key, collected + bonus);
		BaseRecord.Concrete(farm)["farmStartTime"] = newStart;
		record.AddStat(resource == "OIL" ? "oilFarmed" : "metalFarmed", collected + bonus);
		Hashtable reply = BaseRecord.Status();
		reply["collected"] = collected + bonus;
		reply["farmStartTime"] = newStart;
		return reply;
	}

	// setTutorialFarmTime {ID}: the tutorial fills the farm by starting it long ago.
	public Hashtable SetTutorialFarmTime(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		BaseRecord.Concrete(record.Building(GameServer.Int(data, "ID", -1), "FARM"))["farmStartTime"] = 1.0;
		return BaseRecord.Status();
	}

	//------------------------------------------------------------------
	// Tank factories and garrisons

	// The factory's batch by type index, from its concrete "build" list.
	private static int[] Batch(Hashtable factory)
	{
		int[] batch = new int[ParamDefs.TANK_TYPES.Length];
		foreach (Hashtable entry in BaseRecord.Concrete(factory)["build"] as ArrayList ?? new ArrayList())
		{
			int type = Array.IndexOf(ParamDefs.TANK_TYPES, GameServer.Str(entry, "tType"));
			if (type >= 0)
			{
				batch[type] += GameServer.Int(entry, "num", 0);
			}
		}
		return batch;
	}

	private static void SetBatch(Hashtable factory, int[] batch, double finishTime)
	{
		ArrayList build = new ArrayList();
		for (int i = 0; i < batch.Length; i++)
		{
			if (batch[i] > 0)
			{
				Hashtable entry = new Hashtable();
				entry["tType"] = ParamDefs.TANK_TYPES[i];
				entry["num"] = batch[i];
				build.Add(entry);
			}
		}
		Hashtable concrete = BaseRecord.Concrete(factory);
		concrete["build"] = build;
		concrete["finishTime"] = (build.Count > 0) ? finishTime : -1.0;
	}

	// buildTank {ID, pu, d_buildS, build: [{tType, num, level}]}
	public Hashtable BuildTank(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		Hashtable factory = record.Building(GameServer.Int(data, "ID", -1), "TANK_FACTORY");
		ArrayList unlocked = record.Def(factory)["unitTypes"] as ArrayList ?? new ArrayList();
		int[] order = new int[ParamDefs.TANK_TYPES.Length];
		foreach (object item in data["build"] as ArrayList ?? new ArrayList())
		{
			Hashtable entry = item as Hashtable;
			int type = Array.IndexOf(ParamDefs.TANK_TYPES, GameServer.Str(entry, "tType"));
			int num = GameServer.Int(entry, "num", 0);
			if (type < 0 || num < 0 || record.TankDef(ParamDefs.TANK_TYPES[type]) == null)
			{
				BaseRecord.Refuse("UNKNOWN_UNIT");
			}
			if (num > 0 && !unlocked.Contains(ParamDefs.TANK_TYPES[type]))
			{
				BaseRecord.Refuse("UNIT_LOCKED");
			}
			order[type] += num;
		}
		// BuildTankLogic: minutes per unit, less the build powerup's share rounded up, at least 1 s.
		Cost cost = new Cost();
		int seconds = 0;
		int space = 0;
		for (int i = 0; i < order.Length; i++)
		{
			Hashtable def = record.TankDef(ParamDefs.TANK_TYPES[i]);
			if (order[i] > 0)
			{
				cost.Add(Cost.Read(def["cost"]), order[i]);
				seconds += GameServer.Int(def, "buildTime", 0) * 60 * order[i];
				space += GameServer.Int(def, "storage", 1) * order[i];
			}
		}
		Hashtable powerup = record.Powerup("TANK_BUILD", record.m_now);
		Hashtable powerupDef = m_defs.Powerup("TANK_BUILD");
		if (powerup != null && powerupDef != null)
		{
			seconds -= (int)Math.Ceiling((float)seconds * ParamDefs.PowerupValue(powerupDef, GameServer.Int(powerup, "level", 0)));
		}
		seconds = Math.Max(seconds, 1);
		if (record.UnitSpaceUsed() + space > record.UnitSpace())
		{
			BaseRecord.Refuse("UNIT_SPACE_FULL");
		}
		record.Require(cost);
		record.Pay(cost);
		int[] batch = Batch(factory);
		for (int i = 0; i < batch.Length; i++)
		{
			batch[i] += order[i];
		}
		SetBatch(factory, batch, Math.Max(BaseRecord.Dbl(BaseRecord.Concrete(factory), "finishTime", -1.0), record.m_now) + seconds);
		return BaseRecord.Status();
	}

	private static void Collect(BaseRecord record, Hashtable factory, int[] batch)
	{
		int total = 0;
		for (int i = 0; i < batch.Length; i++)
		{
			Hashtable tanks = record.Tanks(ParamDefs.TANK_TYPES[i]);
			tanks["num"] = GameServer.Int(tanks, "num", 0) + batch[i];
			total += batch[i];
		}
		SetBatch(factory, new int[batch.Length], -1.0);
		record.AddStat("unitsBuilt", total);
	}

	private static int[] BatchToCollect(BaseRecord record, Hashtable data, out Hashtable factory)
	{
		factory = record.Building(GameServer.Int(data, "ID", -1), "TANK_FACTORY");
		int[] batch = Batch(factory);
		if (Array.TrueForAll(batch, n => n == 0))
		{
			BaseRecord.Refuse("NOTHING_TO_COLLECT");
		}
		return batch;
	}

	// collectTank {ID}
	public Hashtable CollectTank(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		Hashtable factory;
		int[] batch = BatchToCollect(record, data, out factory);
		record.RequireDue(BaseRecord.Dbl(BaseRecord.Concrete(factory), "finishTime", 0.0));
		Collect(record, factory, batch);
		return BaseRecord.Status();
	}

	// instantCollectTank {ID, gems} -> {gems: charged}
	public Hashtable InstantCollectTank(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		Hashtable factory;
		int[] batch = BatchToCollect(record, data, out factory);
		int gems = record.GemPrice(GameServer.Int(data, "gems", 0), BaseRecord.Dbl(BaseRecord.Concrete(factory), "finishTime", 0.0) - record.m_now);
		record.Add("gems", -gems);
		Collect(record, factory, batch);
		Hashtable reply = BaseRecord.Status();
		reply["gems"] = gems;
		return reply;
	}

	// cancelBuildingTanks {ID}: the whole batch is refunded at today's unit prices, as the client does.
	public Hashtable CancelBuildingTanks(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		Hashtable factory = record.Building(GameServer.Int(data, "ID", -1), "TANK_FACTORY");
		int[] batch = Batch(factory);
		Cost refund = new Cost();
		for (int i = 0; i < batch.Length; i++)
		{
			Hashtable def = record.TankDef(ParamDefs.TANK_TYPES[i]);
			if (batch[i] > 0 && def != null)
			{
				refund.Add(Cost.Read(def["cost"]), batch[i]);
			}
		}
		record.Refund(refund);
		SetBatch(factory, new int[batch.Length], -1.0);
		return BaseRecord.Status();
	}

	// setGarrisonSpawnType {garrisonID, type: TankType index or -1}
	public Hashtable SetGarrisonSpawnType(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		Hashtable garrison = record.Building(GameServer.Int(data, "garrisonID", -1), "GARRISON");
		int type = GameServer.Int(data, "type", -2);
		if (type < -1 || type >= ParamDefs.TANK_TYPES.Length)
		{
			BaseRecord.Refuse("UNKNOWN_UNIT");
		}
		BaseRecord.Concrete(garrison)["spawnType"] = type;
		return BaseRecord.Status();
	}

	//------------------------------------------------------------------
	// Research

	// startVehicleResearch {ID, defID, cost}
	public Hashtable StartVehicleResearch(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		Hashtable lab = record.Building(GameServer.Int(data, "ID", -1), "RESEARCH_LAB");
		Hashtable tank = m_defs.Tank(GameServer.Str(data, "defID"));
		ArrayList vehicles = record.Def(lab)["vehicles"] as ArrayList ?? new ArrayList();
		if (GameServer.Str(BaseRecord.Concrete(lab), "researchDef").Length > 0)
		{
			BaseRecord.Refuse("LAB_BUSY");
		}
		if (tank == null || !vehicles.Contains(GameServer.Str(tank, "ID")))
		{
			BaseRecord.Refuse("NOT_RESEARCHABLE");
		}
		// Only the next level of the type's researched one.
		if (GameServer.Int(tank, "level", 0) != GameServer.Int(record.TankDef(GameServer.Str(tank, "type")), "level", 0) + 1)
		{
			BaseRecord.Refuse("NOT_RESEARCHABLE");
		}
		Cost cost = Cost.Read(tank["researchCost"]);
		record.Require(cost);
		record.Pay(cost);
		Hashtable concrete = BaseRecord.Concrete(lab);
		concrete["researchDef"] = GameServer.Str(tank, "ID");
		concrete["timeOfResearch"] = record.m_now + GameServer.Int(tank, "researchTime", 0) * 60;
		return BaseRecord.Status();
	}

	private Hashtable Researching(BaseRecord record, int id)
	{
		Hashtable lab = record.Building(id, "RESEARCH_LAB");
		if (m_defs.Tank(GameServer.Str(BaseRecord.Concrete(lab), "researchDef")) == null)
		{
			BaseRecord.Refuse("NOTHING_TO_COLLECT");
		}
		return lab;
	}

	// The researched level becomes the one the player builds (TankInventory.AddResearchedTank).
	private void CollectResearch(BaseRecord record, Hashtable lab)
	{
		Hashtable concrete = BaseRecord.Concrete(lab);
		Hashtable tank = m_defs.Tank(GameServer.Str(concrete, "researchDef"));
		record.Tanks(GameServer.Str(tank, "type"))["level"] = GameServer.Int(tank, "level", 0);
		concrete["researchDef"] = string.Empty;
		concrete["timeOfResearch"] = -1.0;
	}

	// collectVehicleResearch {instID}
	public Hashtable CollectVehicleResearch(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		Hashtable lab = Researching(record, GameServer.Int(data, "instID", -1));
		record.RequireDue(BaseRecord.Dbl(BaseRecord.Concrete(lab), "timeOfResearch", 0.0));
		CollectResearch(record, lab);
		return BaseRecord.Status();
	}

	// instantCollectVehicleResearch {ID, gems} -> {gems: charged}
	public Hashtable InstantCollectVehicleResearch(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		Hashtable lab = Researching(record, GameServer.Int(data, "ID", -1));
		int gems = record.GemPrice(GameServer.Int(data, "gems", 0), BaseRecord.Dbl(BaseRecord.Concrete(lab), "timeOfResearch", 0.0) - record.m_now);
		record.Add("gems", -gems);
		CollectResearch(record, lab);
		Hashtable reply = BaseRecord.Status();
		reply["gems"] = gems;
		return reply;
	}

	//------------------------------------------------------------------
	// Powerups

	private Hashtable PowerupDef(Hashtable data)
	{
		Hashtable def = m_defs.Powerup(GameServer.Str(data, "pType"));
		if (def == null)
		{
			BaseRecord.Refuse("UNKNOWN_POWERUP");
		}
		return def;
	}

	// The running powerup of the request's type (the client may see it run a moment longer).
	private static Hashtable Running(BaseRecord record, Hashtable data)
	{
		Hashtable powerup = record.Powerup(GameServer.Str(data, "pType"), record.m_now - BaseRecord.SLACK);
		if (powerup == null)
		{
			BaseRecord.Refuse("POWERUP_NOT_ACTIVE");
		}
		return powerup;
	}

	// buyPowerup {pType, labID, d_...}: level 0 from now for its initial time.
	public Hashtable BuyPowerup(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		Hashtable def = PowerupDef(data);
		string type = GameServer.Str(data, "pType");
		int labID = GameServer.Int(data, "labID", -1);
		record.Building(labID, "POWERUP_LAB");
		if (record.Powerup(type, record.m_now + BaseRecord.SLACK) != null)
		{
			BaseRecord.Refuse("POWERUP_ACTIVE");
		}
		foreach (Hashtable other in record.Powerups)
		{
			if (GameServer.Int(other, "labID", -1) == labID && BaseRecord.Dbl(other, "expireTime", -1.0) > record.m_now + BaseRecord.SLACK)
			{
				BaseRecord.Refuse("LAB_BUSY");
			}
		}
		Cost cost = ParamDefs.PowerupCost(def, record.Level, 0);
		record.Require(cost);
		record.Pay(cost);
		RemovePowerups(record, type);
		Hashtable powerup = new Hashtable();
		powerup["pType"] = type;
		powerup["expireTime"] = record.m_now + GameServer.Int(def, "initialSeconds", 0);
		powerup["level"] = 0;
		powerup["labID"] = labID;
		record.Powerups.Add(powerup);
		// Immunity also makes the base immune until it runs out.
		if (type == "IMMUNITY")
		{
			player.m_data["immuneTime"] = powerup["expireTime"];
		}
		return BaseRecord.Status();
	}

	private static void RemovePowerups(BaseRecord record, string type)
	{
		ArrayList powerups = record.Powerups;
		for (int i = powerups.Count - 1; i >= 0; i--)
		{
			if (GameServer.Str(powerups[i] as Hashtable, "pType") == type)
			{
				powerups.RemoveAt(i);
			}
		}
	}

	// cancelPowerup {pType, labID}: no refund.
	public Hashtable CancelPowerup(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		string type = GameServer.Str(data, "pType");
		PowerupDef(data);
		RemovePowerups(record, type);
		if (type == "IMMUNITY")
		{
			player.m_data["immuneTime"] = -1.0;
		}
		return BaseRecord.Status();
	}

	// boostPowerupLevel {pType, d_...}: the next level's price at this base level.
	public Hashtable BoostPowerupLevel(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		Hashtable def = PowerupDef(data);
		Hashtable powerup = Running(record, data);
		int level = GameServer.Int(powerup, "level", 0);
		ArrayList levels = def["levels"] as ArrayList ?? new ArrayList();
		if (level + 1 >= levels.Count)
		{
			BaseRecord.Refuse("MAX_LEVEL");
		}
		Cost cost = ParamDefs.PowerupCost(def, record.Level, level + 1);
		record.Require(cost);
		record.Pay(cost);
		powerup["level"] = level + 1;
		return BaseRecord.Status();
	}

	// boostPowerupTime {pType, d_...}: adds the boost time to the running one. Like the client, the
	// base's immune time is left as it is.
	public Hashtable BoostPowerupTime(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		Hashtable def = PowerupDef(data);
		Hashtable powerup = Running(record, data);
		Cost cost = Cost.Read(ParamDefs.Pick(def["timeBoostCosts"], record.Level));
		record.Require(cost);
		record.Pay(cost);
		powerup["expireTime"] = BaseRecord.Dbl(powerup, "expireTime", record.m_now) + GameServer.Int(def, "timeBoostSeconds", 0);
		return BaseRecord.Status();
	}

	//------------------------------------------------------------------
	// Builders, repair, salvage, level-ups, tutorial

	// buyBuilderTank {builders: owned}: the gem price for the number owned, while the base level
	// allows another.
	public Hashtable BuyBuilderTank(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		int owned = record.Builders;
		int price = m_defs.BuilderCost(owned);
		if (owned >= m_defs.BuildersUnlocked(record.Level) || price < 0)
		{
			BaseRecord.Refuse("NO_BUILDER_SLOT");
		}
		if (price > record.Get("gems"))
		{
			BaseRecord.Refuse("NOT_ENOUGH_GEMS");
		}
		record.Add("gems", -price);
		player.m_data["builders"] = owned + 1;
		Hashtable reply = BaseRecord.Status();
		reply["gems"] = price;
		return reply;
	}

	// repairBaseDamage {metal, oil, d_...}: the losses of the attacks are taken from the resources
	// now (BattleData.ApplyLosses) and every damaged part is repaired.
	public Hashtable RepairBaseDamage(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		Hashtable battle = player.m_data["battle"] as Hashtable;
		int oil = 0;
		int metal = 0;
		foreach (Hashtable loss in (battle != null ? battle["losses"] as ArrayList : null) ?? new ArrayList())
		{
			oil += GameServer.Int(loss, "oil", 0);
			metal += GameServer.Int(loss, "metal", 0);
			loss["oil"] = 0;
			loss["metal"] = 0;
		}
		record.Add("oil", -oil);
		record.Add("metal", -metal);
		player.m_data["baseDamaged"] = false;
		player.m_data["damagedTime"] = -1.0;
		foreach (ArrayList list in new ArrayList[] { record.Instances, record.Constructions })
		{
			foreach (Hashtable entry in list)
			{
				entry["damaged"] = false;
			}
		}
		Hashtable reply = BaseRecord.Status();
		reply["oil"] = oil;
		reply["metal"] = metal;
		return reply;
	}

	// claimSalvage {metal, oil} -> {oil, metal, medals}: what the wrecks left behind, as the tank
	// definitions give it (oilSalvage, metalSalvage), and the medals the attackers dropped.
	public Hashtable ClaimSalvage(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = Record(player);
		Hashtable battle = player.m_data["battle"] as Hashtable;
		ArrayList salvage = (battle != null ? battle["salvage"] as ArrayList : null) ?? new ArrayList();
		int oil = 0;
		int metal = 0;
		int medals = 0;
		foreach (Hashtable entry in salvage)
		{
			medals += GameServer.Int(entry, "medals", 0);
			foreach (Hashtable wreck in entry["tanks"] as ArrayList ?? new ArrayList())
			{
				Hashtable def = m_defs.Tank(GameServer.Str(wreck, "defID"));
				oil += GameServer.Int(def, "oilSalvage", 0);
				metal += GameServer.Int(def, "metalSalvage", 0);
			}
		}
		record.Add("oil", oil);
		record.Add("metal", metal);
		player.m_medals += medals;
		if (battle != null)
		{
			battle["salvage"] = new ArrayList();
		}
		Hashtable reply = BaseRecord.Status();
		reply["oil"] = oil;
		reply["metal"] = metal;
		reply["medals"] = medals;
		return reply;
	}

	// claimLevelUp {}: points.claimedLevel goes up one (while below level) and the first reward is
	// granted, as PlayerPointsData does.
	public Hashtable ClaimLevelUp(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		BaseRecord record = new BaseRecord(player, m_defs);
		Hashtable points = BaseRecord.Table(player.m_data, "points");
		int level = GameServer.Int(points, "level", 1);
		int claimed = GameServer.Int(points, "claimedLevel", level);
		if (claimed < level)
		{
			points["claimedLevel"] = claimed + 1;
		}
		ArrayList rewards = points["rewards"] as ArrayList;
		if (rewards != null && rewards.Count > 0)
		{
			record.Refund(Cost.Read(rewards[0]));
			rewards.RemoveAt(0);
		}
		return BaseRecord.Status();
	}

	// setTutorialStep {dbID, tutorialStep: {...}}: merged into tutorialSteps.
	public Hashtable SetTutorialStep(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		Hashtable steps = data["tutorialStep"] as Hashtable;
		if (steps == null)
		{
			BaseRecord.Refuse("BAD_REQUEST");
		}
		Hashtable saved = BaseRecord.Table(player.m_data, "tutorialSteps");
		foreach (DictionaryEntry entry in steps)
		{
			saved[entry.Key] = entry.Value;
		}
		return BaseRecord.Status();
	}
}
