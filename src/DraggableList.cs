using System;
using System.Collections.Generic;
using UnityEngine;

// A dragged row (or column) of entries drawn with a few reused buttons: copies of m_buttonTemplate
// under this object, m_spacing apart. As the list moves, a button that comes to show another entry
// is handed to the configure callback with that entry's index.
public class DraggableList : MonoBehaviour
{
	public GameObject m_buttonTemplate;
	public int m_visibleEntries = 4;
	public float m_spacing = 150f;
	public bool m_vertical;

	private List<Transform> m_buttons = new List<Transform>();
	private List<int> m_buttonIndex = new List<int>();
	private Action<Transform, int> m_configure;
	private int m_count;
	// In entries: 2.5 puts entry 2 half a spacing before the start of the view.
	private float m_offset;

	private void Awake()
	{
		if (m_buttonTemplate != null && m_buttonTemplate.transform.parent == transform)
		{
			m_buttonTemplate.SetActive(false);
		}
	}

	public void SetSourceDataCount(Action<Transform, int> configure, int count, int firstIndex = 0)
	{
		m_configure = configure;
		m_count = count;
		int needed = Mathf.Min(count, m_visibleEntries + 1);
		while (m_buttons.Count < needed && m_buttonTemplate != null)
		{
			GameObject button = GameObjectUtils.InstanitateUnderParent(transform, m_buttonTemplate);
			button.name = m_buttonTemplate.name + m_buttons.Count;
			m_buttons.Add(button.transform);
			m_buttonIndex.Add(-1);
		}
		m_offset = Mathf.Clamp(firstIndex, 0, MaxOffset());
		Layout(true);
	}

	public void ReconfigureIcons()
	{
		Layout(true);
	}

	public int GetFirstEntryIndex()
	{
		return Mathf.FloorToInt(m_offset);
	}

	// The length the shown entries take up.
	public float GetWidth()
	{
		return Mathf.Min(m_count, m_visibleEntries) * m_spacing;
	}

	private void OnDrag(Vector2 delta)
	{
		FEScreenManagerInput.Instance().CancelClicksIfMovedTooFar();
		float moved = m_vertical ? -delta.y : delta.x;
		m_offset = Mathf.Clamp(m_offset - moved / m_spacing, 0f, MaxOffset());
		Layout(false);
	}

	private float MaxOffset()
	{
		return Mathf.Max(0, m_count - m_visibleEntries);
	}

	private void Layout(bool reconfigureAll)
	{
		int first = Mathf.FloorToInt(m_offset);
		for (int i = 0; i < m_buttons.Count; i++)
		{
			int index = first + i;
			Transform button = m_buttons[i];
			bool shown = index < m_count;
			button.gameObject.SetActive(shown);
			if (!shown)
			{
				m_buttonIndex[i] = -1;
				continue;
			}
			float along = (index - m_offset) * m_spacing;
			button.localPosition = m_vertical ? new Vector3(0f, -along, 0f) : new Vector3(along, 0f, 0f);
			if (reconfigureAll || m_buttonIndex[i] != index)
			{
				m_buttonIndex[i] = index;
				m_configure(button, index);
			}
		}
	}
}
