/*
 * Collects ReferencedAnimation components and drives their Unity Animation clips by reference ID.
 * Each public operation scans every registered entry and acts on all whose ID list contains the
 * given ID, so one ID can control several clips at once and an unmatched ID does nothing. Play and
 * CrossFade clamp the start time to the clip length and set the speed before starting, SetTime
 * only moves the playhead, and Stop halts the whole Animation component.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationRefContainer : MonoBehaviour
{
	/// <summary>
	/// Filled only through Add, and nothing here removes entries, so an entry added twice is acted
	/// on twice.
	/// </summary>
	private List<ReferencedAnimation> m_references = new List<ReferencedAnimation>(16);

	public void Add( ReferencedAnimation referenced )
	{
		m_references.Add( referenced );
	}

	public void Play( string refID, float time, float speed )
	{
		foreach( ReferencedAnimation animation in m_references )
		{
			if( animation.m_referenceIDs.Contains(refID) )
			{
				UnityEngine.Animation anim = animation.animation;
				AnimationState state = anim[ animation.m_animationName ]; 
				// Clamping keeps the start inside the clip; for example, a time of 5 on a 3-second
				// clip starts at 3.
				state.time = Mathf.Min( time, state.length );
				state.speed = speed;
				anim.Play( animation.m_animationName );
			}
		}
	}
	
	public void SetTime( string refID, float time )
	{
		foreach( ReferencedAnimation animation in m_references )
		{
			if( animation.m_referenceIDs.Contains(refID) )
			{
				UnityEngine.Animation anim = animation.animation;
				AnimationState state = anim[ animation.m_animationName ]; 
				state.time = Mathf.Min( time, state.length );
			}
		}
	}

	public void CrossFade( string refID, float time, float speed, float fadeLength )
	{
		foreach( ReferencedAnimation animation in m_references )
		{
			if( animation.m_referenceIDs.Contains(refID) )
			{
				UnityEngine.Animation anim = animation.animation;
				AnimationState state = anim[ animation.m_animationName ]; 
				state.time = Mathf.Min( time, state.length );
				state.speed = speed;
				anim.CrossFade( animation.m_animationName, fadeLength );
			}
		}
	}
	
	public void Stop( string refID )
	{
		foreach( ReferencedAnimation animation in m_references )
		{
			if( animation.m_referenceIDs.Contains(refID) )
			{
				// Stop with no clip name stops every clip on that Animation component, not only
				// m_animationName.
				animation.animation.Stop();
			}
		}
	}
}
