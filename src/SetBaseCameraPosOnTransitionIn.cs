/*
 * Places the base map camera at m_cameraPos when the transition in starts.
 */
using UnityEngine;

public class SetBaseCameraPosOnTransitionIn : MonoBehaviour
{
	public Vector3 m_cameraPos;

	private void OnTransitionToScreenStarted()
	{
		BaseMapCamera.Instance().SetPos(m_cameraPos);
	}
}
