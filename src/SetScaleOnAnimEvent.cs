using System.Collections.Generic;
using UnityEngine;

// Component for setting the transform's local scale when an animation event occurs

public class SetScaleOnAnimEvent : MonoBehaviour
{
	public List<string> m_eventIDs;
	public Vector3 m_scale = Vector3.zero;

	private void OnAnimationEvent(string eventID)
	{
		if(m_eventIDs.Contains(eventID))
		{
			// The default m_scale is zero, so an unset inspector value collapses the object to
			// nothing.
			transform.localScale = m_scale;
		}
	}
}
