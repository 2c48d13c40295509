/*
 * Shows the outcome of an attack on another player's base. SetResults stores the defender, the
 * battle results and whether the base fell. It also spawns the defender's base model, records the
 * win or loss and logs an analytics event, while SetDefenderMedals supplies the defender's medal
 * count. When the screen transitions in, the stored results fill the UI data dictionary and pick
 * the Win or Defeat state and character sequence, after which animation events step the
 * GOStateMachine through the awards, stars, region-event and end states. So SetResults and
 * SetDefenderMedals must both run before the screen transitions in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AttackBaseResultsScreen : MonoBehaviour
{
	/// <summary>
	/// Delay after each star event that UpdateStars broadcasts, and after the last one before it
	/// reports that the stars are finished.
	/// </summary>
	public float m_secondsBetweenStars = 0.25f;

	/// <summary>
	/// Category handed to PlayCharacterSequenceOnTransitionIn when the base was destroyed;
	/// m_loseCharacterSequence is used in every other case.
	/// </summary>
	public string m_winCharacterSequence = string.Empty;

	public string m_loseCharacterSequence = string.Empty;

	private BaseData m_defenderBase;

	private FinishBattleLogic.Results m_results;

	private bool m_baseDestroyed;

	private int m_defenderMedalsTotal;

	private GOStateMachine m_goStateMachine;

	private Transform m_baseRootNode;

	/// <summary>
	/// Instantiated base prefab for the current defender; it is kept after the screen closes and
	/// destroyed only when SetResults spawns the next one.
	/// </summary>
	private GameObject m_baseModel;

	private GameObject m_leaderboardButton;

	/// <summary>
	/// Set on transition in when the attack earned region-event points; it makes the award and star
	/// endings go to the Events state instead of End.
	/// </summary>
	private bool m_showEventState;

	private void Awake()
	{
		// These lookups are cached here, so SetResults must not be called before Awake has run.
		m_goStateMachine = GetComponent<GOStateMachine>();
		m_baseRootNode = GameObjectUtils.FindChildTransform(base.transform, "CODE_BASE_NODE");
		m_leaderboardButton = GameObjectUtils.FindChildGameObject(base.transform, "BottomLeft");
	}

	/// <summary>
	/// Stores the battle outcome and rebuilds the base model for the defender's base level. It also
	/// commits the result to the player's battle data, so each call records the battle again.
	/// Outside tutorial lessons it also logs the attack analytics.
	/// </summary>
	public void SetResults(BaseData defenderBase, bool baseDestroyed, FinishBattleLogic.Results results)
	{
		m_defenderBase = defenderBase;
		m_results = results;
		m_baseDestroyed = baseDestroyed;
		if (m_baseModel != null)
		{
			Object.Destroy(m_baseModel);
		}
		// The level node is named LV plus the base level, for example LV3 for level 3, and it
		// matches the BASE_LV3 prefab loaded next; the node is activated because the model is
		// parented under it.
		Transform levelNode = GameObjectUtils.FindChildTransform(m_baseRootNode, "LV" + defenderBase.GetBaseLevel());
		levelNode.gameObject.SetActive(true);
		m_baseModel = GameObjectUtils.InstanitateUnderParent(levelNode, Resources.Load("Buildings/BASE/BASE_LV" + defenderBase.GetBaseLevel()) as GameObject);
		// Puts the model and all of its children on the character layer, not just the root object.
		GameObjectUtils.SetLayersRecursive(m_baseModel.transform, LayerManager.g_characterLayer);
		TargetBaseOverviewScreen targetBaseOverviewScreen = FEScreenManager.Instance().FindScreenComponent<TargetBaseOverviewScreen>("TargetBaseOverview");
		Dictionary<TankDefinition, SecureInt> usedTanks = BattleController.Instance().GetUsedTanks();
		// Sums unit counts per type, so each m_type must cast to an index from 0 to 3, matching
		// the four used_ keys below. tankTypesUsed counts dictionary entries, that is distinct
		// tank definitions, not units.
		int[] unitsUsedByType = new int[4];
		int tankTypesUsed = 0;
		foreach (KeyValuePair<TankDefinition, SecureInt> item in usedTanks)
		{
			unitsUsedByType[(int)item.Key.m_type] += item.Value;
			tankTypesUsed++;
		}
		// The leaderboard button is hidden during lessons. Otherwise it appears once the player
		// had at least 50 medals before this battle (current medals minus those just won) or has
		// made more than three attacks. For example, 60 medals with 15 won gives 45, so the button
		// shows only if the attack count is above 3.
		if (TutorialController.Instance().IsInLesson())
		{
			m_leaderboardButton.SetActive(false);
		}
		else if (PlayerData.GetMedals() - results.m_medalsWon >= 50 || PlayerData.GetBattleData().GetNumAttacks() > 3)
		{
			m_leaderboardButton.SetActive(true);
		}
		else
		{
			m_leaderboardButton.SetActive(false);
		}
		// The win and loss checks are independent: any stars count as a win and a base left
		// standing counts as a loss, so a partial win with stars calls both.
		if (m_results.m_stars > 0)
		{
			PlayerData.GetBattleData().OnBattleWin(m_defenderBase.GetPlayerID(), m_results.m_medalsWon, m_results.m_stars);
		}
		if (!m_baseDestroyed)
		{
			PlayerData.GetBattleData().OnBattleLose();
		}
		if (!TutorialController.Instance().IsInLesson())
		{
			Appirater.SetGoodTimeForInit(m_baseDestroyed);
		}
		if (!TutorialController.Instance().IsInLesson())
		{
			// new_medal_balance is read from the player's current medals, which the code elsewhere
			// treats as already including this battle's result.
			Dictionary<string, string> paramsDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
			paramsDictionary.Add("enemy_id", m_defenderBase.GetPlayerID());
			paramsDictionary.Add("enemy_dbid", m_defenderBase.GetDbID());
			paramsDictionary.Add("enemy_level", m_defenderBase.GetPointsData().GetLevel().ToString());
			paramsDictionary.Add("enemy_base_level", m_defenderBase.GetBaseLevel().ToString());
			paramsDictionary.Add("attacker_level", PlayerData.GetLevel().ToString());
			paramsDictionary.Add("attacker_base_level", PlayerData.GetBaseData().GetBaseLevel().ToString());
			paramsDictionary.Add("base_destroyed", baseDestroyed.ToString());
			paramsDictionary.Add("oil_won", results.m_oilWon.ToString());
			paramsDictionary.Add("metal_won", results.m_metalWon.ToString());
			paramsDictionary.Add("medals_won", results.m_medalsWon.ToString());
			paramsDictionary.Add("medals_lost", results.m_medalsLost.ToString());
			paramsDictionary.Add("new_medal_balance", PlayerData.GetMedals().ToString());
			paramsDictionary.Add("stars", results.m_stars.ToString());
			paramsDictionary.Add("enemy_country", m_defenderBase.GetRegionData().GetCountryID());
			paramsDictionary.Add("attacker_country", PlayerData.GetRegionData().GetCountryID());
			paramsDictionary.Add("used_tanks", unitsUsedByType[0].ToString());
			paramsDictionary.Add("used_scouts", unitsUsedByType[1].ToString());
			paramsDictionary.Add("used_artillery", unitsUsedByType[2].ToString());
			paramsDictionary.Add("used_airstrikes", unitsUsedByType[3].ToString());
			paramsDictionary.Add("battle_origin", targetBaseOverviewScreen.GetSource());
			paramsDictionary.Add("oil_available", BattleRewardsController.Instance().GetTotalOilAvailable().ToString());
			paramsDictionary.Add("metal_available", BattleRewardsController.Instance().GetTotalMetalAvailable().ToString());
			paramsDictionary.Add("medals_available", BattleRewardsController.Instance().GetTotalMedalsAvailable().ToString());
			paramsDictionary.Add("tanks_used", tankTypesUsed.ToString());
			// Adds the count of distinct definitions used to the tanks still held in inventory.
			paramsDictionary.Add("tanks", (PlayerData.GetTankInventory().GetTotalNumOfTanks() + tankTypesUsed).ToString());
			paramsDictionary.Add("timeRemaining", BattleController.Instance().GetBattleTime().ToString());
			BattleController.PowerupMultipliers attackerPowerupMultipliers = BattleController.Instance().GetAttackerPowerupMultipliers();
			paramsDictionary.Add("att_pu_speed", attackerPowerupMultipliers.speed.ToString());
			paramsDictionary.Add("att_pu_armour", attackerPowerupMultipliers.armour.ToString());
			paramsDictionary.Add("att_pu_damage", attackerPowerupMultipliers.damage.ToString());
			BattleController.PowerupMultipliers defenderPowerupMultipliers = BattleController.Instance().GetDefenderPowerupMultipliers();
			paramsDictionary.Add("def_pu_speed", defenderPowerupMultipliers.speed.ToString());
			paramsDictionary.Add("def_pu_armour", defenderPowerupMultipliers.armour.ToString());
			paramsDictionary.Add("def_pu_damage", defenderPowerupMultipliers.damage.ToString());
			paramsDictionary.Add("fps_min", FramerateTracker.Instance().GetMinFPS().ToString());
			paramsDictionary.Add("fps_max", FramerateTracker.Instance().GetMaxFPS().ToString());
			paramsDictionary.Add("fps_mean", FramerateTracker.Instance().GetAverageFPS().ToString());
			paramsDictionary.Add("manual_location_orders", BattleController.Instance().m_battleAnalytics.manualLocationOrders.ToString());
			paramsDictionary.Add("manual_target_orders", BattleController.Instance().m_battleAnalytics.manualTargetOrders.ToString());
			paramsDictionary.Add("base_destroy_time", BattleController.Instance().m_battleAnalytics.baseDestroyBattleTime.ToString());
			paramsDictionary.Add("max_attacker_damage", BattleController.Instance().m_battleAnalytics.maxDamageAttemptedAttacker.ToString());
			paramsDictionary.Add("max_defender_damage", BattleController.Instance().m_battleAnalytics.maxDamageAttemptedDefender.ToString());
			AnalyticsTracker.Instance().LogEvent("attack", paramsDictionary);
		}
	}

	/// <summary>
	/// The value is shown as the defender's starting medal total and is the base for the defender's
	/// end total, so it must be set before the screen transitions in.
	/// </summary>
	public void SetDefenderMedals(int defenderPoints)
	{
		m_defenderMedalsTotal = defenderPoints;
	}

	/// <summary>
	/// Fills the UI data dictionary from the stored results and chooses the Win or Defeat state. It
	/// reads m_baseModel and m_results, so SetResults must have run first.
	/// </summary>
	private void OnTransitionToScreenStarted()
	{
		// Only the first PlayerFlag found, including inactive ones, receives the defender's
		// country, so the model must contain at least one.
		PlayerFlag[] flags = m_baseModel.GetComponentsInChildren<PlayerFlag>(true);
		flags[0].Init(m_defenderBase.GetRegionData().GetCountryID());
		m_showEventState = false;
		UIDataDictionary dataDictionary = base.gameObject.GetComponent<UIDataDictionary>();
		RegionEventData regionEventData = PlayerData.GetRegionEventData();
		// Event scores are shown only for a running event that is not newly started and has valid
		// metadata. With two teams, the away team is whichever index the player's team is not.
		if (regionEventData.IsInEvent() && regionEventData.HasCorrectMetaData() && !regionEventData.IsInNewEvent())
		{
			RegionEventMetaData metaData = regionEventData.GetMetaData();
			int teamIndex = regionEventData.GetTeamIndex();
			int awayTeamIndex;
			if (teamIndex == 0)
			{
				awayTeamIndex = 1;
			}
			else
			{
				awayTeamIndex = 0;
			}
			// Points won combine stolen and bonus points, and start scores are rebuilt by
			// subtracting from the end scores. For example, 10 stolen plus 5 bonus with a team
			// score of 100 gives a home start of 85.
			int eventPointsWon = m_results.m_eventStolenPoints + m_results.m_eventBonusPoints;
			if (eventPointsWon > 0)
			{
				m_showEventState = true;
				TargetBaseOverviewScreen targetBaseOverviewScreen = FEScreenManager.Instance().FindScreenComponent<TargetBaseOverviewScreen>("TargetBaseOverview");
				dataDictionary.Set("event_points_won", eventPointsWon);
				dataDictionary.Set("event_name", metaData.m_eventName);
				dataDictionary.Set("away_team_name", metaData.GetTeamName(awayTeamIndex));
				dataDictionary.Set("home_team_name", metaData.GetTeamName(teamIndex));
				dataDictionary.Set("home_start_score", m_results.m_eventAttackerTeamScore - eventPointsWon);
				dataDictionary.Set("home_end_score", m_results.m_eventAttackerTeamScore);
				dataDictionary.Set("away_start_score", m_results.m_eventDefenderTeamScore - m_results.m_eventStolenPoints);
				dataDictionary.Set("away_end_score", m_results.m_eventDefenderTeamScore);
				dataDictionary.Set("home_flag", metaData.GetTeamFlag(teamIndex));
				dataDictionary.Set("away_flag", metaData.GetTeamFlag(awayTeamIndex));
				Dictionary<string, string> paramsDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
				paramsDictionary.Add("eventID", regionEventData.GetEventID());
				paramsDictionary.Add("team", regionEventData.GetTeamIndex().ToString());
				paramsDictionary.Add("points_won", eventPointsWon.ToString());
				paramsDictionary.Add("enemy_id", m_defenderBase.GetPlayerID());
				paramsDictionary.Add("enemy_dbid", m_defenderBase.GetDbID());
				paramsDictionary.Add("enemy_level", m_defenderBase.GetPointsData().GetLevel().ToString());
				paramsDictionary.Add("enemy_base_level", m_defenderBase.GetBaseLevel().ToString());
				paramsDictionary.Add("attacker_country", PlayerData.GetRegionData().GetCountryID());
				paramsDictionary.Add("enemy_country", m_defenderBase.GetRegionData().GetCountryID());
				paramsDictionary.Add("battle_origin", targetBaseOverviewScreen.GetSource());
				// Recounts units per type in the same way as SetResults, because that array is
				// local to SetResults.
				Dictionary<TankDefinition, SecureInt> usedTanks = BattleController.Instance().GetUsedTanks();
				int[] unitsUsedByType = new int[4];
				foreach (KeyValuePair<TankDefinition, SecureInt> item in usedTanks)
				{
					unitsUsedByType[(int)item.Key.m_type] += item.Value;
				}
				paramsDictionary.Add("used_tanks", unitsUsedByType[0].ToString());
				paramsDictionary.Add("used_scouts", unitsUsedByType[1].ToString());
				paramsDictionary.Add("used_artillery", unitsUsedByType[2].ToString());
				paramsDictionary.Add("used_airstrikes", unitsUsedByType[3].ToString());
				AnalyticsTracker.Instance().LogEvent("region_event_points_won", paramsDictionary);
			}
		}
		// Net medals rewind the player's current balance to its pre-battle value: with 30 won, 5
		// lost and 125 now, the start shows 100. The defender's end subtracts the same net and
		// stops at 0, so 20 minus 25 shows 0. medals_lost is negated for display.
		int netMedals = m_results.m_medalsWon - m_results.m_medalsLost;
		dataDictionary.Set("player_name", PlayerData.GetPlayerDisplayName());
		dataDictionary.Set("defender_name", m_defenderBase.GetPlayerID());
		dataDictionary.Set("defender_flag", m_defenderBase.GetRegionData().GetCountryID());
		dataDictionary.Set("medals_won", m_results.m_medalsWon);
		dataDictionary.Set("medals_lost", -m_results.m_medalsLost);
		dataDictionary.Set("oil_won", m_results.m_oilWon);
		dataDictionary.Set("metal_won", m_results.m_metalWon);
		dataDictionary.Set("local_medals_start", PlayerData.GetMedals() - netMedals);
		dataDictionary.Set("local_medals_end", PlayerData.GetMedals());
		dataDictionary.Set("defender_medals_start", m_defenderMedalsTotal);
		dataDictionary.Set("defender_medals_end", Mathf.Max(0, m_defenderMedalsTotal - netMedals));
		// Widgets are refreshed after all keys are set, including the event keys set above.
		dataDictionary.UpdateWidgets();
		// Clears any state left from an earlier showing before Win or Defeat is chosen.
		m_goStateMachine.DisableAllStates();
		if (m_baseDestroyed)
		{
			MusicManager.Instance().PlayOneShot("WinMusic", "AmbientBaseMusic");
			m_goStateMachine.SetState("Win");
		}
		else
		{
			MusicManager.Instance().PlayOneShot("LoseMusic", "AmbientBaseMusic");
			m_goStateMachine.SetState("Defeat");
		}
		// Requires a PlayCharacterSequenceOnTransitionIn on this same object; only its category is
		// assigned here.
		PlayCharacterSequenceOnTransitionIn sequencePlayer = GetComponent<PlayCharacterSequenceOnTransitionIn>();
		string sequenceCategory;
		if (m_baseDestroyed)
		{
			sequenceCategory = m_winCharacterSequence;
		}
		else
		{
			sequenceCategory = m_loseCharacterSequence;
		}
		sequencePlayer.m_sequenceCategory = sequenceCategory;
	}

	/// <summary>
	/// Drops the battle references once the screen has left; m_baseModel and m_baseDestroyed remain
	/// until the next SetResults.
	/// </summary>
	private void OnTransitionAwayFromScreenFinished()
	{
		m_defenderBase = null;
		m_results = null;
	}

	/// <summary>
	/// AwardsEnd leads to Revenged or Stars for a destroyed base, to Stars for any stars, and
	/// otherwise to Events or End. ShowStars starts the star coroutine, and StarsEnd goes to Events
	/// or End. The Revenged check asks the battle data about the defender's player ID, and only for
	/// a destroyed base.
	/// </summary>
	private void OnAnimationEvent(string eventID)
	{
		if (eventID == "AwardsEnd")
		{
			if (m_baseDestroyed)
			{
				BattleData battleData = PlayerData.GetBattleData();
				if (battleData.IsRevengeNeeded(m_defenderBase.GetPlayerID()))
				{
					m_goStateMachine.SetState("Revenged");
				}
				else
				{
					m_goStateMachine.SetState("Stars");
				}
			}
			else if (m_results.m_stars > 0)
			{
				m_goStateMachine.SetState("Stars");
			}
			else if (m_showEventState)
			{
				SetEventState();
			}
			else
			{
				m_goStateMachine.SetState("End");
				// Both routes into End also initialise the achievement notification widget on this
				// screen's transform.
				AchievementNotificationWidget.Instance().Init(base.transform);
			}
		}
		else if (eventID == "ShowStars")
		{
			StartCoroutine(UpdateStars());
		}
		else if (eventID == "StarsEnd")
		{
			if (m_showEventState)
			{
				SetEventState();
				return;
			}
			m_goStateMachine.SetState("End");
			AchievementNotificationWidget.Instance().Init(base.transform);
		}
	}

	/// <summary>
	/// A lost attack entered Defeat with the lose music playing, so earning event points switches
	/// to the win music and the Victory character sequence before the Events state is shown.
	/// </summary>
	private void SetEventState()
	{
		if (!m_baseDestroyed)
		{
			MusicManager.Instance().PlayOneShot("WinMusic", "AmbientBaseMusic");
			TanksCharacterController.Instance().CrossFadeSequence("Victory");
		}
		m_goStateMachine.SetState("Events");
	}

	/// <summary>
	/// A destroyed base takes the third star, and any other stars fill Star1 and Star2. For
	/// example, 3 stars with the base destroyed plays Star1, Star2 and Star3; 1 star without it
	/// plays Star1; 1 star with it plays only Star3. AwardStarsFinished goes to this object only,
	/// while the star events are broadcast to its children too.
	/// </summary>
	private IEnumerator UpdateStars()
	{
		int numSecondaryStars = m_results.m_stars;
		if (m_baseDestroyed)
		{
			numSecondaryStars--;
		}
		if (numSecondaryStars > 0)
		{
			base.gameObject.BroadcastMessage("OnAnimationEvent", "Star1");
			yield return new WaitForSeconds(m_secondsBetweenStars);
		}
		if (numSecondaryStars == 2)
		{
			base.gameObject.BroadcastMessage("OnAnimationEvent", "Star2");
			yield return new WaitForSeconds(m_secondsBetweenStars);
		}
		if (m_baseDestroyed)
		{
			base.gameObject.BroadcastMessage("OnAnimationEvent", "Star3");
			yield return new WaitForSeconds(m_secondsBetweenStars);
		}
		base.gameObject.SendMessage("OnAnimationEvent", "AwardStarsFinished");
	}

	private void ShowBonusRewards()
	{
	}

	/// <summary>
	/// Message targets that leave the results screen for the local base or for the world map.
	/// </summary>
	private void OnReturnToBase()
	{
		GameStateController.Instance().SwitchToState(GameStateController.eState.LocalBase);
	}

	private void OnReturnToMap()
	{
		GameStateController.Instance().SwitchToState(GameStateController.eState.Map);
	}

	private void Update()
	{
		// Pressing R asks the screen manager to transition to this same screen again by name.
		if (Input.GetKeyDown(KeyCode.R))
		{
			FEScreenManager.Instance().TransitionToNewScreen(base.gameObject.name, false);
		}
	}
}
