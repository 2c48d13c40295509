using System.Collections.Generic;
using UnityEngine;

// The aircraft of an airstrike: flies in along m_flyDirection and drops its bombs in a line
// centred on the target. The drop is recorded, so playback repeats it from the same point.
public class Bomber : MonoBehaviour
{
	public string m_bombPrefabName = "AirstrikeBomb";
	public string m_explosionPrefabName = "AirStrikeExplosion";
	public Vector3 m_flyDirection = Vector3.forward;
	public float m_speed = 80f;
	public float m_height = 60f;
	public float m_approachDistance = 600f;
	public float m_dropDuration = 1f;
	public int m_numBombs = 5;
	public float m_gravity = -100f;

	private TankDefinition m_definition;
	private bool m_flying;
	private bool m_armed;
	private Vector3 m_dropStart;
	private float m_dropTime;
	private float m_dropInterval;
	private int m_bombsDropped;
	private float m_flightLeft;

	public void Init(TankDefinition definition)
	{
		m_definition = definition;
	}

	public void Launch(Vector3 target)
	{
		// One bomber serves each unit type (as the replay's DropBomb finds it): a strike still flying out when the next is
		// launched has ended, and counts as its spent unit.
		if (m_flying)
		{
			AirstrikeController.Instance().BomberFinished();
		}
		Vector3 dir = m_flyDirection.normalized;
		// A bomb keeps the bomber's speed as it falls, so the middle one is released that far short
		// of the target.
		Vector3 middleRelease = target - dir * (m_speed * FallTime(m_height));
		m_dropStart = middleRelease - dir * (m_speed * m_dropDuration * 0.5f) + Vector3.up * m_height;
		transform.position = m_dropStart - dir * m_approachDistance;
		transform.rotation = Quaternion.LookRotation(dir);
		m_flying = true;
		m_armed = true;
	}

	void Update()
	{
		if (!m_flying)
		{
			return;
		}
		Vector3 dir = m_flyDirection.normalized;
		float step = m_speed * Time.deltaTime;
		Vector3 pos = transform.position + dir * step;

		if (m_armed && Vector3.Dot(pos - m_dropStart, dir) >= 0f)
		{
			m_armed = false;
			transform.position = m_dropStart;
			if (ReplayManager.Instance().Mode == ReplayManager.eMode.RECORD)
			{
				List<object> eventData = new List<object>();
				eventData.Add(m_definition);
				eventData.Add(m_dropStart);
				eventData.Add(m_dropDuration);
				ReplayManager.Instance().RecordEvent(BattleController.Instance().GetTimeElapsed(), null, "DropBomb", eventData);
			}
			if (ReplayManager.Instance().Mode != ReplayManager.eMode.PLAYBACK)
			{
				DoDropBomb(m_dropDuration);
			}
			return;
		}
		transform.position = pos;

		if (m_armed)
		{
			return;
		}
		m_dropTime += Time.deltaTime;
		while (m_bombsDropped < m_numBombs && m_dropTime >= m_bombsDropped * m_dropInterval)
		{
			DropBomb(m_bombsDropped);
			m_bombsDropped++;
		}
		m_flightLeft -= step;
		if (m_bombsDropped >= m_numBombs && m_flightLeft <= 0f)
		{
			m_flying = false;
			AirstrikeController.Instance().BomberFinished();
		}
	}

	// Starts the bomb run from where the bomber is now.
	private void DoDropBomb(float duration)
	{
		m_flying = true;
		m_armed = false;
		m_dropStart = transform.position;
		transform.rotation = Quaternion.LookRotation(m_flyDirection);
		m_dropTime = 0f;
		m_bombsDropped = 0;
		m_dropInterval = duration / Mathf.Max(m_numBombs - 1, 1);
		m_flightLeft = m_speed * duration + m_approachDistance;
	}

	// Bomb positions follow from the run's start alone, not from frame timing.
	private void DropBomb(int index)
	{
		Vector3 dir = m_flyDirection.normalized;
		Vector3 pos = m_dropStart + dir * (m_speed * m_dropInterval * index);
		GameObject prefab = Resources.Load("Missiles/" + m_bombPrefabName) as GameObject;
		GameObject bombObject = Instantiate(prefab, pos, Quaternion.LookRotation(dir)) as GameObject;
		bombObject.transform.parent = MiscObjectsContainer.Instance().transform;

		Missile bomb = bombObject.GetComponent<Missile>();
		bomb.owner = null;
		bomb.m_targetMask = LayerManager.g_defenderMask;
		bomb.m_explosionPrefabName = m_explosionPrefabName;
		bomb.clearAirstrikeMarker = (index == m_numBombs - 1);
		bomb.SetDamageStats(m_definition.m_ammo, BattleController.Instance().GetAttackerPowerupMultipliers().damage);
		Vector3 landing = pos + dir * (m_speed * FallTime(pos.y));
		landing.y = 0f;
		bomb.SetTarget(landing);
		bomb.Drop(m_gravity, dir * m_speed);
	}

	private float FallTime(float height)
	{
		return Mathf.Sqrt(2f * Mathf.Max(height, 0f) / -m_gravity);
	}
}
