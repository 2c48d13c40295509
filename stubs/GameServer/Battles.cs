// Stand-in for the game server's battle handlers: attack data for bases, quick matches, tutorial bots and POIs, and the settling of battles on both players.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

internal class Battles
{
	// A target handed out stays claimed this long unless the battle is finished or cancelled.
	private const double CLAIM_SECONDS = 600;
	// Percent added to the medals for striking back at a rival who beat us.
	private const int REVENGE_BONUS = 20;

	// The attack a player was handed last: what it may win, and the units taken so far.
	private class Battle
	{
		public ServerPlayer m_defender;		// null for a bot or a POI
		public int m_oil;
		public int m_metal;
		public int m_medals;				// bonus included
		public int m_medalCost;
		public double m_time;
		public Dictionary<string, int> m_removed = new Dictionary<string, int>();
	}

	private PlayerStore m_players;
	private Pois m_pois;
	private ParamDefs m_defs;
	private string m_botsFile;
	private Dictionary<ServerPlayer, Battle> m_battles = new Dictionary<ServerPlayer, Battle>();
	private Random m_random = new Random();
	// Told of battles between players, for the scores of region events.
	public RegionEvents m_events;

	public Battles(PlayerStore players, Pois pois, string dataDir)
	{
		m_players = players;
		m_pois = pois;
		m_defs = new ParamDefs(Path.Combine(dataDir, "params"));
		m_botsFile = Path.Combine(dataDir, "bots.json");
	}

	//------------------------------------------------------------------
	// Attack data: "status" SUCCESS with the defender's base and the stakes, else why not

	// getAttackData {opponentID} -> {status, damaged, immuneTime, shieldTime} + ATTACK on SUCCESS
	public Hashtable GetAttackData(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		ServerPlayer defender = m_players.FindByID(GameServer.Str(data, "opponentID").ToUpperInvariant());
		Hashtable reply = new Hashtable();
		double now = GameServer.Now();
		string status = (defender == null || defender == player) ? "INVALID" : Refuse(player, defender, now);
		reply["status"] = status;
		if (defender != null)
		{
			double immune = BaseRecord.Dbl(defender.m_data, "immuneTime", -1);
			reply["damaged"] = immune > now && new BaseRecord(defender, m_defs).IsDamaged();
			reply["immuneTime"] = immune;
			reply["shieldTime"] = ShieldTime(defender, now);
		}
		if (status == "SUCCESS")
		{
			Claim(player, defender, reply);
		}
		return reply;
	}

	// getQuickMatchOpponent -> {status, opponentID} + ATTACK
	public Hashtable GetQuickMatchOpponent(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		return QuickMatch(player, null);
	}

	// Only players of the other team of the attacker's running region event.
	public Hashtable GetRegionEventQuickMatch(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		Hashtable ev = player.m_data["regionEvent"] as Hashtable;
		if (ev == null || GameServer.Int(ev, "state", 0) != 1)
		{
			Hashtable reply = new Hashtable();
			reply["status"] = "NOT_IN_EVENT";
			return reply;
		}
		return QuickMatch(player, ev);
	}

	// getTutorialBot {id} -> ATTACK: the bases of bots.json by index, with their stakes.
	public Hashtable GetTutorialBot(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		ArrayList bots = (ArrayList)MiniJSON.JsonDecode(File.ReadAllText(m_botsFile));
		int id = GameServer.Int(data, "id", 0);
		if (id < 0 || id >= bots.Count)
		{
			BaseRecord.Refuse("NO_SUCH_BOT");
		}
		Hashtable reply = (Hashtable)bots[id];
		Battle battle = new Battle();
		battle.m_oil = GameServer.Int(reply, "oilAvailable", 0);
		battle.m_metal = GameServer.Int(reply, "metalAvailable", 0);
		battle.m_medals = GameServer.Int(reply, "medalsAvailable", 0) + GameServer.Int(reply, "bonusMedals", 0);
		battle.m_medalCost = GameServer.Int(reply, "medalCost", 0);
		battle.m_time = GameServer.Now();
		m_battles[player] = battle;
		reply["status"] = "SUCCESS";
		return reply;
	}

