using System;
using UnityEngine;

/// <summary>
/// Play a named "simple animation" from an Animation component to indicate the object
/// being clicked on is a UI button.
/// 
/// Set the animation to be expected (required) to play.
/// 
/// On release, reset the animation back to the 0.0 time frame before calling play again.
/// This replaces the potential for the old animation to blend with the newly played animation.
/// </summary>
public class PlayAnimationOnClick : MonoBehaviour 
{
	// Set these from the Editor
	public Animation	m_animation			= null;
	public string		m_animationName		= String.Empty;
	
	
	private void Awake()
	{
		Assert.Test(m_animation != null, "NULL ANIMATION", gameObject);
	}
	
	
	private void OnPress(bool down)
	{
		if( down == false )
		{
			// m_animationName must name a clip on m_animation.
			AnimationState animationState = m_animation[ m_animationName ];
			
			// Rewinding first makes every release restart the clip from its first frame, even
			// while it is still playing.
			animationState.time = 0;
			m_animation.Play( m_animationName );
		}
	}
}
