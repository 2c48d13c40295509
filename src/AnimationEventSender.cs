using UnityEngine;

// Put on an animated object whose clips raise events: an event calling SendAnimationEvent(id) is passed
// on as OnAnimationEvent(id) to m_root and everything below it (this object when there is no root).
public class AnimationEventSender : MonoBehaviour
{
	public GameObject m_root;

	private void SendAnimationEvent(string eventID)
	{
		GameObject target = m_root != null ? m_root : gameObject;
		target.BroadcastMessage("OnAnimationEvent", eventID, SendMessageOptions.DontRequireReceiver);
	}
}