	// getPOIAttackData {osmid, tileX, tileY} -> {state:{m,d,a,l}, scores:[{playerID, score, rank}]}.
	// The client builds the garrison itself from the POI difficulty of level l plus its base level.
	public Hashtable GetPOIAttackData(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		Hashtable state = (Hashtable)m_pois.State(GameServer.Str(data, "osmid")).Clone();
		ArrayList scores = new ArrayList();
		ServerPlayer king = m_players.FindByID(GameServer.Str(state, "k"));
		if (king != null)
		{
			Hashtable score = new Hashtable();
			score["playerID"] = king.m_playerID;
			score["score"] = king.m_medals;
			score["rank"] = 0;
			scores.Add(score);
		}
		state.Remove("k");
		Hashtable reply = new Hashtable();
		reply["state"] = state;
		reply["scores"] = scores;
		return reply;
	}

	// getRivalData -> {rivals}: the rivals with their current level, country and immunity.
	public Hashtable GetRivalData(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		Hashtable rivals = BaseRecord.Table(BaseRecord.Table(player.m_data, "battle"), "rivals");
		foreach (DictionaryEntry entry in rivals)
		{
			ServerPlayer rival = m_players.FindByID((string)entry.Key);
			if (rival != null)
			{
				Describe((Hashtable)entry.Value, rival);
			}
		}
		Hashtable reply = new Hashtable();
		reply["rivals"] = rivals;
		return reply;
	}

	//------------------------------------------------------------------
	// Settling. The battle is the one handed out last, whatever opponentID names: the tutorial
	// fights its bot under the name of the player it was started on.

	// startBattle {opponentID, cost}: oil paid, the attacker's shield ends.
	public Hashtable StartBattle(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		Battle battle = Handed(player, GameServer.Str(data, "opponentID"));
		if (battle == null)
		{
			BaseRecord.Refuse("INVALID");
		}
		if (NoUnits(player))
		{
			BaseRecord.Refuse("NO_UNITS");
		}
		BaseRecord record = new BaseRecord(player, m_defs);
		Cost cost = new Cost();
		cost.m_oil = Math.Max(0, GameServer.Int(data, "cost", 0));
		record.Require(cost);
		record.Pay(cost);
		Hashtable shield = record.Powerup("SHIELD", double.MinValue);
		if (shield != null)
		{
			record.Powerups.Remove(shield);
		}
		battle.m_time = GameServer.Now();
		return BaseRecord.Status();
	}

	// startAIBattle {osmid, tileX, tileY}: a POI battle, fought and settled on the client; the
	// server counts the units it spends and marks the POI attacked.
	public Hashtable StartAIBattle(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		string osmid = GameServer.Str(data, "osmid");
		if (osmid.Length > 0)
		{
			m_pois.State(osmid)["a"] = player.m_playerID;
			m_pois.Save();
		}
		Battle battle = new Battle();
		battle.m_time = GameServer.Now();
		m_battles[player] = battle;
		return BaseRecord.Status();
	}

	// destroyTanks {used:[{defID, tType, num}]}: running totals of the battle.
	public Hashtable DestroyTanks(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		Battle battle;
		if (!m_battles.TryGetValue(player, out battle))
		{
			m_battles[player] = battle = new Battle();
			battle.m_time = GameServer.Now();
		}
		RemoveUsed(player, battle, data["used"] as ArrayList);
		return BaseRecord.Status();
	}

	// cancelBattle: the target is released; units already spent stay spent.
	public Hashtable CancelBattle(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		m_battles.Remove(player);
		return BaseRecord.Status();
	}

