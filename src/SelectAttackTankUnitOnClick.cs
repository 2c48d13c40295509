using UnityEngine;

// A unit button of the attack panel: the unit's icon and how many are left; clicking one that has units
// makes it the panel's active unit.
public class SelectAttackTankUnitOnClick : MonoBehaviour
{
	private UISprite m_icon;
	private UILabel m_countLabel;
	private GameObject m_selected;
	private TankDefinition m_tank;
	private int m_count;

	private void Awake()
	{
		m_icon = GameObjectUtils.GetChildComponent<UISprite>(transform, "TankIcon");
		m_countLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CountLabel");
		m_selected = GameObjectUtils.FindChildGameObject(transform, "Selected");
		Deselect();
	}

	public void SetTank(TankDefinition tank)
	{
		m_tank = tank;
		TankSpriteUtils.SetSpriteForTank(m_icon, tank);
	}

	public TankDefinition GetTankDefinition()
	{
		return m_tank;
	}

	public void SetCount(int count)
	{
		m_count = count;
		if (m_countLabel != null)
		{
			m_countLabel.text = count.ToString();
		}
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

	private void OnClick()
	{
		AttackTankSelectionPanelV3 panel = GameObjectUtils.FindComponentInParents<AttackTankSelectionPanelV3>(transform);
		if (panel != null && m_tank != null && m_count > 0)
		{
			panel.OnUnitSelect(this);
		}
	}
}
