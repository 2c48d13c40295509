using System.Collections.Generic;
using UnityEngine;

// Keeps the enemies threatening the base, so defenders can be sent after them.
[RequireComponent(typeof(TrackThreats))]
public class InformAlliesOfThreat : MonoBehaviour
{
	private static List<TeamObject> g_threats = new List<TeamObject>();

	private void Awake()
	{
		g_threats.Clear();
		// Added after the base joined its team, TrackThreats missed OnSetTeam, so it is registered
		// as a listener here instead.
		if (GetComponent<TeamObject>() != null)
		{
			ThreatController.Instance().RegisterThreatListener(GetComponent<TrackThreats>());
		}
	}

	private void OnDestroy()
	{
		g_threats.Clear();
	}

	private void OnThreatGain(TeamObject threat)
	{
		if (!g_threats.Contains(threat))
		{
			g_threats.Add(threat);
		}
	}

	private void OnThreatLost(TeamObject threat)
	{
		g_threats.Remove(threat);
	}

	public static TeamObject GetClosestThreat(Vector3 position)
	{
		g_threats.RemoveAll(threat => threat.IsDead());
		TeamObject closest = null;
		float bestDistSq = float.MaxValue;
		foreach (TeamObject threat in g_threats)
		{
			float distSq = (threat.transform.position - position).sqrMagnitude;
			if (distSq < bestDistSq)
			{
				bestDistSq = distSq;
				closest = threat;
			}
		}
		return closest;
	}
}