	// finishBattle {opponentID, baseDestroyed, oil, metal, medals, stars, used, buildings,
	// constructions, salvage} -> {oilWon, metalWon, medalsWon, medalsLost, stars}: what the client
	// counted, within the stakes handed out.
	public Hashtable FinishBattle(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		Battle battle = Handed(player, GameServer.Str(data, "opponentID")) ?? new Battle();
		m_battles.Remove(player);
		RemoveUsed(player, battle, data["used"] as ArrayList);
		double now = GameServer.Now();
		bool destroyed = data["baseDestroyed"] is bool && (bool)data["baseDestroyed"];
		int oil = Math.Clamp(GameServer.Int(data, "oil", 0), 0, battle.m_oil);
		int metal = Math.Clamp(GameServer.Int(data, "metal", 0), 0, battle.m_metal);
		int medals = Math.Clamp(GameServer.Int(data, "medals", 0), 0, battle.m_medals);
		int stars = Math.Clamp(GameServer.Int(data, "stars", 0), 0, 3);
		int medalsLost = destroyed ? 0 : Math.Min(battle.m_medalCost, player.m_medals + medals);
		ArrayList buildings = data["buildings"] as ArrayList ?? new ArrayList();
		ArrayList constructions = data["constructions"] as ArrayList ?? new ArrayList();

		BaseRecord record = new BaseRecord(player, m_defs);
		record.Add("oil", oil);
		record.Add("metal", metal);
		player.m_medals += medals - medalsLost;
		record.AddStat("oilLooted", oil);
		record.AddStat("metalLooted", metal);
		record.AddStat("buildingsDestroyed", buildings.Count + constructions.Count);
		record.AddStat("numThreeStarWins", (stars == 3) ? 1 : 0);
		// As the results screen counts it: a win for any star, a failed attack unless destroyed.
		Hashtable history = BaseRecord.Table(player.m_data, "battle");
		Add(history, "successfulAttacks", (stars > 0) ? 1 : 0);
		Add(history, "failedAttacks", destroyed ? 0 : 1);
		ServerPlayer defender = battle.m_defender;
		if (defender != null)
		{
			if (stars > 0 && GameServer.Str(history, "quickRevenge") == defender.m_playerID)
			{
				history["quickRevenge"] = string.Empty;
			}
			Hashtable rival = Rival(player, defender, now);
			Add(rival, "won", (stars > 0) ? 1 : 0);
			if (stars > 0)
			{
				rival["revenge"] = false;
				rival["bonus"] = 0;
			}
			Damage(defender, player, data, destroyed, stars, oil, metal, medals, medalsLost, now);
		}
		Hashtable reply = new Hashtable();
		reply["oilWon"] = oil;
		reply["metalWon"] = metal;
		reply["medalsWon"] = medals;
		reply["medalsLost"] = medalsLost;
		reply["stars"] = stars;
		if (defender != null && m_events != null)
		{
			m_events.OnBattle(player, defender, stars, reply);
		}
		return reply;
	}

