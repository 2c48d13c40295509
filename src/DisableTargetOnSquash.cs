using UnityEngine;

// A squashed unit hides its input collider so touches go to the unit on top.
public class DisableTargetOnSquash : MonoBehaviour
{
	public GameObject m_target;

	private void OnSquash()
	{
		m_target.SetActive(false);
	}

	private void OnUnsquash()
	{
		m_target.SetActive(true);
	}
}
