/*
 * When enabled, poses the object at m_time of the named animation.
 */
using UnityEngine;

public class SetAnimationTimeOnEnable : MonoBehaviour
{
	public string m_animationName = string.Empty;
	public float m_time = 0.0f;
	public bool m_play = false;
	
	private void OnEnable ()
	{
		AnimationState animState = animation[m_animationName];
		animation.clip = animation.GetClip(m_animationName);
		animation.Play(m_animationName);
		animation.Rewind();
		animState.time = m_time;
		// Sample applies that pose at once, so it stays visible even after Stop.
		animation.Sample();
		if (!m_play)
			animation.Stop();
	}

}
