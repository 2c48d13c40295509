using UnityEngine;

// The battle HUD line saying what a path being drawn will order: a move or an attack, each shown by its
// own child ("MoveOrder", "AttackOrder") holding a label.
public class ManualUnitOrderDisplay : MonoBehaviour
{
	private static ManualUnitOrderDisplay g_instance = null;

	private GameObject m_moveOrder;
	private GameObject m_attackOrder;

	public static ManualUnitOrderDisplay Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
		m_moveOrder = GameObjectUtils.FindChildGameObject(transform, "MoveOrder");
		m_attackOrder = GameObjectUtils.FindChildGameObject(transform, "AttackOrder");
		HideOrder();
	}

	private void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	public void ShowMoveOrder(string text)
	{
		Show(m_moveOrder, m_attackOrder, text);
	}

	public void ShowAttackOrder(string text)
	{
		Show(m_attackOrder, m_moveOrder, text);
	}

	public void HideOrder()
	{
		Show(null, m_moveOrder, null);
		Show(null, m_attackOrder, null);
	}

	private static void Show(GameObject shown, GameObject hidden, string text)
	{
		if (hidden != null)
		{
			hidden.SetActive(false);
		}
		if (shown != null)
		{
			shown.SetActive(true);
			UILabel label = shown.GetComponentInChildren<UILabel>();
			if (label != null)
			{
				label.text = text;
			}
		}
	}
}
