using System.Collections.Generic;
using UnityEngine;

// The fallback: patrol the roads around the garrison the unit came from, or head for the middle
// of the enemy's remaining forces.
public class PathTargetGeneralLocation : PathTarget
{
	public bool m_patrolNearGarrison;
	public float m_patrolRadius = 60f;

	private Transform m_garrison;
	private bool m_hasPatrolPoint;
	private Vector3 m_patrolPoint;

	public override bool GetGoal(out Transform target, out Vector3 location)
	{
		target = null;
		if (m_patrolNearGarrison && FindGarrison())
		{
			// A new patrol point is picked once the unit is within 10 units of the last one.
			if (!m_hasPatrolPoint || (transform.position - m_patrolPoint).sqrMagnitude < 100f)
			{
				m_patrolPoint = PickPatrolPoint();
				m_hasPatrolPoint = true;
			}
			location = m_patrolPoint;
			return true;
		}

		location = Vector3.zero;
		int count = 0;
		foreach (BattleTarget battleTarget in BattleTarget.GetInstances())
		{
			if (battleTarget.m_type != BattleTarget.Type.Mine && IsEnemy(battleTarget))
			{
				location += battleTarget.transform.position;
				count++;
			}
		}
		if (count == 0)
		{
			return false;
		}
		location /= count;
		return true;
	}

	private bool FindGarrison()
	{
		if (m_garrison == null)
		{
			// Defenders spawn at their garrison, so the nearest one is theirs.
			float bestDistSq = float.MaxValue;
			foreach (GarrisonInGame garrison in GarrisonInGame.GetInstances())
			{
				float distSq = (garrison.transform.position - transform.position).sqrMagnitude;
				if (distSq < bestDistSq)
				{
					bestDistSq = distSq;
					m_garrison = garrison.transform;
				}
			}
		}
		return m_garrison != null;
	}

	private Vector3 PickPatrolPoint()
	{
		List<Vector3> points = new List<Vector3>();
		float radiusSq = m_patrolRadius * m_patrolRadius;
		foreach (NavPoint point in NavPointManager.Instance().GetPoints())
		{
			if ((point.transform.position - m_garrison.position).sqrMagnitude <= radiusSq)
			{
				points.Add(point.transform.position);
			}
		}
		return (points.Count > 0) ? points[Random.Range(0, points.Count)] : m_garrison.position;
	}
}
