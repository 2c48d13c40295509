/*
 * Timeline event that logs its reference ID and then plays every clip registered under it in the
 * assigned container from m_time at m_speed, with no per-frame processing.
 */
using UnityEngine;

[USequencerEvent("RefAnimation/Start")]
public class USStartRefAnimationEvent : USEventBase
{
	public AnimationRefContainer	m_refContainer;
	public float 					m_time = 0.0f;
	public string 					m_refID = string.Empty;
	public float 					m_speed = 1.0f;

	public override void FireEvent()
	{
		Debug.Log( "FireEvent "+m_refID );
		m_refContainer.Play( m_refID, m_time, m_speed );
	}
	
	public override void ProcessEvent(float deltaTime)
	{
	}
}