	// Left for the defender's next checkDamageState: the buildings destroyed marked damaged, a
	// beaten base immune, the loss (its oil and metal come off at repairBaseDamage), the attacker
	// as a rival, and the wrecks to salvage with the medals a beaten attacker gives up.
	private void Damage(ServerPlayer defender, ServerPlayer attacker, Hashtable data, bool destroyed, int stars, int oil, int metal, int medals, int medalsLost, double now)
	{
		BaseRecord record = new BaseRecord(defender, m_defs);
		bool any = destroyed;
		foreach (string key in new string[] { "buildings", "constructions" })
		{
			foreach (object id in data[key] as ArrayList ?? new ArrayList())
			{
				int instID = Convert.ToInt32(id);
				Hashtable building = (key == "buildings") ? record.FindBuilding(instID) : record.FindConstruction(instID);
				if (building != null)
				{
					building["damaged"] = true;
					any = true;
				}
			}
		}
		if (destroyed)
		{
			defender.m_data["baseDamaged"] = true;
			defender.m_data["immuneTime"] = now + GameServer.Int(AttackParams(), "playerImmuneHours", 24) * 3600.0;
		}
		if (any && BaseRecord.Dbl(defender.m_data, "damagedTime", -1) < 0)
		{
			defender.m_data["damagedTime"] = now;
		}
		defender.m_medals = Math.Max(0, defender.m_medals - medals);

		Hashtable history = BaseRecord.Table(defender.m_data, "battle");
		Add(history, "successfulDefends", destroyed ? 0 : 1);
		Hashtable loss = new Hashtable();
		loss["attackerID"] = attacker.m_playerID;
		loss["oil"] = oil;
		loss["metal"] = metal;
		loss["medals"] = medals;
		loss["time"] = now;
		loss["viewed"] = false;
		BaseRecord.List(history, "losses").Add(loss);
		ArrayList wrecks = data["salvage"] as ArrayList ?? new ArrayList();
		if (wrecks.Count > 0 || medalsLost > 0)
		{
			Hashtable salvage = new Hashtable();
			salvage["attackerID"] = attacker.m_playerID;
			salvage["medals"] = medalsLost;
			salvage["tanks"] = wrecks;
			BaseRecord.List(history, "salvage").Add(salvage);
		}
		if (attacker.m_playerID.Length == 0)
		{
			return;		// a guest cannot be struck back at
		}
		history["quickRevenge"] = attacker.m_playerID;
		Hashtable rival = Rival(defender, attacker, now);
		Add(rival, "defends", 1);
		Add(rival, "lost", (stars > 0) ? 1 : 0);
		if (stars > 0)
		{
			rival["revenge"] = true;
			rival["bonus"] = REVENGE_BONUS;
		}
		rival["replay"] = true;
	}

	//------------------------------------------------------------------

	// SUCCESS, or why the attacker may not attack this defender now.
	private string Refuse(ServerPlayer attacker, ServerPlayer defender, double now)
	{
		if (defender.m_playerID.Length == 0 || !new BaseRecord(defender, m_defs).IsCreated)
		{
			return "INVALID";
		}
		if (NoUnits(attacker))
		{
			return "NO_UNITS";
		}
		if (BaseRecord.Dbl(defender.m_data, "immuneTime", -1) > now)
		{
			return "IMMUNE";
		}
		if (ShieldTime(defender, now) > now)
		{
			return "SHIELD";
		}
		foreach (KeyValuePair<ServerPlayer, Battle> other in m_battles)
		{
			if (other.Key != attacker && other.Value.m_defender == defender && other.Value.m_time + CLAIM_SECONDS > now)
			{
				return "UNDER_ATTACK";
			}
		}
		return "SUCCESS";
	}

	// Units the tutorial lends are not stored, so only after the tutorial are stored units needed.
	private static bool NoUnits(ServerPlayer player)
	{
		if (BaseRecord.Table(player.m_data, "tutorialSteps")["TutorialFinished"] == null)
		{
			return false;
		}
		int count = 0;
		foreach (object entry in player.m_data["tanks"] as ArrayList ?? new ArrayList())
		{
			count += GameServer.Int(entry as Hashtable, "num", 0);
		}
		return count == 0;
	}

	// The battle handed out last; without one (the server restarted) the named player is claimed
	// now if attackable. Null if neither.
	private Battle Handed(ServerPlayer player, string opponentID)
	{
		Battle battle;
		if (m_battles.TryGetValue(player, out battle))
		{
			return battle;
		}
		ServerPlayer defender = m_players.FindByID(opponentID.ToUpperInvariant());
		if (defender == null || defender == player || Refuse(player, defender, GameServer.Now()) != "SUCCESS")
		{
			return null;
		}
		Claim(player, defender, new Hashtable());
		return m_battles[player];
	}

