/*
 * Runs the pre-battle flow against another player's base and shows the matchup screen. There are
 * three entry points: a named target, a quick match and a regional event quick match. Each first
 * refuses to start when the player has no tanks, then submits a server transaction behind a busy
 * dialog. The completion callback records whether the target can be attacked, fills in the
 * defender's rewards, level, flag and powerup effects, and prepares the AttackEnemyBase screen and
 * BattleController. With m_pushScreen set it also fills the location labels and pushes this
 * screen; otherwise it only refreshes the attack button. While the target is immune, Update counts
 * down and queries the server again when the time runs out.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetBaseOverviewScreen : MonoBehaviour
{
	/// <summary>
	/// Its collider is enabled only while the target can be attacked, and its child label shows
	/// either the attack text or the immune countdown.
	/// </summary>
	public GameObject attackButton;

	/// <summary>
	/// Records where the current flow was started from and is returned by GetSource; the event
	/// quick match sets it to event_quickmatch.
	/// </summary>
	private string m_source = string.Empty;

	private string m_playerID;
	private int m_attackCost;
	private UILabel m_medalCostLabel;
	private UILabel m_medalLabel;
	private UILabel m_oilLabel;
	private UILabel m_metalLabel;
	private UILabel m_defenderBaseLevel;
	private UILabel m_attackerBaseLevel;
	private UILabel m_attackerLocationLabel;
	private UILabel m_defenderLocationLabel;
	private PreAttackUnitCountPanel m_attackerUnits;
	private PlayerDogTag m_defenderDogTag;

	/// <summary>
	/// Set by each transaction callback; it gates the attack button, the countdown in Update and
	/// whether cancelling sends CancelBattleLogic.
	/// </summary>
	private bool m_canBeAttacked;
	/// <summary>
	/// Seconds until the target's immunity ends, counted down in Update; only ProcessAttackData
	/// sets it again.
	/// </summary>
	private float m_immuneTime;

	/// <summary>
	/// True pushes this screen once attack data arrives, while false refreshes the screen already
	/// shown in place.
	/// </summary>
	private bool m_pushScreen;

	/// <summary>
	/// Called instead of ProcessAttackData when the server reports that the target cannot be
	/// attacked.
	/// </summary>
	private System.Action<GetAttackDataLogic> m_targetPlayerImmuneCallback;

	private void Awake()
	{
		Transform attacker = GameObjectUtils.FindChildTransform(transform, "Attacker");
		m_attackerUnits = gameObject.GetComponentInChildren<PreAttackUnitCountPanel>();

		Transform defender = GameObjectUtils.FindChildTransform(transform, "Defender");

		m_medalCostLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_MedalLoseLabel");
		m_medalLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "MedalWinLabel");
		m_oilLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "OilWinLabel");
		m_metalLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "MetalWinLabel");
		m_defenderBaseLevel = GameObjectUtils.GetChildComponent<UILabel>(defender, "CODE_BaseLevel");
		m_attackerBaseLevel = GameObjectUtils.GetChildComponent<UILabel>(attacker, "CODE_BaseLevel");
		m_attackerLocationLabel = GameObjectUtils.GetChildComponent<UILabel>(attacker, "CODE_LocationLabel");
		m_defenderLocationLabel = GameObjectUtils.GetChildComponent<UILabel>(defender, "CODE_LocationLabel");
		m_defenderDogTag = GameObjectUtils.GetChildComponent<PlayerDogTag>(transform, "DefenderPlayerInfo");
	}

	public string GetSource()
	{
		return m_source;
	}

	private void OnTransitionToScreenStarted()
	{
		m_attackerUnits.SetTanks(PlayerData.GetTankInventory());
		// The stored base level is shown plus one, so a stored 0 reads as 1.
		m_attackerBaseLevel.text = (PlayerData.GetBaseData().GetBaseLevel() + 1).ToString();
		List<PowerupData.Powerup> attackerPowerups = PlayerData.GetPowerupData().GetActivePowerups();

		BattleController.Instance().SetPowerupEffects(true, attackerPowerups);
		UpdateAttackButton();

		MusicManager.Instance().TransitionMusic("PreBattleMusic", 0.25f, 0.25f);
	}

	private bool CheckHasNoUnits()
	{
		bool hasNoUnits = PlayerData.GetTankInventory().GetTotalNumOfTanks() == 0;
		if (hasNoUnits)
		{
			// Inside the home base a plain message is shown; elsewhere the dialog offers to return
			// to base.
			if (FEScreenManager.Instance().IsScreenOnStack("CommonBase"))
			{
				MessageDialog.Show(Localization.Get("TEXT_No_Units_Text"));
			}
			else
			{
				ConfirmationScreen.ShowDialog("TEXT_Return_To_Base_No_Units_Title", "TEXT_Return_To_Base_No_Units_Text", ConfirmationScreen.ReturnToBase);
			}
		}
		return hasNoUnits;
	}

	private void OnAttackClicked()
	{
		// If the player has a shield - warn them it'll be lost
		if (PlayerData.GetPowerupData().GetPowerup(ePowerupType.SHIELD) != null)
		{
			// Confirming the dialog calls StartBattle, so the battle proceeds only after the
			// player accepts losing the shield.
			ConfirmationScreen.ShowDialog("TEXT_Are_You_Sure", "TEXT_Lose_Shield_Powerup_If_Attack", StartBattle);
		}
		else
		{
			StartBattle();
		}
	}

	void StartBattle()
	{
		// The start time is stored before the transaction is sent, and the state changes to
		// EnemyBase only in the completion callback after the busy dialog.
		BattleController.Instance().StoreBattleStartTime();

		StartBattleLogic startBattleLogic = new StartBattleLogic(m_attackCost);
		startBattleLogic.Submit();
		BusyTransactionDialog.Show(startBattleLogic, StartBattleLogicFinished);
	}

	private void StartBattleLogicFinished(TransactionLogic logic)
	{
		GameStateController.Instance().SwitchToState(GameStateController.eState.EnemyBase);
	}

	private void OnCancelClicked()
	{
		// A cancel request is sent only when the last query reported the target as attackable.
		if (m_canBeAttacked)
		{
			CancelBattleLogic cancelBattleLogic = new CancelBattleLogic();
			cancelBattleLogic.Submit();
		}

		FEScreenManager.Instance().PopScreen();
	}

	void Update()
	{
		if (!m_canBeAttacked)
		{
			// A positive remaining time drives the countdown. Once it drops below zero, the server
			// is asked again with pushScreen false, so the visible screen updates in place. The
			// time then stays negative, so this re-query fires once for each ProcessAttackData
			// call.
			if (m_immuneTime > 0.0f)
			{
				m_immuneTime -= Time.deltaTime;
				if (m_immuneTime < 0.0f)
				{
					Debug.Log("Local immune time reached 0, requerying server for player state");
					StartPreAttackFlow(m_playerID, false, "pre_battle_screen");
				}
				else
				{
					UILabel label = attackButton.GetComponentInChildren<UILabel>();
					if (label != null)
					{
						// CeilToInt rounds up, so 59.2 seconds left shows as 60.
						label.text = Localization.Get("TEXT_Player_Immune_For", m_playerID, TimeString.FormatSecondsAsTime(Mathf.CeilToInt(m_immuneTime)));
					}
				}
			}
		}
	}

	void SetOpponentName(string playerName)
	{
		m_playerID = playerName;
		// The cached summary fills the dog tag early when it is present, and the base level shows
		// a dash until SetDefenderState writes the real value.
		LiteBaseData liteBase = PlayerBaseCache.Instance().GetLiteBase(m_playerID);
		if (liteBase != null)
		{
			m_defenderDogTag.Init(m_playerID, liteBase.m_medals, liteBase.m_level);
		}
		m_defenderBaseLevel.text = "-";
	}

	public void StartPreAttackFlow(string playerName, bool pushScreen, string source)
	{
		// Uses DefaultPlayerImmuneCallback, which also covers the re-query started from Update.
		StartPreAttackFlow(playerName, pushScreen, source, DefaultPlayerImmuneCallback);
	}

	public void StartPreAttackFlow(string playerName, bool pushScreen, string source, System.Action<GetAttackDataLogic> immuneCallback)
	{
		// Returns before any state changes, so the source, push flag and callback keep their
		// previous values.
		if (CheckHasNoUnits())
			return;

		m_pushScreen = pushScreen;
		m_source = source;
		m_targetPlayerImmuneCallback = immuneCallback;

		SetOpponentName(playerName);

		// During a tutorial lesson with an opponent index set, a tutorial bot's data is fetched,
		// but the screen keeps the name passed in.
		if (TutorialController.Instance().IsInLesson() == true && TutorialController.Instance().GetCurrentOpponent() > -1)
		{
			GetTutorialBotLogic logic = new GetTutorialBotLogic(TutorialController.Instance().GetCurrentOpponent());
			logic.Submit();
			BusyTransactionDialog.Show(logic, GetTutorialAttackDataLogicFinished);
		}
		else
		{
			GetAttackDataLogic logic = new GetAttackDataLogic(m_playerID);
			logic.Submit();
			BusyTransactionDialog.Show(logic, GetAttackDataLogicFinished);
		}
	}

	/// <summary>
	/// Shows one message: a destroyed base reports its immune time, and a shielded base reports its
	/// shield time. Otherwise it reports the immune time if that is positive, or a message without
	/// a time.
	/// </summary>
	public static void DefaultPlayerImmuneCallback(GetAttackDataLogic getAttackDataLogic)
	{
		string playerID = getAttackDataLogic.GetPlayerID();

		if (getAttackDataLogic.IsDestroyed())
		{
			int immuneTimeSeconds = getAttackDataLogic.GetRemainingImmuneTime();

			MessageDialog.Show(Localization.Get("TEXT_Player_Damaged_Immune_For", playerID, TimeString.FormatSecondsAsTime(immuneTimeSeconds)));
		} 
		else if (getAttackDataLogic.HasShield())
		{
			int immuneTimeSeconds = getAttackDataLogic.GetRemainingShieldTime();

			MessageDialog.Show(Localization.Get("TEXT_Player_Has_Shield_Immune_For", playerID, TimeString.FormatSecondsAsTime(immuneTimeSeconds)));
		}
		else
		{
			int immuneTimeSeconds = getAttackDataLogic.GetRemainingImmuneTime();

			if (immuneTimeSeconds > 0)
			{
				MessageDialog.Show(Localization.Get("TEXT_Player_Immune_For", playerID, TimeString.FormatSecondsAsTime(immuneTimeSeconds)));
			}
			else
			{
				MessageDialog.Show(Localization.Get("TEXT_Player_Immune", playerID));
			}
		}
	}

	private void GetAttackDataLogicFinished(TransactionLogic logic)
	{
		GetAttackDataLogic getAttackDataLogic = (GetAttackDataLogic) logic;
		m_canBeAttacked = getAttackDataLogic.CanAttack();
		if (!m_canBeAttacked)
		{
			// The caller's callback handles the refusal, and ProcessAttackData is skipped, so the
			// labels, the screen stack and BattleController stay untouched.
			m_targetPlayerImmuneCallback(getAttackDataLogic);
		}
		else
		{
			this.ProcessAttackData(getAttackDataLogic.GetResults());
		}
	}

	private void GetTutorialAttackDataLogicFinished(TransactionLogic logic)
	{
		// Tutorial bot data is always treated as attackable.
		m_canBeAttacked = true;
		GetTutorialBotLogic getTutorialBotLogic = (GetTutorialBotLogic)logic;
		ProcessAttackData(getTutorialBotLogic.GetResults());
	}

	/// <summary>
	/// Unlike StartPreAttackFlow, the opponent is unknown until the server answers, so each
	/// callback sets the name from the results and this screen is always pushed.
	/// </summary>
	public void StartQuickMatchFlow(string source)
	{
		if (CheckHasNoUnits())
			return;

		m_pushScreen = true;
		m_source = source;

		if (TutorialController.Instance().IsInLesson() == true && TutorialController.Instance().GetCurrentOpponent() > -1)
		{
			GetTutorialBotLogic logic = new GetTutorialBotLogic(TutorialController.Instance().GetCurrentOpponent());
			logic.Submit();
			BusyTransactionDialog.Show(logic, GetTutorialBotLogicFinished);
		}
		else
		{
			GetQuickMatchOpponentLogic logic = new GetQuickMatchOpponentLogic();
			logic.Submit();
			BusyTransactionDialog.Show(logic, GetQuickMatchOpponentLogicFinished);
		}
	}

	private void GetTutorialBotLogicFinished(TransactionLogic logic)
	{
		GetTutorialBotLogic getTutorialBotLogic = (GetTutorialBotLogic) logic;
		// Null results mean no opponent was found; the player is told, and nothing else changes.
		if (getTutorialBotLogic.GetResults() == null)
		{
			MessageDialog.Show(Localization.Get("TEXT_No_Opponents"));
			return;
		}

		m_canBeAttacked = true;
		SetOpponentName(getTutorialBotLogic.GetResults().m_baseData.GetPlayerID());
		ProcessAttackData(getTutorialBotLogic.GetResults());
	}

	private void GetQuickMatchOpponentLogicFinished (TransactionLogic logic)
	{
		GetQuickMatchOpponentLogic getQuickMatchOpponentLogic = (GetQuickMatchOpponentLogic)logic;
		if (getQuickMatchOpponentLogic.GetResults() == null)
		{
			MessageDialog.Show(Localization.Get("TEXT_No_Opponents"));
			return;
		}
		
		m_canBeAttacked = true;
		SetOpponentName(getQuickMatchOpponentLogic.GetOpponentID());
		ProcessAttackData(getQuickMatchOpponentLogic.GetResults());
	}

	public void StartEventQuickMatchFlow()
	{
		if (CheckHasNoUnits())
			return;

		m_pushScreen = true;
		m_source = "event_quickmatch";

		GetRegionEventQuickMatchLogic logic = new GetRegionEventQuickMatchLogic();
		logic.Submit();
		BusyTransactionDialog.Show(logic, GetEventQuickMatchLogicFinished);
	}

	private void GetEventQuickMatchLogicFinished (TransactionLogic logic)
	{
		GetRegionEventQuickMatchLogic getQuickMatchOpponentLogic = (GetRegionEventQuickMatchLogic)logic;
		if (getQuickMatchOpponentLogic.GetResults() == null)
		{
			MessageDialog.Show(Localization.Get("TEXT_No_Opponents"));
			return;
		}
		
		m_canBeAttacked = true;
		SetOpponentName(getQuickMatchOpponentLogic.GetOpponentID());
		ProcessAttackData(getQuickMatchOpponentLogic.GetResults());
	}

	private void ProcessAttackData(GetAttackDataLogic.AttackResults results)
	{
		m_oilLabel.text = NGUIUtils.GetNiceNumber(results.m_oilAvailable);
		m_metalLabel.text = NGUIUtils.GetNiceNumber(results.m_metalAvailable);
		// The win label adds the bonus, so 20 medals with 5 bonus give +25 through GetNiceNumber.
		m_medalLabel.text = "+"+NGUIUtils.GetNiceNumber(results.m_medalsAvailable + results.m_bonusMedalsAvailable);
		// The cost is passed negated, so a cost of 15 is formatted from -15.
		m_medalCostLabel.text = NGUIUtils.GetNiceNumber(-results.m_medalCost);
		// Immune time is the server end time minus the current server time: an end of 1000 with
		// the time now 940 gives 60 seconds. A past end gives a negative value, so Update runs no
		// countdown.
		m_immuneTime = (float)(results.m_baseData.GetImmuneTime() - ServerTime.GetCurrentTimeInSeconds());
		SetDefenderState(results.m_medals, results.m_baseData.GetPointsData().GetLevel(), results.m_baseData.GetBaseLevel(), results.m_baseData.GetPowerupData());

		// The battle screen and BattleController receive the defender's base here, and the POI is
		// cleared, the reverse of what TargetPoiOverview sets up for AI targets.
		AttackEnemyBaseScreen screen = FEScreenManager.Instance().FindScreenComponent<AttackEnemyBaseScreen>("AttackEnemyBase");
		screen.Init(results.m_baseData, results);
		
		BattleController.Instance().m_defenderName = m_playerID;
		BattleController.Instance().m_baseData = results.m_baseData;
		BattleController.Instance().m_poi = null;
		
		PlayerFlag flag = GameObjectUtils.GetChildComponent<PlayerFlag>(transform, "DefenderFlag");
		Assert.Test(flag != null, "Null flag");
		if (flag != null)
		{
			flag.Init(results.m_baseData.GetRegionData().GetCountryID());
		}
		
		// A re-query refreshes only the button. A fresh flow also sets the location names, pushes
		// this screen and creates a map POI at the defender's location.
		if (!m_pushScreen)
		{
			UpdateAttackButton();
		}
		else
		{
			RegionData defenderRegionData = results.m_baseData.GetRegionData();
			SetLocationNames(defenderRegionData);
			GoToVersusScreen();
			MapController.Instance().CreatePOI(results.m_baseData.GetLocationCoords(), m_playerID, true);
		}
	}

	private void SetLocationNames(RegionData defenderRegionData)
	{
		RegionData regionData = PlayerData.GetRegionData();
		// Walks the four leaderboard levels in order and labels both sides with the first level
		// whose IDs differ. For example, if levels 0 and 1 match but level 2 differs, both labels
		// show their level-2 names. When all levels match, the city names are shown.
		for (int i = 0; i < 4; i++)
		{
			eLeaderboardLevel leaderboardLevel = (eLeaderboardLevel)i;
			if (regionData.GetLeaderboardID(leaderboardLevel) != defenderRegionData.GetLeaderboardID(leaderboardLevel))
			{
				m_attackerLocationLabel.text = regionData.GetLeaderboardName(leaderboardLevel);
				m_defenderLocationLabel.text = defenderRegionData.GetLeaderboardName(leaderboardLevel);
				return;
			}
		}

		m_attackerLocationLabel.text = regionData.GetLeaderboardName(eLeaderboardLevel.CITY);
		m_defenderLocationLabel.text = defenderRegionData.GetLeaderboardName(eLeaderboardLevel.CITY);
	}

	private void GoToVersusScreen()
	{
		FEScreenManager.Instance().PushScreen("TargetBaseOverview");
	}

	void UpdateAttackButton()
	{
		attackButton.GetComponent<Collider>().enabled = m_canBeAttacked;
		UILabel attackButtonLabel = attackButton.GetComponentInChildren<UILabel>();
		if (attackButtonLabel != null)
		{
			attackButtonLabel.text = Localization.Get((m_canBeAttacked ? "TEXT_Attack" : "TEXT_Unable_To_Attack"));
		}
	}

	private void SetDefenderState(int medals, int level, int baseLevel, PowerupData powerupData)
	{
		m_defenderDogTag.Init(m_playerID, medals, level);
		// Shown plus one, as for the attacker, so a stored 4 shows as 5.
		m_defenderBaseLevel.text = (baseLevel + 1).ToString();
		List<PowerupData.Powerup> activePowerups = powerupData.GetActivePowerups();
		// The defender side (false) gets the target's active powerups, matching the attacker side
		// set on transition.
		BattleController.Instance().SetPowerupEffects(false, activePowerups);

		AttackBaseResultsScreen attackBaseResultsScreen = FEScreenManager.Instance().FindScreenComponent<AttackBaseResultsScreen>("AttackBaseResults");
		// The results screen receives the defender's medal count now, before the battle starts.
		attackBaseResultsScreen.SetDefenderMedals(medals);
	}
}
