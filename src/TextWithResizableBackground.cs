using UnityEngine;

// A title whose background sprite stretches to fit its text. The margin the background had around
// the text as laid out is kept for every later text. All labels below (e.g. a shadow) get the text.
public class TextWithResizableBackground : MonoBehaviour
{
	private UILabel[] m_labels;
	private UISprite m_background;
	private float m_margin;

	private void Awake()
	{
		m_labels = GetComponentsInChildren<UILabel>(true);
		m_background = GameObjectUtils.GetComponentInChildren<UISprite>(gameObject, true);
		if (m_labels.Length > 0 && m_background != null)
		{
			m_margin = m_background.transform.localScale.x - GetTextWidth();
		}
	}

	public void SetText(string text)
	{
		foreach (UILabel label in m_labels)
		{
			label.text = text;
		}
		if (m_labels.Length > 0 && m_background != null)
		{
			Vector3 scale = m_background.transform.localScale;
			scale.x = GetTextWidth() + m_margin;
			m_background.transform.localScale = scale;
		}
	}

	// The printed width measured in the background's parent space, the space of its scale.
	private float GetTextWidth()
	{
		Transform parent = m_background.transform.parent;
		float parentScale = parent != null ? parent.lossyScale.x : 1f;
		float width = m_labels[0].relativeSize.x * m_labels[0].transform.lossyScale.x;
		return parentScale != 0f ? width / parentScale : width;
	}
}