	// Hands the defender to the attacker and writes ATTACK into the reply. Oil and metal: the
	// resourceWin percent (by base level difference) of what the defender holds less its unrepaired
	// losses, capped; medals: the medalWin percent (by medal difference) of maxMedals, plus a rival's
	// revenge bonus; medalCost the same seen from the defender, at most the attacker's medals.
	private void Claim(ServerPlayer attacker, ServerPlayer defender, Hashtable reply)
	{
		Hashtable param = AttackParams();
		BaseRecord them = new BaseRecord(defender, m_defs);
		BaseRecord us = new BaseRecord(attacker, m_defs);
		int lostOil = 0;
		int lostMetal = 0;
		foreach (object item in BaseRecord.List(BaseRecord.Table(defender.m_data, "battle"), "losses"))
		{
			lostOil += GameServer.Int(item as Hashtable, "oil", 0);
			lostMetal += GameServer.Int(item as Hashtable, "metal", 0);
		}
		float share = Graph(param["resourceWin"] as Hashtable, them.Level - us.Level) / 100f;
		int maxMedals = GameServer.Int(param, "maxMedals", 50);
		Battle battle = new Battle();
		battle.m_defender = defender;
		battle.m_time = GameServer.Now();
		battle.m_oil = Math.Min(GameServer.Int(param, "maxOil", 5000), (int)(Math.Max(0, them.Get("oil") - lostOil) * share));
		battle.m_metal = Math.Min(GameServer.Int(param, "maxMetal", 5000), (int)(Math.Max(0, them.Get("metal") - lostMetal) * share));
		int medals = (int)Math.Round(maxMedals * Graph(param["medalWin"] as Hashtable, defender.m_medals - attacker.m_medals) / 100f);
		battle.m_medalCost = Math.Min(attacker.m_medals, (int)Math.Round(maxMedals * Graph(param["medalWin"] as Hashtable, attacker.m_medals - defender.m_medals) / 100f));
		Hashtable rival = BaseRecord.Table(BaseRecord.Table(attacker.m_data, "battle"), "rivals")[defender.m_playerID] as Hashtable;
		int bonus = (rival != null && rival["revenge"] is bool && (bool)rival["revenge"]) ? medals * GameServer.Int(rival, "bonus", 0) / 100 : 0;
		battle.m_medals = medals + bonus;
		m_battles[attacker] = battle;
		reply["baseData"] = defender.GetPlayerData();
		reply["oilAvailable"] = battle.m_oil;
		reply["metalAvailable"] = battle.m_metal;
		reply["medalsAvailable"] = medals;
		reply["bonusMedals"] = bonus;
		reply["medalCost"] = battle.m_medalCost;
		reply["medals"] = defender.m_medals;
	}

	// The attackable player nearest in medals (ties at random), of the other team when ev is set.
	private Hashtable QuickMatch(ServerPlayer player, Hashtable ev)
	{
		double now = GameServer.Now();
		List<ServerPlayer> best = new List<ServerPlayer>();
		int bestGap = int.MaxValue;
		foreach (ServerPlayer other in m_players.All())
		{
			if (other == player || Refuse(player, other, now) != "SUCCESS")
			{
				continue;
			}
			if (ev != null)
			{
				Hashtable theirs = other.m_data["regionEvent"] as Hashtable;
				if (theirs == null || GameServer.Int(theirs, "state", 0) != 1 || GameServer.Str(theirs, "eventID") != GameServer.Str(ev, "eventID") || GameServer.Int(theirs, "teamIndex", 0) == GameServer.Int(ev, "teamIndex", 0))
				{
					continue;
				}
			}
			int gap = Math.Abs(other.m_medals - player.m_medals);
			if (gap < bestGap)
			{
				best.Clear();
				bestGap = gap;
			}
			if (gap == bestGap)
			{
				best.Add(other);
			}
		}
		Hashtable reply = new Hashtable();
		if (best.Count == 0)
		{
			reply["status"] = NoUnits(player) ? "NO_UNITS" : "NO_OPPONENTS";
			return reply;
		}
		ServerPlayer defender = best[m_random.Next(best.Count)];
		reply["status"] = "SUCCESS";
		reply["opponentID"] = defender.m_playerID;
		Claim(player, defender, reply);
		return reply;
	}

