/*
 * Stacks all children of this transform in a column one m_cellHeight apart, shifted by a drag
 * offset, and activates only those inside an m_numCellsOnScreen window. OnDrag only changes
 * m_offset; Update, which also runs in edit mode, re-lays every child to apply it.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIScrollableList : MonoBehaviour
{
	public float m_cellHeight = 50.0f;
	public float   m_cellWidth = 400.0f;
	public int     m_numCellsOnScreen = 5;

	private float  m_offset;    
	private Transform   mTrans;
	
	void Awake()
	{
		mTrans = transform;
	}

	void Update()
	{
		Reposition();
	}

	// Sets the offset of the grid to zero
	public void ResetOffset()
	{
		m_offset = 0f;
	}


	void Reposition()
	{
		// Cache the lowest and highest points so we don't calculate them redundantly
		float topSlot			= -m_cellHeight * m_numCellsOnScreen;
		float bottomSlot		= m_cellHeight;

		// Lay out all the items
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);

			// Apply the offset
			Vector3 position = child.localPosition;
			// With height 50, offset 0 and 5 cells on screen, children 0 to 4 land at 0 to -200,
			// inside the strict bounds -250 and 50; child 5 at -250 is deactivated.
			position.y = m_offset + m_cellHeight * -i;
			child.localPosition = position;
			child.localScale = Vector3.one;

			// Is this within the panel's bounds?
			bool isVisible = position.y > topSlot && position.y < bottomSlot;

			// Update the visibility
			if (isVisible != child.gameObject.activeSelf) 
			{
				child.gameObject.SetActive(isVisible);
			}
		}
	}

	public void OnDrag(Vector2 delta)
	{
		m_offset += delta.y;
		// With 8 children, 5 on screen and height 50, the offset can run from 0 to 150; with no
		// more children than slots the limit is 0.
		m_offset = Mathf.Clamp(m_offset, 0.0f, Mathf.Max(m_cellHeight * (mTrans.childCount - m_numCellsOnScreen), 0.0f));
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;

		Vector3 leftT = new Vector3(-m_cellWidth * 0.5f, m_cellHeight * 0.5f, 0.0f);
		Vector3 rightT = new Vector3(m_cellWidth * 0.5f, m_cellHeight * 0.5f, 0.0f);
		
		Vector3 leftB = new Vector3(-m_cellWidth * 0.5f, -m_cellHeight * (m_numCellsOnScreen - 0.5f), 0.0f);
		Vector3 rightB = new Vector3(m_cellWidth * 0.5f, -m_cellHeight * (m_numCellsOnScreen - 0.5f), 0.0f);

		leftT = transform.TransformPoint(leftT);
		rightT = transform.TransformPoint(rightT);
		leftB = transform.TransformPoint(leftB);
		rightB = transform.TransformPoint(rightB);

		Gizmos.DrawLine(leftT, rightT);
		Gizmos.DrawLine(leftB, rightB);

		Gizmos.DrawLine(leftT, leftB);
		Gizmos.DrawLine(rightT, rightB);
	}
}
