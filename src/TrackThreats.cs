/*
 * Holds the set of threats reported by ThreatController through GainThreat and LoseThreat, and
 * re-sends each change as a message on this object. It registers with ThreatController once the
 * team is set and unregisters on battle destruction and on OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrackThreats : MonoBehaviour
{
	private List<TeamObject> m_threats = new List<TeamObject>();

	public void GainThreat(TeamObject threat)
	{
		// There is no duplicate check, and Remove in LoseThreat removes only one occurrence.
		m_threats.Add(threat);
		SendMessage("OnThreatGain", threat, SendMessageOptions.DontRequireReceiver);
	}

	public void LoseThreat(TeamObject threat)
	{
		m_threats.Remove(threat);
		SendMessage("OnThreatLost", threat, SendMessageOptions.DontRequireReceiver);
	}

	public bool IsThreat(TeamObject threat)
	{
		return m_threats.Contains(threat);
	}

	private void OnSetTeam(bool isAttacker)
	{
		ThreatController.Instance().RegisterThreatListener(this);
	}

	private void OnDestroyInBattle()
	{
		ThreatController.Instance().UnRegisterThreatListener(this);
	}

	private void OnDestroy()
	{
		ThreatController.Instance().UnRegisterThreatListener(this);
	}
}