	// used carries running totals for the battle: only what it has not yet taken is taken now,
	// never below none (the tutorial lends units the store does not hold).
	private void RemoveUsed(ServerPlayer player, Battle battle, ArrayList used)
	{
		BaseRecord record = new BaseRecord(player, m_defs);
		foreach (object item in used ?? new ArrayList())
		{
			Hashtable entry = item as Hashtable;
			string defID = GameServer.Str(entry, "defID");
			int num = GameServer.Int(entry, "num", 0);
			int removed;
			battle.m_removed.TryGetValue(defID, out removed);
			Hashtable stock = record.Tanks(GameServer.Str(entry, "tType"));
			stock["num"] = Math.Max(0, GameServer.Int(stock, "num", 0) - Math.Max(0, num - removed));
			battle.m_removed[defID] = Math.Max(num, removed);
		}
	}

	// End of a running SHIELD or IMMUNITY powerup, -1 for none.
	private double ShieldTime(ServerPlayer player, double now)
	{
		BaseRecord record = new BaseRecord(player, m_defs);
		double end = -1;
		foreach (string type in new string[] { "SHIELD", "IMMUNITY" })
		{
			end = Math.Max(end, BaseRecord.Dbl(record.Powerup(type, now), "expireTime", -1));
		}
		return end;
	}

	// owner's rival entry for other, made if new, with other's current details and this battle's time.
	private static Hashtable Rival(ServerPlayer owner, ServerPlayer other, double now)
	{
		Hashtable rival = BaseRecord.Table(BaseRecord.Table(BaseRecord.Table(owner.m_data, "battle"), "rivals"), other.m_playerID);
		Describe(rival, other);
		rival["time"] = now;
		return rival;
	}

	private static void Describe(Hashtable rival, ServerPlayer other)
	{
		rival["countryCode"] = GameServer.Str(other.m_data["region"] as Hashtable, "country");
		rival["level"] = GameServer.Int(other.m_data["points"] as Hashtable, "level", 1);
		rival["immuneTime"] = BaseRecord.Dbl(other.m_data, "immuneTime", -1);
	}

	// The game params' "attack" section, read again when the file changes.
	private Hashtable AttackParams()
	{
		return m_defs.Section("gameparams.json", "attack");
	}

	// LinearKeyValueGraph.GetValue: linear between the keys, flat beyond the ends.
	private static float Graph(Hashtable graph, float key)
	{
		ArrayList keys = (graph != null ? graph["keys"] as ArrayList : null) ?? new ArrayList();
		ArrayList values = (graph != null ? graph["values"] as ArrayList : null) ?? new ArrayList();
		int count = Math.Min(keys.Count, values.Count);
		int i = 0;
		while (i < count && Convert.ToSingle(keys[i]) < key)
		{
			i++;
		}
		if (count == 0 || i == count)
		{
			return (count == 0) ? 0f : Convert.ToSingle(values[count - 1]);
		}
		if (i == 0)
		{
			return Convert.ToSingle(values[0]);
		}
		float k0 = Convert.ToSingle(keys[i - 1]);
		float k1 = Convert.ToSingle(keys[i]);
		float v0 = Convert.ToSingle(values[i - 1]);
		return v0 + (Convert.ToSingle(values[i]) - v0) * Math.Clamp((key - k0) / (k1 - k0), 0f, 1f);
	}

	private static void Add(Hashtable ht, string key, int amount)
	{
		ht[key] = GameServer.Int(ht, key, 0) + amount;
	}
}
