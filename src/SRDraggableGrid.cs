using UnityEngine;

// This script controls an NGUI grid that is limited to the basic dragging functionality,
// while controlling the scale of its items based on where they are from their original spot.
//
// Assumptions:
//	1. The grid uses the SRUIGrid.cs script so it can autoreposition when you activate/deactivate items.
//	2. The grid has a mask over it to hide the items that are outside its scope.

[ExecuteInEditMode]
public class SRDraggableGrid : MonoBehaviour
{
	/// <summary>
	/// Drags a grid along one axis, clamps it between its first and last item, and shrinks items to
	/// zero over m_distanceToScaleToZero once they leave the visible window.
	/// </summary>
	public GameObject m_previousArrow;
	public GameObject m_nextArrow;
	public int m_numVisibleIcons = 8;
	public float m_distanceToScaleToZero = 25f;
	public Vector3 m_dragScale = new Vector3(1f, 0f, 0f);
	public Vector3 m_scaleDirection = Vector3.one;

	private UIRoot m_root;
	private SRUIGrid m_grid;
	private float m_max;

	private void Awake()
	{
		m_grid = GameObjectUtils.GetComponentInChildren<SRUIGrid>(gameObject, true);
	}

	private void Start()
	{
		m_root = GameObjectUtils.FindComponentInParents<UIRoot>(transform);
	}

	/// <summary>
	/// Must run after the grid's active children change, since it recomputes the scroll limit from
	/// them.
	/// </summary>
	public void Init(int topItemIndex)
	{
		if (m_root == null)
		{
			// Start has not run yet in the editor, so it is called here to find the UIRoot.
			Start();	// Awake doesn't work in editor
		}

		// Make it so the items forward their events to us
		Collider[] itemColliders = m_grid.gameObject.GetComponentsInChildren<Collider>(true);
		foreach (Collider c in itemColliders)
		{
			if (c.GetComponent<UIForwardEvents>() == null)
			{
				UIForwardEvents forwarder = c.gameObject.AddComponent<UIForwardEvents>();
				forwarder.onDrag = true;
				forwarder.onPress = true;
				forwarder.target = gameObject;
			}
		}

		// Find the number of active children in the grid
		int numChildren = 0;
		foreach (Transform t in m_grid.transform)
		{
			if (t.gameObject.activeSelf) ++numChildren;
		}

		// Store the max offset of the grid items
		float cellSize = GetCellSize();
		// The limit is how far the hidden items reach; 12 active items, 8 visible and 60 per cell
		// give 240.
		if (numChildren > m_numVisibleIcons)
			m_max = (numChildren - m_numVisibleIcons) * cellSize;
		else
			m_max = 0f;

		// Set the grid's offset to fit topItemIndex
		if (m_grid.arrangement == SRUIGrid.Arrangement.Vertical)
			m_grid.transform.localPosition = Vector3.up * topItemIndex * cellSize;
		else
			m_grid.transform.localPosition = Vector3.left * topItemIndex * cellSize;
		// A zero move applies the clamp, the arrows and the item scales for the new position.
		OnDrag(Vector2.zero);
	}

	public float GetOffset()
	{
		if (m_grid.arrangement == SRUIGrid.Arrangement.Vertical)
			return m_grid.transform.localPosition.y;
		else
			return m_grid.transform.localPosition.x;
	}

	public float GetCellSize()
	{
		if (m_grid.arrangement == SRUIGrid.Arrangement.Vertical)
			return m_grid.cellHeight;
		else
			return m_grid.cellWidth;
	}

	private void OnDrag(Vector2 delta)
	{
		Move(delta);
	}

	public void Move(Vector2 delta)
	{
		// The threshold is a squared distance: 5% of the screen height, squared.
		FEScreenManagerInput.Instance().CancelClicksIfMovedTooFar(Screen.height * 0.05f * (Screen.height * 0.05f));

		// Screen pixels are turned into UI units, then scaled per axis so the other axis can be
		// ignored.
		delta *= m_root.pixelSizeAdjustment;
		delta.x *= m_dragScale.x;
		delta.y *= m_dragScale.y;

		Vector3 pos = m_grid.transform.localPosition + new Vector3(delta.x, delta.y, 0f);

		// Keep it within bounds
		if (m_grid.arrangement == SRUIGrid.Arrangement.Vertical)
		{
			// Vertical grids scroll toward positive y and horizontal ones toward negative x, so
			// the clamp ranges are mirrored.
			pos.y = Mathf.Clamp(pos.y, 0f, m_max);
			// The previous arrow only appears once the first item has shrunk fully.
			if (m_previousArrow != null) m_previousArrow.SetActive(pos.y > m_distanceToScaleToZero);
			if (m_nextArrow != null) m_nextArrow.SetActive(pos.y < m_max);
		}
		else
		{
			pos.x = Mathf.Clamp(pos.x, -m_max, 0f);
			if (m_previousArrow != null) m_previousArrow.SetActive(pos.x < -m_distanceToScaleToZero);
			if (m_nextArrow != null) m_nextArrow.SetActive(pos.x > -m_max);
		}
		m_grid.transform.localPosition = pos;
		
		// Reset the scale of all items
		float windowSize = GetCellSize() * (m_numVisibleIcons - 1);
		if (m_grid.arrangement == SRUIGrid.Arrangement.Vertical)
		{
			float gridTopItemOffset = m_grid.transform.localPosition.y;
			foreach (Transform t in m_grid.transform)
			{
				float itemTopOffset = t.localPosition.y + gridTopItemOffset;
				SetItemScale(t, itemTopOffset, -windowSize, 0f);
			}
		}
		else
		{
			float gridTopItemOffset = m_grid.transform.localPosition.x;
			foreach (Transform t in m_grid.transform)
			{
				float itemTopOffset = t.localPosition.x + gridTopItemOffset;
				SetItemScale(t, itemTopOffset, 0f, windowSize);
			}
		}
	}

	/// <summary>
	/// Scale falls off linearly with distance past the window; 10 units past it with 25 for zero
	/// leaves 0.6 along m_scaleDirection.
	/// </summary>
	private void SetItemScale(Transform item, float offset, float min, float max)
	{
		float scale;
		if (offset > max)
		{
			scale = Mathf.InverseLerp(m_distanceToScaleToZero, 0f, offset - max);
		}
		else if (offset < min)
		{
			scale = Mathf.InverseLerp(m_distanceToScaleToZero, 0f, min - offset);
		}
		else
		{
			item.localScale = Vector3.one;
			return;
		}

		// Items fully outside are set to zero on every axis, not only along m_scaleDirection.
		if (scale > float.Epsilon)
		{
			item.localScale = Vector3.one - m_scaleDirection * (1f - scale);
		}
		else
		{
			item.localScale = Vector3.zero;
		}
	}

	public SRUIGrid GetGrid()
	{
		return m_grid;
	}
}
