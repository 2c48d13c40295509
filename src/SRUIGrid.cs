/*
 * Lays out this object's children as a grid of cellWidth by cellHeight cells, with rows running
 * downward in negative y. Reposition rebuilds m_items from the current children and optionally
 * sorts them. It then places each visible child and calls Refresh, which toggles the clipped and
 * window panels so they recompute. Update calls Reposition when the child count differs from
 * m_items, when repositionNow is set, or when the number of active children changes. AddItem only
 * reparents the item and sets repositionNow, so the layout happens on the next Update.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public class SRUIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public Arrangement arrangement;
	/// <summary>
	/// Cells per row (Horizontal) or per column (Vertical) before wrapping; 0 or less keeps every
	/// item on one line.
	/// </summary>
	public int maxPerLine = 0;
	/// <summary>
	/// When true, inactive children take no cell, so the layout has no gaps for them; when false
	/// they still use a slot.
	/// </summary>
	public bool hideInactive = true;
	public bool repositionNow = false;
	public bool sorted = false;
	
	private UIDraggablePanel m_dragPanel;
	private UIPanel m_uiPanelClipped;
	private UIPanel m_uiPanelWindow;
	
	/// <summary>
	/// Rebuilt from the children on every Reposition; Update compares its Count with childCount to
	/// detect children added or removed since then.
	/// </summary>
	List<Transform> m_items = new List<Transform>();
	Comparison<Transform> m_comparer = null;
	
	public bool m_centerHorizontally = false;
	
	
	/// <summary>
	/// Active-child count seen by the last Reposition; Update relayouts when the live count
	/// differs.
	/// </summary>
	int m_numActiveItems = 0;
	
	
	public static int SortByName (Transform a, Transform b) { return string.Compare(a.name, b.name); }
	
	// Use this for initialization
	void Awake() 
	{
		// are we within a drag panel?
		m_dragPanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		m_uiPanelClipped = GameObjectUtils.FindComponentInParents(transform, typeof(UIPanel)) as UIPanel;
		if (m_dragPanel)
		{
			// get the scrollbar so we can be sure to find the window panel that isn't clipped
			UIScrollBar scrollbar = m_dragPanel.verticalScrollBar ?? m_dragPanel.horizontalScrollBar;
			if (scrollbar)
				m_uiPanelWindow = GameObjectUtils.FindComponentInParents (scrollbar.transform, typeof(UIPanel)) as UIPanel;
		}
	}
	
	void Start () 
	{
		Reposition();
	}
	
	void OnEnable()
	{
		Reposition();
	}
	
	public void DestroyItems ()
	{
		// Walks from the last child down; Unity's Destroy takes effect later in the frame, so
		// childCount stays the same during the loop.
		for (int i = transform.childCount - 1; i >= 0; --i)
		{
			GameObject.Destroy(transform.GetChild(i).gameObject);
		}
	}
	
	public void SetSortFunction (Comparison<Transform> compareFunc)
	{
		m_comparer = compareFunc;
		// Turns sorting on, but nothing is relaid out until the next Reposition.
		sorted = true;
	}
	
	public void AddItem (Transform item)
	{
		Assert.Test (!m_items.Contains (item), "Item already exists in item list");
		Assert.Test (item.parent != transform, "Item already exists under list");
		
		m_items.Add (item);
		item.parent = transform;
		item.localScale = Vector3.one;
		// Resets scale and position after reparenting, so the item sits at the origin until the
		// deferred Reposition places it.
		item.localPosition = Vector3.zero;
		
		SetupDraggable (item);
		
		repositionNow = true;
	}
	
	void SetupDraggable (Transform item)
	{
		// add the draggable panel contents to the list
		if(m_dragPanel != null)
		{
			Collider[] colliders = item.gameObject.GetComponentsInChildren<Collider>(true);
			foreach(Collider collider in colliders)
			{
				// Only trigger colliders on the grid's own layer get the drag component, including
				// colliders under inactive children; an existing component is reused.
				if(collider.isTrigger && collider.gameObject.layer == gameObject.layer)
				{
					UIDragPanelContents drag = collider.gameObject.GetComponent<UIDragPanelContents>();
					if(drag == null)
						drag = collider.gameObject.AddComponent<UIDragPanelContents>();
					drag.draggablePanel = m_dragPanel;
				}
			}
		}
	}
	
	void Update ()
	{
		Transform myTransform = transform;
		
		// A mismatch means children were added or removed, so every child is hooked to the drag
		// panel again before the relayout.
		if (m_items.Count != transform.childCount)
		{
			for (int i = 0; i < myTransform.childCount; ++i)
				SetupDraggable(myTransform.GetChild (i));
			
			Reposition();
		}
		else if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
		else if (m_numActiveItems != GameObjectUtils.GetNumActiveChildren (transform))
		{
			Reposition ();
		}
	}
	
	public void Reposition ()
	{
		Transform myTransform = transform;
		
		int x = 0;
		int y = 0;
		
		m_items.Clear();
		m_numActiveItems = 0;
		for (int i = 0; i < myTransform.childCount; ++i)
		{
			Transform item = myTransform.GetChild(i);
			m_items.Add (item);
			if (item.gameObject.activeInHierarchy)
				++m_numActiveItems;
		}
		
		if (sorted) 
		{
			if (m_comparer != null)
			{
				m_items.Sort (m_comparer);
			}
			else
			{
				m_items.Sort (SortByName);
			}
		}
		
		// hack to center items
		float centerOffset = 0f;
		// Shifts the whole grid left by half the span of the first line. Example: 3 visible items,
		// cellWidth 200, maxPerLine 0 gives numActive 3 and offset (3-1)*-200/2 = -200, so x
		// becomes -200, 0, 200.
		if (m_centerHorizontally)
		{
			int numActive = 0;
			for (int i = 0, size = m_items.Count; i < size; ++i)
			{
				Transform t = m_items[i];
				if (t.gameObject.activeInHierarchy == false && hideInactive) 
					continue;
				// Stops counting at a full line; maxPerLine 4 with 6 visible items gives numActive
				// 4 and offset -300.
				if (++numActive >= maxPerLine && maxPerLine > 0) 
					break;
			}
			
			centerOffset = (numActive-1) * (-cellWidth) / 2.0f;
		}
		
		for (int i = 0, size = m_items.Count; i < size; ++i)
		{
			Transform t = m_items[i];
			
			if (t.gameObject.activeInHierarchy == false && hideInactive) 
				continue;
			
			// In Vertical mode x counts down the column and y steps right; centerOffset is added
			// to x in both modes.
			t.localPosition = arrangement == Arrangement.Horizontal ?
								new Vector3(cellWidth * x + centerOffset, -cellHeight * y, 0f) :
								new Vector3(cellWidth * y + centerOffset, -cellHeight * x, 0f);
			
			// Example: with maxPerLine 3, the fourth visible item wraps to x 0, y 1.
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
		
		// Reconfigure the drag scroll view after resetting 
		Refresh(false);
	}
	
	public void Refresh (bool resetPosition = false)
	{
		if (m_uiPanelClipped != null)
		{
			m_uiPanelClipped.enabled = false;
			m_uiPanelClipped.enabled = true;
		}
		
		// Also need to refresh the window panel, since it is used in calculating bounds
		if (m_uiPanelWindow != null)
		{
			m_uiPanelWindow.enabled = false;
			m_uiPanelWindow.enabled = true;
		}
		
		// Only an explicit reset zeroes both scroll bars and moves the drag panel back to its
		// start; Reposition passes false.
		if (m_dragPanel && resetPosition)
		{
			if (m_dragPanel.verticalScrollBar)
				m_dragPanel.verticalScrollBar.scrollValue = 0f;
			if (m_dragPanel.horizontalScrollBar)
				m_dragPanel.horizontalScrollBar.scrollValue = 0f;
			
			m_dragPanel.UpdateScrollbars (true);
			m_dragPanel.ResetPosition ();
		}
	}
}
