/*
 * Keeps a list of enemies that have recently hit this unit. Each enemy stays in the list for
 * ATTACKER_TIMEOUT seconds after its last hit, or until it dies. OnTakeDamage feeds the list
 * through AddAttacker, and Update counts down the timeouts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TrackRecentAttackers : MonoBehaviour
{
	private const float ATTACKER_TIMEOUT = 10f;

	private Health m_health;

	private List<TeamObject> m_attackers = new List<TeamObject>();

	private float m_rangeSq;

	private TeamObject m_teamObject;

	private Dictionary<TeamObject, float> m_timeout = new Dictionary<TeamObject, float>();

	private void Start()
	{
		m_health = GetComponent<Health>();
		m_teamObject = GetComponent<TeamObject>();
	}

	private void OnTakeDamage(int amount)
	{
		AddAttacker(m_health.GetLastAttacker());
	}

	public void AddAttacker(TeamObject attacker)
	{
		// An attacker is recorded only if it is on the other team, alive, and within 1.2 × weapon
		// range; for range 10 that is 12, or 144 squared.
		if (!(attacker == null) && attacker.m_isAttacker != m_teamObject.m_isAttacker && !attacker.IsDead() && !((attacker.transform.position - base.transform.position).sqrMagnitude > m_rangeSq))
		{
			// Every hit restarts the 10 s timer, while the Contains check keeps each attacker in
			// the list only once.
			m_timeout[attacker] = ATTACKER_TIMEOUT;
			if (!m_attackers.Contains(attacker))
			{
				m_attackers.Add(attacker);
			}
		}
	}

	private void Update()
	{
		foreach (TeamObject attacker in m_attackers)
		{
			m_timeout[attacker] -= Time.deltaTime;
		}
		m_attackers.RemoveAll((TeamObject a) => m_timeout[a] < 0f);
		m_attackers.RemoveAll((TeamObject a) => a.IsDead());
	}

	private void OnSetTankDefinition(TankDefinition tankDef)
	{
		m_rangeSq = tankDef.m_range * 1.2f;
		m_rangeSq *= m_rangeSq;
	}

	public bool IsAttacker(TeamObject teamObject)
	{
		return m_attackers.Contains(teamObject);
	}

	public TeamObject GetAttacker()
	{
		// Returns the earliest-added attacker still in the list, or null if the list is empty.
		return (m_attackers.Count <= 0) ? null : m_attackers[0];
	}
}
