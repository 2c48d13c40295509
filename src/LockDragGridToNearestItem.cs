using UnityEngine;

// This script locks a draggable grid in place to the nearest item when the user is not dragging the grid.

[RequireComponent(typeof(SRDraggableGrid))]
public class LockDragGridToNearestItem : MonoBehaviour
{
	private SRDraggableGrid m_draggableGrid;

	private void Awake()
	{
		m_draggableGrid = gameObject.GetComponent<SRDraggableGrid>();
	}

	/// <summary>
	/// While nothing is pressed, moves the grid toward the nearest whole-cell offset at no more
	/// than two cells per second.
	/// </summary>
	private void Update()
	{
		if (!Input.GetMouseButton(0))
		{
			float cellSize = m_draggableGrid.GetCellSize();
			float offset = m_draggableGrid.GetOffset();
			float itemsOffset = offset / cellSize;
			float nearestOffset = Mathf.Round(itemsOffset) * cellSize;

			if (!Mathf.Approximately(offset, nearestOffset))
			{
				float deltaMaxMagnitude = cellSize * 2f * Time.deltaTime;
				float delta = Mathf.Clamp(nearestOffset - offset, -deltaMaxMagnitude, deltaMaxMagnitude);
				// Both axes get the delta; the grid's Move scales each axis by its drag scale.
				m_draggableGrid.Move(Vector2.one * delta);
			}
		}
	}
}
