using System.Collections.Generic;
using UnityEngine;

// A garrison's tanks in battle: once attack mode starts, they are sent out one at a time while an
// attacker is within view range.
public class GarrisonInGame : TrackedObject<GarrisonInGame>
{
	public float m_viewRange;
	public float m_spawnInterval = 1.5f;

	private List<TankDefinition> m_tanks = new List<TankDefinition>();
	private bool m_attackMode;
	private float m_spawnTimer;

	public void AddToGarrison(TankDefinition tank)
	{
		m_tanks.Add(tank);
	}

	public void AddToGarrison(List<TankDefinition> tanks)
	{
		m_tanks.AddRange(tanks);
	}

	public void StartAttackMode()
	{
		m_attackMode = true;
		m_spawnTimer = 0f;
	}

	void Update()
	{
		// Playback spawns defenders from the recorded events instead.
		if (!m_attackMode || m_tanks.Count == 0 || ReplayManager.Instance().Mode == ReplayManager.eMode.PLAYBACK || BattleController.Instance().IsBattleFinished())
		{
			return;
		}
		Health health = GetComponent<Health>();
		if (health != null && health.IsDead())
		{
			return;
		}

		m_spawnTimer -= Time.deltaTime;
		if (m_spawnTimer > 0f || !IsAttackerInView())
		{
			return;
		}
		m_spawnTimer = m_spawnInterval;

		TankDefinition tank = m_tanks[0];
		m_tanks.RemoveAt(0);
		BattleController.Instance().SpawnDefender(tank, transform.position, this);
	}

	private bool IsAttackerInView()
	{
		float viewRangeSq = m_viewRange * m_viewRange;
		foreach (TeamObject unit in TrackedActiveObject<TeamObject>.GetInstances())
		{
			if (unit.m_isAttacker && !unit.IsDead() && (unit.transform.position - transform.position).sqrMagnitude <= viewRangeSq)
			{
				return true;
			}
		}
		return false;
	}
}
