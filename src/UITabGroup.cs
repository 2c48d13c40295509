/*
 * Keeps one of its child UITab components selected, choosing the leftmost on enable and any
 * pressed tab afterwards.
 */
using UnityEngine;

public class UITabGroup : MonoBehaviour
{
	private UITab[] m_tabs;

	private void Awake()
	{
		// Collected once, leaving out tabs added later or inactive at that point.
		m_tabs = GetComponentsInChildren<UITab>();
	}

	private void OnEnable()
	{
		if (m_tabs != null)
		{
			// Select the tab that's furthest on the left. (This assumes everything at one y pos)
			int leftmostIndex = 0;
			float leftmostX = float.MaxValue;
			
			for (int i = 0; i < m_tabs.Length; ++i)
			{
				float tabX = m_tabs[i].transform.position.x;
				// The strict comparison means that on equal x the earlier tab in the array wins.
				if (tabX < leftmostX)
				{
					leftmostX = tabX;
					leftmostIndex = i;
				}
			}

			SelectTab(m_tabs[leftmostIndex]);
		}
	}

	public void SelectTab(UITab selectedTab)
	{
		if (selectedTab != null)
		{
			if (m_tabs != null)
			{
				foreach (UITab tab in m_tabs)
				{
					if (tab != selectedTab)
					{
						tab.SetSelected(false);
					}
				}
			}

			selectedTab.SetSelected(true);
		}
	}
}
