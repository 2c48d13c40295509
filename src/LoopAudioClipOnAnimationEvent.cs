/*
 * Starts a looped audio proxy on a start event and removes it on a stop event or on disable,
 * holding its ID in m_proxyID.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoopAudioClipOnAnimationEvent : MonoBehaviour
{
	public List<string> m_startEventIDs;
	public List<string> m_stopEventIDs;
	public string m_ID;
	public Transform m_source;

	int m_proxyID = -1;

	private void OnDisable()
	{
		if (m_proxyID != -1 && AudioManager2D.Instance() != null)
		{
			AudioManager2D.Instance().RemoveSource(m_proxyID);
			m_proxyID = -1;
		}
	}

	private void OnAnimationEvent(string eventID)
	{
		// -1 means no proxy is held: start events count only then, and stop events only otherwise.
		if (m_proxyID == -1)
		{
			if (m_startEventIDs.Contains(eventID))
			{
				m_proxyID = AudioManager2D.Instance().CreateSource(m_ID, m_source, true);
			}
		}
		else
		{
			if (m_stopEventIDs.Contains(eventID))
			{
				AudioManager2D.Instance().RemoveSource(m_proxyID);
				m_proxyID = -1;
			}
		}
	}
}
