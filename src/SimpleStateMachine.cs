using UnityEngine;

// Each direct child is a state, named after it; setting a state shows that child and hides the others.
// An empty name hides them all.
public class SimpleStateMachine : MonoBehaviour
{
	private string m_state = string.Empty;

	// Until a state is set, the child left shown is the state.
	private void Awake()
	{
		foreach (Transform child in transform)
		{
			if (child.gameObject.activeSelf)
			{
				m_state = child.name;
				break;
			}
		}
	}

	public void SetState(string state)
	{
		m_state = state ?? string.Empty;
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(child.name == m_state);
		}
	}

	public bool IsState(string state)
	{
		return m_state == state;
	}

	public GameObject GetStateObject(string state)
	{
		Transform child = transform.Find(state);
		return child != null ? child.gameObject : null;
	}
}
