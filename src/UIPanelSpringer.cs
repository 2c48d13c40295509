using UnityEngine;

/// <summary>
/// UI script that immediately springs
/// </summary>
public class UIPanelSpringer : MonoBehaviour
{
	/// <summary>
	/// The UIPanel.
	/// </summary>
	private UIPanel m_panel;
	private UIDraggablePanel m_draggablePanel;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		m_panel = gameObject.GetComponent<UIPanel>();
		m_draggablePanel = gameObject.GetComponent<UIDraggablePanel>();
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		if((m_panel != null) && (m_draggablePanel != null))
		{
			Vector3 constraintOffset = m_panel.CalculateConstrainOffset(m_draggablePanel.bounds.min, m_draggablePanel.bounds.max);
			
			// Values below the threshold are skipped, so float noise does not move the panel.
			if (constraintOffset.magnitude > 0.001f)
			{
				transform.localPosition = transform.localPosition + constraintOffset;

				Vector4 clipRange = m_panel.clipRange;        
				// The clip range moves against the offset so the visible window stays fixed while
				// the content moves.
				clipRange.x -= constraintOffset.x;
				clipRange.y -= constraintOffset.y;
				m_panel.clipRange = clipRange;

				m_draggablePanel.UpdateScrollbars(false);
			}
		}
	}		
}
