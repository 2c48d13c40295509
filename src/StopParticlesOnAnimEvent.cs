/*
 * On a listed animation event, stops the attached particle system and, if m_reset is set, sets its
 * time back to zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class StopParticlesOnAnimEvent : MonoBehaviour
{
	public bool m_reset = false;
	public List<string> m_eventIDs;

	private void OnAnimationEvent(string eventID)
	{
		if (m_eventIDs.Contains(eventID))
		{
			particleSystem.Stop();
			if (m_reset)
				particleSystem.time = 0.0f;
		}
	}
}
