using System.Collections.Generic;
using UnityEngine;

// Remembers the road points near a battle building (the nearest point of every road and the roads'
// ends), so units can be sent to a spot on the road from which it is in range.
public class CachePointsOnGraph : MonoBehaviour
{
	private List<Vector3> m_points;

	// The road point within range of this building that is nearest to from; when no road point is
	// in range, the road point nearest the building.
	public Vector3 GetTargetPointOnRoad(Vector3 from, float range)
	{
		if (m_points == null)
		{
			CachePoints();
		}
		Vector3 pos = transform.position;
		float rangeSq = range * range;
		Vector3 best = pos;
		float bestFromSq = float.MaxValue;
		Vector3 nearest = pos;
		float nearestSq = float.MaxValue;
		foreach (Vector3 point in m_points)
		{
			float toBuildingSq = (point - pos).sqrMagnitude;
			float fromSq = (point - from).sqrMagnitude;
			if (toBuildingSq <= rangeSq && fromSq < bestFromSq)
			{
				bestFromSq = fromSq;
				best = point;
			}
			if (toBuildingSq < nearestSq)
			{
				nearestSq = toBuildingSq;
				nearest = point;
			}
		}
		return (bestFromSq < float.MaxValue) ? best : nearest;
	}

	private void CachePoints()
	{
		m_points = new List<Vector3>();
		Vector3 pos = transform.position;
		foreach (NavPointManager.Connection connection in NavPointManager.Instance().GetGoodConnections())
		{
			m_points.Add(NavPointUtils.GetClosestPointOnConnection(pos, connection));
			m_points.Add(connection.a.transform.position);
			m_points.Add(connection.b.transform.position);
		}
	}
}
