/*
 * Tracks a battle object's hit points, applying scaled damage, spawn invincibility and a one-time
 * kill sequence. Damage reports the attempt, lowers health through SetHealth and broadcasts
 * OnTakeDamage, which the HUD and powerup components listen for; dropping from positive to zero or
 * below runs OnKilled. Update counts down invincibility and sends the shield messages that
 * BattleTargetHud turns into its shield icon.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary> 
/// Script component attached to a TankController.
/// Keeps track of hit points, lowers them when damaged, 
/// destroys the object when it's out of HP.
/// </summary>
public class Health : MonoBehaviour
{
	const float m_flashShieldTime = 1.0f;

	public float m_damageReceivedMultiplier = 1.0f;

	PathFinder m_pathfinder;
	int m_startHealth = 100;
	int m_health;
	Vector3 m_defaultHealthScale;
	TeamObject m_lastAttacker;

	Vector3 m_invincibilityStartPos;
	float m_invincibilityTimeLeft;

	//-------------------------------------------------------------------------
	public void OnSetTankDefinition( TankDefinition tankDef )
	{
		m_startHealth = tankDef.m_health;
		m_health = m_startHealth;
	}

	public void SetIsBuilding(int health)
	{
		m_startHealth = health;
		m_health = health;
	}

	public void OnSetMultipliers( BattleController.PowerupMultipliers powerups )
	{
		m_damageReceivedMultiplier = powerups.armour;
	}

	// Use this for initialization
	void Start()
	{
		m_pathfinder = GetComponent<PathFinder>();
	}

	/// <summary> Tell object to take damage. Damage is scaled by the received damage multiplier </summary>
	public void Damage( float amount, TeamObject source )
	{
		if (IsDead())
		{
			return;
		}

		// Non-positive damage must not heal
		if (amount <= 0)
		{
			return;
		}

		// Rounds up, so any positive hit costs at least one point; for example 10.2 with a 1.5
		// multiplier gives 15.3, applied as 16.
		int amountInt = Mathf.CeilToInt(amount * m_damageReceivedMultiplier);

		// Reported before invincibility is applied, so blocked hits still count as attempts; a
		// null source is counted as coming from the attacker.
		BattleController.Instance().DamageAttempted(amountInt, source == null || source.m_isAttacker);

		if (m_invincibilityTimeLeft > 0.0f)
		{
			// OnTakeDamage is still sent below with zero, so the HUD refreshes and shows the bar
			// even for a blocked hit.
			amountInt = 0;
		}

		m_lastAttacker = source;

		SetHealth(m_health - amountInt);

		SendMessage("OnTakeDamage", amountInt, SendMessageOptions.DontRequireReceiver);
		if (source != null)
		{
			source.SendMessage("OnCausedDamage", this.gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	public TeamObject GetLastAttacker()
	{
		return m_lastAttacker;
	}

	private void SetHealth(int health)
	{
		if (health == m_health)
		{
			return;
		}

		// Only the step from positive to non-positive fires the kill, so health already at or
		// below zero cannot trigger it again.
		bool bJustKilled = health <= 0 && m_health > 0;
		if (bJustKilled)
		{
			OnKilled();
		}

		// Runs after OnKilled, so the value set here replaces the zero that DoKilled writes and
		// may be negative.
		m_health = health;
	}

	/// <summary> Destroy tank </summary>
	private void OnKilled()
	{
		// Apply the kill unless replaying
		if (ReplayManager.Instance().Mode != ReplayManager.eMode.PLAYBACK)
		{
			// During playback health still falls, but the halt, collider, achievement and
			// OnDestroyInBattle steps are skipped here.
			DoKilled();
		}

		if (ReplayManager.Instance().Mode == ReplayManager.eMode.RECORD)
		{
			List<object> eventData = new List<object>();
			eventData.Add( ReplayUtils.TargetToUid(this.transform) );
			
			ReplayManager.Instance().RecordEvent(BattleController.Instance().GetTimeElapsed(), null, "OnKilled", eventData);
		}
	}

	private void DoKilled()
	{
		if (m_pathfinder)
		{
			m_pathfinder.AddHaltRequest(this);
		}

		Collider[] colliders = GetComponentsInChildren<Collider>();
		foreach (Collider collider in colliders)
		{
			collider.enabled = false;
		}

		PlayerData.GetAchievements().ObjectDestroyedInBattle(GetComponent<TeamObject>(), m_lastAttacker);

		SendMessage("OnDestroyInBattle", SendMessageOptions.DontRequireReceiver);

		this.gameObject.name += " (DEAD)";

		m_health = 0;
	}

	public bool IsDead()
	{
		return m_health <= 0;
	}

	public int GetHealth()
	{
		return m_health;
	}

	public int GetStartHealth()
	{
		return m_startHealth;
	}
	
	//-------------------------------------------------------------------------

	public void GiveSpawnInvincibility()
	{
		m_invincibilityTimeLeft = Tweakables.Instance().m_invincibilityTimeAfterSpawn;
		m_invincibilityStartPos = this.transform.position;
		SendMessage("OnShowShield");
	}

	void Update()
	{
		if (m_invincibilityTimeLeft > 0f)
		{
			m_invincibilityTimeLeft -= Time.deltaTime;

			// check if we've moved out of our invincibility bounds since spawning which will end our invincibility
			if (m_invincibilityTimeLeft > m_flashShieldTime)
			{
				float boundsSqrd = Tweakables.Instance().m_invincibilityDistanceAfterSpawn * Tweakables.Instance().m_invincibilityDistanceAfterSpawn;
				if ((this.transform.position - m_invincibilityStartPos).sqrMagnitude > boundsSqrd)
				{
					// Leaving the spawn area cuts the remaining time to the flash window: for
					// example 4 seconds left drops to 1, and the check below sends OnFlashShield
					// in that same frame.
					m_invincibilityTimeLeft = m_flashShieldTime;
				}
			}

			// check if we should flash
			if (m_invincibilityTimeLeft <= m_flashShieldTime && m_invincibilityTimeLeft + Time.deltaTime > m_flashShieldTime)
			{
				SendMessage("OnFlashShield");
			}

			if (m_invincibilityTimeLeft <= 0.0f)
			{
				SendMessage("OnHideShield");
			}
		}
	}
}
