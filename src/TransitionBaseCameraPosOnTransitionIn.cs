/*
 * Once the transition in finishes, starts a BaseMapCamera transition to m_cameraPos at m_speed.
 */
using UnityEngine;

public class TransitionBaseCameraPosOnTransitionIn : MonoBehaviour
{
	public Vector3 m_cameraPos;

	public float m_speed = 0.5f;

	private void OnTransitionToScreenFinished()
	{
		BaseMapCamera.Instance().TransitionTo(m_cameraPos, m_speed, false);
	}
}
