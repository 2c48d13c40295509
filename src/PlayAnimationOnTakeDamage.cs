using UnityEngine;

/// <summary>
/// Restarts an animation whenever the object takes damage
/// </summary>
public class PlayAnimationOnTakeDamage : MonoBehaviour
{
	public Animation m_animation;
	public string m_animationName = string.Empty;

	private void OnTakeDamage(int damage)
	{
		// This throws if m_animationName does not name a clip on m_animation.
		AnimationState state = m_animation[m_animationName];
		state.time = 0.0f;
		m_animation.Play(m_animationName);
	}
}
