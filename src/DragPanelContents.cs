using UnityEngine;

// This script, when attached to a panel's child, will make it so the contents of the
// panel are draggable (panel will work like a scroll view).
// 
// DEPRECATED -- Replaced by simply using the DraggablePanel directly, you don't need
// this script

[ExecuteInEditMode]
public class DragPanelContents : MonoBehaviour
{
	/// <summary>
	/// Passes presses, drags and scrolls from this panel child on to a DraggablePanel.
	/// </summary>
	public DraggablePanel draggablePanel;
	[HideInInspector][SerializeField] private UIPanel panel;  // Deprecated

	/// <summary>
	/// Older scenes saved a UIPanel reference; its DraggablePanel is taken or created, then the
	/// field is cleared so this runs once.
	/// </summary>
	void Awake()
	{
		// For the sake of backwards compatibility
		if (panel != null)
		{
			if (draggablePanel == null)
			{
				draggablePanel = panel.GetComponent<DraggablePanel>();
				if (draggablePanel == null) draggablePanel = panel.gameObject.AddComponent<DraggablePanel>();
			}
			panel = null;
		}
	}

    void Start()
    {
		// Falls back to the nearest DraggablePanel above this object when none is assigned.
		if (draggablePanel == null) draggablePanel = NGUITools.FindInParents<DraggablePanel>(gameObject);
    }

	void OnPress (bool pressed)
	{
		if (enabled && NGUITools.GetActive(gameObject) && draggablePanel != null)
			draggablePanel.Press(pressed);
	}

	void OnDrag (Vector2 delta)
	{
		if (enabled && NGUITools.GetActive(gameObject) && draggablePanel != null)
			draggablePanel.Drag(delta);
	}

	void OnScroll (float delta)
	{
		if (enabled && NGUITools.GetActive(gameObject) && draggablePanel != null)
			draggablePanel.Scroll(delta);
	}
}
