using UnityEngine;

// One unit type in the research lab's list, in one of three states: AVAILABLE (its next level can be
// researched here; clicking selects it), LOCKED (a higher lab level is needed) or UNKNOWN (no
// factory makes the type yet). A "Selected" child marks the chosen one.
[RequireComponent(typeof(SimpleStateMachine))]
public class SelectResearchOnClick : MonoBehaviour
{
	private SimpleStateMachine m_state;
	private GameObject m_selected;
	private int m_labLevel;

	private void Awake()
	{
		m_state = GetComponent<SimpleStateMachine>();
		m_selected = GameObjectUtils.FindChildGameObject(transform, "Selected");
	}

	public void SetUnknown()
	{
		Deselect();
		m_state.SetState("UNKNOWN");
	}

	public void SetLocked(TankDefinition next, int labLevel)
	{
		Deselect();
		m_labLevel = labLevel;
		Show("LOCKED", next);
		UILabel lockedLabel = GameObjectUtils.GetChildComponent<UILabel>(m_state.GetStateObject("LOCKED").transform, "LockedLabel");
		if (lockedLabel != null)
		{
			// Levels count from zero and are shown from one.
			lockedLabel.text = Localization.Get("TEXT_ResearchAvailable_At_Lab_Level", labLevel + 1);
		}
	}

	public void SetAvailable(TankDefinition next)
	{
		Deselect();
		Show("AVAILABLE", next);
	}

	public void SetSelected(TankDefinition next)
	{
		SetAvailable(next);
		Select();
	}

	public void Select()
	{
		if (m_selected != null)
		{
			m_selected.SetActive(true);
		}
	}

	public void Deselect()
	{
		if (m_selected != null)
		{
			m_selected.SetActive(false);
		}
	}

	private void Show(string state, TankDefinition tank)
	{
		m_state.SetState(state);
		Transform stateObject = m_state.GetStateObject(state).transform;
		UISprite icon = GameObjectUtils.GetChildComponent<UISprite>(stateObject, "TankIcon");
		if (icon != null)
		{
			TankSpriteUtils.SetSpriteForTank(icon, tank);
		}
		UILabel nameLabel = GameObjectUtils.GetChildComponent<UILabel>(stateObject, "NameLabel");
		if (nameLabel != null)
		{
			nameLabel.text = tank.m_niceName;
		}
	}

	private void OnClick()
	{
		if (m_state.IsState("AVAILABLE"))
		{
			ResearchLabScreen screen = GameObjectUtils.FindComponentInParents<ResearchLabScreen>(transform);
			if (screen != null)
			{
				screen.OnUpgradeSelected(this);
			}
		}
		else if (m_state.IsState("LOCKED"))
		{
			MessageDialog.Show(Localization.Get("TEXT_ResearchAvailable_At_Lab_Level", m_labLevel + 1), 0f, true);
		}
	}
}
