using System;
using System.Collections.Generic;
using UnityEngine;

// Fires pooled missiles in an arc at the target chosen by BattleTargetChoice. The shot is timed by
// the turret's firing animation when there is one, which calls back OnLaunchMissile.
public class ProjectileWeapon : MonoBehaviour
{
	public string m_missilePrefabName = string.Empty;
	public string m_missileExplosionInAirPrefab = string.Empty;
	public float m_reloadTime = 2f;
	public float m_warmUpTime;
	public float m_gravity = -50f;
	public float m_launchHeight = 5f;

	public Func<BattleTarget, bool> m_canDamageTargetFunc;

	private AmmoDefinition m_ammo;
	private float m_damageMultiplier = 1f;
	private LayerMask m_targetMask;
	private BattleTargetChoice m_choice;
	private Health m_health;
	private float m_reloadLeft;
	private float m_warmUp;
	private bool m_stunned;
	private Vector3 m_lastTargetPos;

	public void OnSetTankDefinition(TankDefinition tankDef)
	{
		m_ammo = tankDef.m_ammo;
	}

	public void OnSetTurretDefinition(TurretDefinition turretDef)
	{
		m_ammo = turretDef.m_ammo;
	}

	private void OnSetMultipliers(BattleController.PowerupMultipliers multipliers)
	{
		m_damageMultiplier = multipliers.damage;
	}

	private void OnSetTeam(bool isAttacker)
	{
		m_targetMask = isAttacker ? LayerManager.g_defenderMask : LayerManager.g_attackerMask;
	}

	private void OnStunChange(bool stunned)
	{
		m_stunned = stunned;
	}

	// A tower's weapon settings live on its model prefab, which is merged into the building.
	private void OnCopyValuesFromBuildingModel(GameObject model)
	{
		ProjectileWeapon weapon = model.GetComponent<ProjectileWeapon>();
		if (weapon == null || weapon == this)
		{
			return;
		}
		m_missilePrefabName = weapon.m_missilePrefabName;
		m_missileExplosionInAirPrefab = weapon.m_missileExplosionInAirPrefab;
		m_reloadTime = weapon.m_reloadTime;
		m_warmUpTime = weapon.m_warmUpTime;
		m_gravity = weapon.m_gravity;
		m_launchHeight = weapon.m_launchHeight;
	}

	void Update()
	{
		if (m_choice == null)
		{
			m_choice = GetComponent<BattleTargetChoice>();
			m_health = GetComponent<Health>();
		}
		m_reloadLeft -= Time.deltaTime;

		BattleTarget target = (m_choice != null && (m_health == null || !m_health.IsDead())) ? m_choice.GetTarget() : null;
		if (target == null)
		{
			if (m_warmUp > 0f)
			{
				m_warmUp = 0f;
				SendMessage("OnStopWarmUpWeapon", SendMessageOptions.DontRequireReceiver);
			}
			return;
		}

		if (m_warmUp <= 0f)
		{
			SendMessage("OnStartWarmUpWeapon", SendMessageOptions.DontRequireReceiver);
		}
		m_warmUp = (m_warmUpTime > 0f) ? Mathf.Min(1f, m_warmUp + Time.deltaTime / m_warmUpTime) : 1f;
		SendMessage("OnWarmUpWeapon", m_warmUp, SendMessageOptions.DontRequireReceiver);
		m_lastTargetPos = target.transform.position;

		if (m_warmUp < 1f || m_reloadLeft > 0f || m_stunned || m_ammo == null)
		{
			return;
		}
		m_reloadLeft = m_reloadTime;

		TankAnimationController anim = GetComponent<TankAnimationController>();
		if (anim != null && anim.enabled && !anim.turretFireContinuous && anim.turretFiring != null && anim.turretFiring.target != null)
		{
			SendMessage("OnFireWeapon", m_reloadTime);
		}
		else
		{
			OnLaunchMissile();
		}
	}

	private void OnLaunchMissile()
	{
		// Playback launches missiles from the recorded events only.
		if (ReplayManager.Instance().Mode == ReplayManager.eMode.PLAYBACK)
		{
			return;
		}

		// A target lost during the firing animation is still shot at where it was last seen.
		BattleTarget target = (m_choice != null) ? m_choice.GetTarget() : null;
		Vector3 targetPos = (target != null) ? target.transform.position : m_lastTargetPos;

		if (ReplayManager.Instance().Mode == ReplayManager.eMode.RECORD)
		{
			List<object> eventData = new List<object>();
			eventData.Add(ReplayUtils.TargetToUid(transform));
			eventData.Add(transform.position);
			eventData.Add(transform.localEulerAngles.y);
			eventData.Add(targetPos);
			ReplayManager.Instance().RecordEvent(BattleController.Instance().GetTimeElapsed(), null, "LaunchMissile", eventData);
		}

		DoLaunchMissile(targetPos);
	}

	private void DoLaunchMissile(Vector3 targetPos)
	{
		Vector3 start = transform.position + Vector3.up * m_launchHeight;
		GameObject missileObject = GameObjectPoolController.Instance().Instantiate(m_missilePrefabName, start, Quaternion.identity);
		if (missileObject == null)
		{
			return;
		}
		missileObject.transform.parent = MiscObjectsContainer.Instance().transform;

		Missile missile = missileObject.GetComponent<Missile>();
		// Missiles are disabled when a battle ends and may come back from the pool that way.
		missile.enabled = true;
		missile.owner = GetComponent<TeamObject>();
		missile.m_canDamageTargetFunc = m_canDamageTargetFunc;
		missile.m_targetMask = m_targetMask;
		missile.m_explosionPrefabName = m_missileExplosionInAirPrefab;
		missile.SetDamageStats(m_ammo, m_damageMultiplier);
		missile.SetTarget(targetPos);

		// The launch speed upwards that lands the missile on the target after flying the
		// horizontal distance at its ground speed.
		Vector3 toTarget = targetPos - start;
		float rise = toTarget.y;
		toTarget.y = 0f;
		float flightTime = Mathf.Max(toTarget.magnitude / Mathf.Max(missile.speed, 0.01f), 0.1f);
		missile.FireInArc((rise - 0.5f * m_gravity * flightTime * flightTime) / flightTime, m_gravity);
	}
}
