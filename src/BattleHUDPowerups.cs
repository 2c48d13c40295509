/*
 * Manages three powerup icons found by child name. Init subscribes to the powerup-used event and
 * keeps only the active powerups that apply to battles. It fills the first slots with those and
 * hides the rest. When a powerup is used, the matching populated slot plays its animation.
 * OnDisable removes the subscription that Init added.
 */
using UnityEngine;
using System.Collections.Generic;
												   
public class BattleHUDPowerups : MonoBehaviour
{	
	/// <summary>
	/// There are three slots, and Awake links each to a child named Powerup_0 to Powerup_2.
	/// </summary>
	private PowerupWidget[] m_powerups = new PowerupWidget[3];	

	private int m_numActive = 0;

	// Awake
	void Awake()
	{		
		// Hook up the widgets
		for( int i = 0; i < 3; i++ )
		{
			GameObject go = GameObjectUtils.FindChildGameObject(transform, "Powerup_"+i);
			m_powerups[i] = new PowerupWidget();
			m_powerups[i].SetGameObject(go);
		}
	}
	
	public void Init()
	{
		// Hook up event sources
		PowerupData powerupData = PlayerData.GetPowerupData();
		// This subscription is removed in OnDisable, which runs when the controller hides the HUD.
		powerupData.m_powerupUsedEvents += OnPowerupUsed;
		
		// Init UI
		List<PowerupData.Powerup> actives = powerupData.GetActivePowerups();
		// remove
		for (int i = actives.Count - 1; i >= 0; i--)
		{
			if (!PowerupData.DoesPowerupApplyToBattles(actives[i].m_powerupType))
			{
				actives.RemoveAt(i);
			}
		}
		for( int i = 0; i < actives.Count; i++ )
		{
			m_powerups[i].Init(actives[i].m_powerupType);
		}
		// With one battle powerup, slot 0 is filled and slots 1 and 2 are hidden.
		for( int i = actives.Count; i < m_powerups.Length; i++ )
		{
			m_powerups[i].Disable();
		}
		
		// OnPowerupUsed only scans this many slots, so hidden slots that keep an old type never
		// buzz.
		m_numActive = actives.Count;
	}
	
	void OnDisable()
	{
		PlayerData.GetPowerupData().m_powerupUsedEvents -= OnPowerupUsed;
	}	
	
	private void OnPowerupUsed(PowerupData.Powerup powerup)
	{
		for( int i = 0; i < m_numActive; i++ )
		{
			if( m_powerups[i].m_type == powerup.m_powerupType )
			{
				m_powerups[i].Buzz();
			}
		}
	}
	
	private class PowerupWidget
	{
		private GameObject m_gameObject;
		private Animation m_animation;
		
		/// <summary>
		/// NUM means no type has been assigned yet.
		/// </summary>
		public ePowerupType m_type = ePowerupType.NUM;

		public void SetGameObject(GameObject go)
		{
			m_gameObject = go;
			m_animation = go.GetComponentInChildren<Animation>();	
		}
		
		public void Init(ePowerupType type)
		{
			m_gameObject.SetActive(true);			
			m_type = type;
			
			UISprite predefinedFrame = GameObjectUtils.GetComponentInChildren<UISprite>(m_gameObject, true);
			TankSpriteUtils.SetSpriteForPowerup(predefinedFrame, m_type);
		}
		
		public void Disable()
		{
			m_gameObject.SetActive(false);
		}
		
		public void Buzz()
		{
			m_animation.Play();
		}
	}
}
