/*
 * Sends a named message to m_target when a listed animation event arrives.
 */
using System.Collections.Generic;
using UnityEngine;

// Component for eventing SendMessage function when animation event occurs 

public class SendMessageOnAnimationEvent : MonoBehaviour
{
	public List<string> m_eventIDs;
	public string m_messageName = string.Empty;
	public GameObject m_target;

	private void Awake()
	{
	}

	private void OnAnimationEvent(string eventID)
	{
		if(m_target != null && m_eventIDs.Contains(eventID))
		{
			// DontRequireReceiver means a target with no matching method raises no error.
			m_target.SendMessage(m_messageName, SendMessageOptions.DontRequireReceiver);
		}
	}
}
