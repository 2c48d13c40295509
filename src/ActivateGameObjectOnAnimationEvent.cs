using System.Collections.Generic;
using UnityEngine;

// Component for activating and deactivating game objects when an animation event occurs

public class ActivateGameObjectOnAnimationEvent : MonoBehaviour
{
	public List<string>	 m_eventIDs;
	public GameObject[] m_activate;
	public GameObject[] m_deactivate;

	private void OnAnimationEvent(string eventID)
	{
		if(m_eventIDs.Contains(eventID))
		{
			foreach (GameObject go in m_activate)
			{
				// Null slots in either array are skipped.
				if (go != null)
					go.SetActive(true);
			}

			// Deactivation runs after activation, so an object listed in both arrays ends up
			// inactive.
			foreach (GameObject go in m_deactivate)
			{
				if (go != null)
					go.SetActive(false);
			}
		}
	}
}
