/*
 * Tracks which ranged threats each opposing listener is inside: attacker threats against defender
 * listeners, and defender threats against attacker listeners. Each Update compares squared
 * distances with each threat's squared range and calls GainThreat or LoseThreat on a TrackThreats
 * listener only when its in-range state changes. Each threat's threatened list serves as the
 * memory of the previous frame. The static total adds up the real time spent in Update.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThreatController : MonoBehaviour
{
	public static float total = 0;
	
	private class Threat
	{
		public Transform transform;
		public TeamObject teamObject;
		public float rangeSq;
		/// <summary>
		/// Listeners currently inside this threat's range; used to detect state changes and to
		/// notify listeners when the threat is unregistered.
		/// </summary>
		public List<TrackThreats> threatened = new List<TrackThreats>();
	}
	
	private List<Threat> m_attackerThreats = new List<Threat>();
	private List<TrackThreats> m_attackerListeners = new List<TrackThreats>();
	
	private List<Threat> m_defenderThreats = new List<Threat>();
	private List<TrackThreats> m_defenderListeners = new List<TrackThreats>();
	
	static ThreatController g_instance = null;
	public static ThreatController Instance()
	{
		return g_instance;	
	}
	
	void Awake()
	{
		g_instance = this;
	}
	
	private void Update()
	{
		float t0 = Time.realtimeSinceStartup;
		
		// If we have a lot of range circles this is slow. Including the first Process...
		ProcessThreats(m_attackerThreats, m_defenderListeners);
		ProcessThreats(m_defenderThreats, m_attackerListeners);
		
		total += Time.realtimeSinceStartup - t0;
	}
	
	private void ProcessThreats(List<Threat> threats, List<TrackThreats> listeners)
	{
		for(int i=0;i<threats.Count;i++)
		{
			Threat t = threats[i];
			
			for(int j=0;j<listeners.Count;j++)
			{
				TrackThreats tt = listeners[j];
				
				// The squared comparison avoids a square root; a listener exactly on the range
				// boundary counts as out of range.
				bool inRange = (t.transform.position - tt.transform.position).sqrMagnitude < t.rangeSq;
				if(inRange != t.threatened.Contains(tt))
				{
					if(inRange)
					{
						t.threatened.Add(tt);
						tt.GainThreat(t.teamObject);
					}
					else
					{
						t.threatened.Remove(tt);
						tt.LoseThreat(t.teamObject);
					}
				}
			}
		}
	}
	
	public void RegisterThreat(RangedThreat threatObject, float range)
	{
		TeamObject teamObject = threatObject.GetComponent<TeamObject>();
		Threat t = new Threat();
		t.teamObject = teamObject;
		t.rangeSq = range * range;
		t.transform = threatObject.transform;
		
		List<Threat> list = teamObject.m_isAttacker ? m_attackerThreats : m_defenderThreats;
		list.Add(t);
	}
	
	public void UnRegisterThreat(RangedThreat threatObject)
	{
		TeamObject teamObject = threatObject.GetComponent<TeamObject>();
		
		List<Threat> threats = teamObject.m_isAttacker ? m_attackerThreats : m_defenderThreats;
		Threat t = threats.Find(a=>a.teamObject == teamObject);
		if(t == null)
			return;	
		// Every listener still inside the range is told the threat is gone before the entry is
		// removed.
		foreach(TrackThreats tt in t.threatened)
		{
			tt.LoseThreat(t.teamObject);
		}
		threats.Remove(t);
	}
	
	public void RegisterThreatListener(TrackThreats listener)
	{
		bool isAttacker = listener.GetComponent<TeamObject>().m_isAttacker;
		List<TrackThreats> list = isAttacker ? m_attackerListeners : m_defenderListeners;
		list.Add(listener);
	}
	
	public void UnRegisterThreatListener(TrackThreats listener)
	{
		bool isAttacker = listener.GetComponent<TeamObject>().m_isAttacker;
		// Get threat list opposite to this one
		List<Threat> threats = isAttacker ? m_defenderThreats : m_attackerThreats;
		
		// Get this listener's list
		List<TrackThreats> listeners = isAttacker ? m_attackerListeners : m_defenderListeners;
		listeners.Remove(listener);
		
		// Search the threats and remove this listener
		foreach(Threat t in threats)
		{
			// Removing the listener from every threatened list means a later UnRegisterThreat will
			// not call LoseThreat on a listener that has left.
			t.threatened.Remove(listener);
		}
	}
	
}
