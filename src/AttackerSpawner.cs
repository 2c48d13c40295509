using System.Collections.Generic;
using UnityEngine;

// A point where the attacker brings units in. Holding it down spawns the selected unit type, one
// every m_spawnInterval seconds, once no attacker is left standing on the point.
public class AttackerSpawner : TrackedObject<AttackerSpawner>
{
	public float m_spawnInterval = 0.5f;

	private bool m_available;
	private bool m_pressed;
	private float m_spawnTimer;
	private float m_clearance;
	private List<TeamObject> m_overlapping = new List<TeamObject>();

	public void SetAvailable(bool available)
	{
		m_available = available;
		m_pressed &= available;
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(available);
		}
	}

	private void OnSetTankDefinition(TankDefinition tankDef)
	{
		m_clearance = tankDef.m_unitRadius;
	}

	private void OnPress(bool pressed)
	{
		m_pressed = pressed && m_available;
		if (m_pressed)
		{
			m_spawnTimer = 0f;
		}
	}

	private void OnBattleEnd()
	{
		SetAvailable(false);
	}

	void Update()
	{
		UpdateOverlaps();

		m_spawnTimer -= Time.deltaTime;
		if (!m_pressed || !m_available || m_spawnTimer > 0f || m_overlapping.Count > 0)
		{
			return;
		}
		m_spawnTimer = m_spawnInterval;
		BattleController.Instance().SpawnAttacker(transform.position);
	}

	// Units on the point are told so, and stop to fight only once they have left it.
	private void UpdateOverlaps()
	{
		for (int i = m_overlapping.Count - 1; i >= 0; i--)
		{
			TeamObject unit = m_overlapping[i];
			if (unit.IsDead() || !IsOnPoint(unit))
			{
				m_overlapping.RemoveAt(i);
				if (unit != null)
				{
					unit.SendMessage("OnOverlapSpawn", false, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		foreach (TeamObject unit in TrackedActiveObject<TeamObject>.GetInstances())
		{
			if (unit.m_isAttacker && !unit.IsDead() && !m_overlapping.Contains(unit) && IsOnPoint(unit))
			{
				m_overlapping.Add(unit);
				unit.SendMessage("OnOverlapSpawn", true, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	private bool IsOnPoint(TeamObject unit)
	{
		float reach = unit.radius + m_clearance;
		return (unit.transform.position - transform.position).sqrMagnitude < reach * reach;
	}
}
