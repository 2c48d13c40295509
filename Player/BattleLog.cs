// The start's log of a live battle (a replay's is ReplayLog's): what is at stake, each unit spawned (unit type and uid, as
// replays name them), each target chosen, the damage dealt in a frame to each target, each kill (uid), the stars and rewards
// won, the battle's end as BattleController records it, and what the results screen and the server settled.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class BattleLog : MonoBehaviour
{
	/// <summary>
	/// Set from the first frame a live battle is seen unfinished until the frame it is seen
	/// finished; only while it is set are units, targets and damage logged.
	/// </summary>
	private bool m_running;
	/// <summary>
	/// How many of UnitsContainer's units are already logged: with 3 logged and 5 held, Units logs
	/// indices 3 and 4 and leaves it at 5, so each spawn is logged once.
	/// </summary>
	private int m_units;
	/// <summary>
	/// Each chooser's target as last seen, so only a change is logged.
	/// </summary>
	private Dictionary<BattleTargetChoice, BattleTarget> m_targets = new Dictionary<BattleTargetChoice, BattleTarget>();
	/// <summary>
	/// Each target's health as last seen, kept after the target leaves the list of targets.
	/// </summary>
	private Dictionary<Health, int> m_health = new Dictionary<Health, int>();
	/// <summary>
	/// The rewards controller whose events carry the handlers, so they are added once per instance
	/// and not again for each battle.
	/// </summary>
	private BattleRewardsController m_rewards;
	/// <summary>
	/// Whether the results screen was showing on the frame before, so the settled line is logged
	/// once on its arrival.
	/// </summary>
	private bool m_results;
	/// <summary>
	/// The battle clock on the last unfinished frame.
	/// </summary>
	private float m_elapsed;

	// Late in the frame, once missiles have struck.
	private void LateUpdate()
	{
		BattleController battle = BattleController.Instance();
		// A replay in playback is not logged here.
		if (battle == null || ReplayManager.Instance().Mode == ReplayManager.eMode.PLAYBACK)
		{
			return;
		}
		// A battle already finished does not start a new round of logging; only a fresh unfinished
		// one calls Begin.
		if (!m_running && !battle.IsBattleFinished())
		{
			Begin(battle);
		}
		if (m_running)
		{
			Units(battle);
			Targets(battle);
			Damage(battle);
			if (!battle.IsBattleFinished())
			{
				// Only frames before the end move this clock, and Time reads it for the last
				// frame.
				m_elapsed = battle.GetTimeElapsed();
			}
			else
			{
				// Cleared here, so the end line is logged once and Begin resets everything for the
				// next battle.
				m_running = false;
				BattleRewardsController rewards = BattleRewardsController.Instance();
				// The field is not public and is read by reflection; the cast expects a bool
				// there.
				bool retreated = (bool)typeof(BattleController).GetField("m_retreated", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(battle);
				Debug.Log("Battle: " + Time(battle) + (battle.HasSpentAnyAttackers() ? "ended" : "cancelled") + ": retreated " + retreated + ", base destroyed " + battle.IsBaseDestroyed() + ", oil " + rewards.GetOilCaptured()
					+ ", metal " + rewards.GetMetalCaptured() + ", medals " + rewards.GetMedalsCaptured() + ", stars " + rewards.GetStars() + ", units used " + Used(battle));
			}
		}
		FEScreenManager screens = FEScreenManager.Instance();
		// Only once the transition is over, so the figures' labels hold their values.
		bool results = screens.IsAtScreen("AttackBaseResults") && !screens.IsTransitioning();
		if (results && !m_results)
		{
			Transform figures = screens.FindScreen("AttackBaseResults").transform.Find("Figures");
			string text = string.Empty;
			// Each child of Figures gives "name text", joined with ", ".
			foreach (Transform figure in figures)
			{
				text += (text.Length > 0 ? ", " : string.Empty) + figure.name + " " + figure.GetComponent<UILabel>().text;
			}
			ResourceInventory held = PlayerData.GetResourceInventory();
			Debug.Log("Battle: the server settled it; the results screen shows " + text + "; " + PlayerData.GetPlayerID() + " now holds " + held.GetOil() + " oil, " + held.GetMetal()
				+ " metal, " + PlayerData.GetMedals() + " medals and " + PlayerData.GetTankInventory().GetTotalNumOfTanks() + " units");
		}
		// Leaving the results and coming back logs the line again.
		m_results = results;
	}

	private void Begin(BattleController battle)
	{
		m_running = true;
		m_units = 0;
		m_elapsed = 0f;
		m_targets.Clear();
		m_health.Clear();
		if (m_rewards != BattleRewardsController.Instance())
		{
			m_rewards = BattleRewardsController.Instance();
			m_rewards.m_starRewardedEvent += (stars, reason) => Debug.Log("Battle: " + Time(BattleController.Instance()) + "star " + stars + " won (" + reason + ")");
			m_rewards.m_rewardsCollectedEvent += (oil, metal) => Debug.Log("Battle: " + Time(BattleController.Instance()) + "captured " + oil + " oil, " + metal + " metal");
			m_rewards.m_medalsCollectedEvent += (medals) => Debug.Log("Battle: " + Time(BattleController.Instance()) + "captured " + medals + " medals");
		}
		// A base with base data is named by its defender and its level plus one; otherwise the
		// place is named with its state's level.
		string against = battle.m_baseData != null ? "the base of " + battle.m_defenderName + " (level " + (battle.m_baseData.GetBaseLevel() + 1) + ")" : "the place " + battle.m_poi.name + " (level " + battle.m_poi.m_state.m_level + ")";
		// Buildings still under construction are counted with the finished ones.
		int buildings = BuildingsController.Instance().m_buildings.Count + BuildingsController.Instance().m_constructions.Count;
		Debug.Log("Battle: " + PlayerData.GetPlayerID() + " attacks " + against + ": " + buildings + " buildings, " + GarrisonInGame.GetInstances().Count + " garrisons; "
			+ PlayerData.GetTankInventory().GetTotalNumOfTanks() + " units to send; " + m_rewards.GetTotalOilAvailable() + " oil, " + m_rewards.GetTotalMetalAvailable() + " metal, "
			+ m_rewards.GetTotalMedalsAvailable() + " medals at stake for " + m_rewards.GetMedalCost() + " medals; " + AttackerSpawner.GetInstances().Count + " spawn points");
	}

	private void Units(BattleController battle)
	{
		for (; m_units < UnitsContainer.Instance().GetNumUnits(); m_units++)
		{
			GameObject unit = UnitsContainer.Instance().GetUnit(m_units);
			Debug.Log("Battle: " + Time(battle) + "spawned " + (unit.GetComponent<AttackerUnit>() != null ? "attacker " : "defender ") + Name(unit.transform) + " at " + unit.transform.position);
		}
	}

	private void Targets(BattleController battle)
	{
		foreach (BattleTargetChoice chooser in FindObjectsOfType(typeof(BattleTargetChoice)))
		{
			BattleTarget target = chooser.GetTarget();
			BattleTarget before;
			// A chooser seen before is logged when its target changes; one seen for the first time
			// is logged only if it already has a target.
			if (m_targets.TryGetValue(chooser, out before) ? before != target : target != null)
			{
				Debug.Log("Battle: " + Time(battle) + Name(chooser.transform) + " at " + chooser.transform.position + " targets " + (target != null ? Name(target.transform) : "nothing"));
			}
			m_targets[chooser] = target;
		}
	}

	// A target killed is disabled and leaves the list of targets, so the ones seen before are looked at too.
	private void Damage(BattleController battle)
	{
		foreach (BattleTarget target in BattleTarget.GetInstances())
		{
			Health health = target.GetComponent<Health>();
			if (health != null && !m_health.ContainsKey(health))
			{
				// The first sight only records the health, so damage is counted from then.
				m_health[health] = health.GetHealth();
			}
		}
		// A copy of the keys, since the loop writes to the dictionary.
		foreach (Health health in new List<Health>(m_health.Keys))
		{
			int before = m_health[health];
			// A destroyed object compares equal to null in Unity and is passed over.
			if (health == null || before == health.GetHealth())
			{
				continue;
			}
			// For example, 120 before and 90 now logs "takes 30 damage, 90/…".
			Debug.Log("Battle: " + Time(battle) + Name(health.transform) + " takes " + (before - health.GetHealth()) + " damage, " + health.GetHealth() + "/" + health.GetStartHealth() + " left"
				+ (health.IsDead() ? "; OnKilled uid " + ReplayUtils.TargetToUid(health.transform) : string.Empty));
			m_health[health] = health.GetHealth();
		}
	}

	private static string Used(BattleController battle)
	{
		string used = string.Empty;
		foreach (KeyValuePair<TankDefinition, SecureInt> entry in battle.GetUsedTanks())
		{
			// Each unit type used as "count ID", the count cast from its SecureInt.
			used += (used.Length > 0 ? ", " : string.Empty) + (int)entry.Value + " " + entry.Key.ID;
		}
		return used.Length > 0 ? used : "none";
	}

	// A unit by its uid, a building by its name in the parameter files.
	private static string Name(Transform target)
	{
		BattleTarget battleTarget = target.GetComponent<BattleTarget>();
		if (BattleTarget.IsUnitType(battleTarget.m_type))
		{
			return target.name + " uid " + UnitsContainer.Instance().GetUid(target.gameObject);
		}
		// An empty nice name leaves the object's name alone.
		return target.name + (battleTarget.m_niceName.Length > 0 ? " (" + battleTarget.m_niceName + ")" : string.Empty);
	}

	// The end of a battle sets its clock to the whole length, so what happens in the frame it ends is timed from the frame before.
	private string Time(BattleController battle)
	{
		// For example, a last unfinished frame at 41.98 s with a delta of 0.02 gives 42.00 s.
		float elapsed = battle.IsBattleFinished() ? m_elapsed + UnityEngine.Time.deltaTime : battle.GetTimeElapsed();
		// The trailing space lets callers put the text right after it.
		return elapsed.ToString("0.00") + " s ";
	}
}
