/*
 * Timeline event that, when fired, cross-fades every clip registered under m_refID in the assigned
 * container, starting at m_time with m_speed and m_fadeLength.
 */
using UnityEngine;

[USequencerEvent("RefAnimation/Cross Fade")]
public class USCrossFadeRefAnimationEvent : USEventBase
{
	public AnimationRefContainer	m_refContainer = null;
	public float 					m_time = 0.0f;
	public string 					m_refID = string.Empty;
	public float 					m_speed = 1.0f;
	public float					m_fadeLength = 1.0f;

	public override void FireEvent()
	{
		// m_refContainer must be assigned, or this call throws.
		m_refContainer.CrossFade( m_refID, m_time, m_speed, m_fadeLength );
	}
	
	/// <summary>
	/// All work is done in FireEvent.
	/// </summary>
	public override void ProcessEvent(float deltaTime)
	{
	}
}
