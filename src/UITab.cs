/*
 * A tab button that asks its parent UITabGroup to select it when pressed and shows one of two
 * sprites depending on whether it is selected.
 */
using UnityEngine;

public class UITab : MonoBehaviour
{
	public UISlicedSprite m_selectedSprite;
	public UISlicedSprite m_unselectedSprite;

	private UITabGroup m_group;

	private void Awake()
	{
		m_group = GameObjectUtils.FindComponentInParents(transform, typeof(UITabGroup)) as UITabGroup;
	}
	
	private void OnPress(bool isPressed)
	{
		// Only the press-down edge selects; release is ignored.
		if (enabled && isPressed && m_group)
		{
			m_group.SelectTab(this);
		}
	}

	public void SetSelected(bool state)
	{
		if (m_selectedSprite != null)
		{
			m_selectedSprite.enabled = state;
		}

		if (m_unselectedSprite != null)
		{
			m_unselectedSprite.enabled = !state;
		}
	}
}
