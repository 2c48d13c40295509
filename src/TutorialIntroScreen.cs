/*
 * Plays an intro animation for the tutorial and then starts the first tutorial battle. When the
 * screen transition finishes, the named clip plays from its start. Update waits until the clip
 * stops, then requests tutorial bot 0 behind a busy dialog. The callback prepares the defender
 * powerups, results screen, battle screen and BattleController, then switches to the EnemyBase
 * state without showing an overview screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialIntroScreen : MonoBehaviour
{
	public GameObject m_animationRoot;
	public string m_animationName;
	private Animation m_animation;
	private bool m_animationStarted;

	private void Awake()
	{
		if (m_animationRoot != null)
		{
			m_animation = m_animationRoot.animation;
		}
	}

	private void OnTransitionToScreenFinished()
	{
		// Without an animation or a clip name nothing starts, so Update never requests the bot.
		if (m_animation != null && !string.IsNullOrEmpty(m_animationName))
		{
			AnimationState state = m_animation[m_animationName];
			state.speed = 1.0f;
			state.time = 0.0f;
			m_animation.Play(m_animationName);
			state.speed = 1.0f;
			state.time = 0.0f;
			// Sample applies the first frame at once, so the clip's start pose is in place
			// immediately.
			m_animation.Sample();
			m_animationStarted = true;
			MusicManager.Instance().TransitionMusic("PreBattleMusic", 2f, 0.5f);
		}
	}

	private void Update()
	{
		if (m_animationStarted && !m_animation.isPlaying)
		{
			// Cleared first so that the bot request is sent only once for each play.
			m_animationStarted = false;

			GetTutorialBotLogic logic = new GetTutorialBotLogic(0);
            logic.Submit();
			BusyTransactionDialog.Show(logic, GetTutorialBotLogicFinished);
		}
	}

	private void GetTutorialBotLogicFinished (TransactionLogic logic)
	{
		GetTutorialBotLogic getTutorialBotLogic = (GetTutorialBotLogic) logic;
		// Without results it logs an error and stops, leaving the game on this screen.
		if (getTutorialBotLogic.GetResults() == null)
		{
			Debug.LogError("Ok, we're fucked then");
			return;
		}

		GetAttackDataLogic.AttackResults results = getTutorialBotLogic.GetResults();
		List<PowerupData.Powerup> activePowerups = results.m_baseData.GetPowerupData().GetActivePowerups();
		BattleController.Instance().SetPowerupEffects(false, activePowerups);

		AttackBaseResultsScreen attackBaseResultsScreen = FEScreenManager.Instance().FindScreenComponent<AttackBaseResultsScreen>("AttackBaseResults");
		attackBaseResultsScreen.SetDefenderMedals(results.m_medals);

		AttackEnemyBaseScreen screen = FEScreenManager.Instance().FindScreenComponent<AttackEnemyBaseScreen>("AttackEnemyBase");
		screen.Init(results.m_baseData, results);
		
		BattleController.Instance().m_defenderName = results.m_baseData.GetPlayerID();
		BattleController.Instance().m_baseData = results.m_baseData;
		BattleController.Instance().m_poi = null;

		PlayerFlag flag = GameObjectUtils.GetChildComponent<PlayerFlag>(transform, "DefenderFlag");
		if (flag != null)
		{
			flag.Init(results.m_baseData.GetRegionData().GetCountryID());
		}

		BattleController.Instance().StoreBattleStartTime();

		GameStateController.Instance().SwitchToState(GameStateController.eState.EnemyBase);
	}
}
