/*
 * Shows the battle HUD and routes gameplay events into its child panels for messages, resource
 * bars and powerups. Awake registers the singleton, caches the children, remembers the original
 * parent and hides the HUD. Init activates it under a given screen and resets each child. The
 * transition handlers add and remove the star-reward subscription and put the HUD back under its
 * first parent. Update queues each time-remaining warning once per battle.
 */
using UnityEngine;

public class BattleHUDController : MonoBehaviour
{	
	private static BattleHUDController g_instance = null;

	private Transform m_parent;
	private BattleHUDMessages m_messages;
	private BattleHUDResources m_resources;
	private BattleHUDPowerups m_powerups;

	public static BattleHUDController Instance()
	{
		return g_instance;
	}
	
	// Awake
	void Awake()
	{
		// Instance() returns whichever controller ran Awake last, and null before any has.
		g_instance = this;
		
		m_messages = gameObject.GetComponentInChildren<BattleHUDMessages>();
		m_resources = gameObject.GetComponentInChildren<BattleHUDResources>();
		m_powerups = gameObject.GetComponentInChildren<BattleHUDPowerups>();
		
		m_parent = transform.parent;

		// The HUD stays hidden until Init activates it.
		gameObject.SetActive(false);
	}
	
	private void OnTransitionToScreenStarted()
	{
		// Removing before adding keeps a single subscription, even if this handler runs twice
		// without the away-transition in between.
		BattleRewardsController.Instance().m_starRewardedEvent -= OnStarCollected;
		BattleRewardsController.Instance().m_starRewardedEvent += OnStarCollected;
	}
	
	private void OnTransitionAwayFromScreenFinished()
	{
		// Hide the HUD
		gameObject.SetActive(false);
		
		// Reparent ourselves back where we started
		transform.parent = m_parent;
		
		// Unhook from event sources
		BattleRewardsController.Instance().m_starRewardedEvent -= OnStarCollected;
	}
	
	public void Init(Transform screen, bool enableResourceBars)
	{
		// Reactivate it and reparent under the new screen
		gameObject.SetActive(true);
		transform.parent = screen;
		
		// Assigning transform.parent keeps the world scale and changes the local scale, so the
		// local scale is reset here.
		transform.localScale = Vector3.one;
		
		// With resource bars off, their Init is skipped, so no totals or defender data are read.
		m_resources.gameObject.SetActive(enableResourceBars);
		
		if( enableResourceBars )
		{
			m_resources.Init();
		}
		
		m_powerups.Init();
		m_messages.Init();
		
		// Clearing these flags lets each warning appear again in the next battle.
		m_shownTimeRemaining_30 = false;
		m_shownTimeRemaining_10 = false;
	}
	
	public BattleHUDMessages Messages()
	{
		return m_messages;
	}
	
	private void OnStarCollected(int stars, BattleRewardsController.eStarReward reward)
	{
		// No star messages are shown during replay playback.
		if( ReplayManager.Instance().Mode == ReplayManager.eMode.PLAYBACK )
		{
			return;
		}
		
		m_messages.ShowStarMessage(stars, reward);
	}
	
	public void OnBattleStarted()
	{
		// Priority 10 sorts ahead of the priority-0 messages in the same HUDMessage queue.
		m_messages.ShowPrimaryMessage(Localization.Get("TEXT_Battle_Started"), priority:10, timeout:1f);
	}
	
	private bool m_shownTimeRemaining_30;
	private bool m_shownTimeRemaining_10;	
	
	void Update()
	{
		// While the battle is finished or a lesson runs, the flags stay unset, so a warning can
		// still appear once the lesson ends.
		if( BattleController.Instance().IsBattleFinished() || TutorialController.Instance().IsInLesson() )
		{
			return;
		}
		
		// Display "Time Remaining" messages
		float battleTime = BattleController.Instance().GetBattleTime();
		
		if( !m_shownTimeRemaining_30 && battleTime < 30.0f )
		{
			m_messages.ShowSecondaryMessage(Localization.Get("TEXT_X_Seconds_Remaining", 30), priority:0, timeout:4f);
			m_shownTimeRemaining_30 = true;
		}
		
		// Both checks run every frame, so a jump from 35 to 9 seconds queues both warnings in the
		// same frame.
		if( !m_shownTimeRemaining_10 && battleTime < 10.0f )
		{
			m_messages.ShowSecondaryMessage(Localization.Get("TEXT_X_Seconds_Remaining", 10), priority:0, timeout:4f);
			m_shownTimeRemaining_10 = true;
		}		
	}
}
