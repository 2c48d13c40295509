using UnityEngine;

// Named states, each a set of objects shown only while it is the state, and a clip played on this
// object's Animation when it is entered. An object may belong to several states.
public class GOStateMachine : MonoBehaviour
{
	[System.Serializable]
	public class State
	{
		public string m_name = string.Empty;
		public GameObject[] m_objects = new GameObject[0];
		public string m_animation = string.Empty;
	}

	public State[] m_states = new State[0];

	private string m_targetState;

	public void SetState(string stateName)
	{
		m_targetState = stateName;
		State target = null;
		foreach (State state in m_states)
		{
			if (state.m_name == stateName)
			{
				target = state;
			}
			else
			{
				Show(state, false);
			}
		}
		if (target == null)
		{
			return;
		}
		Show(target, true);
		Animation anim = GetComponent<Animation>();
		if (anim != null && !string.IsNullOrEmpty(target.m_animation))
		{
			anim.Play(target.m_animation);
		}
	}

	public bool IsTargetState(string stateName)
	{
		return m_targetState == stateName;
	}

	public void DisableAllStates()
	{
		m_targetState = null;
		foreach (State state in m_states)
		{
			Show(state, false);
		}
	}

	private static void Show(State state, bool show)
	{
		foreach (GameObject go in state.m_objects)
		{
			if (go != null)
			{
				go.SetActive(show);
			}
		}
	}
}
