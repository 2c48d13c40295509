// Stand-in for NGUI's UIDraggablePanel: scrolls the widgets of a clipped panel and keeps its scroll bars in
// step with where they lie against the clipped area.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public UIScrollBar horizontalScrollBar;
	public UIScrollBar verticalScrollBar;

	// The widgets below, in this panel's space.
	public Bounds bounds
	{
		get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); }
	}

	public void UpdateScrollbars(bool recalculateBounds)
	{
		UIPanel panel = GetComponent<UIPanel>();
		if (panel == null)
			return;
		Bounds b = bounds;
		Vector4 clip = panel.clipRange;
		if (horizontalScrollBar != null && clip.z > 0f)
			SetBar(horizontalScrollBar, b.max.x - b.min.x, clip.z, (clip.x - clip.z * 0.5f) - b.min.x);
		if (verticalScrollBar != null && clip.w > 0f)
			SetBar(verticalScrollBar, b.max.y - b.min.y, clip.w, b.max.y - (clip.y + clip.w * 0.5f));
	}

	// The bar is the seen share of the contents; its value how far the view has moved from their start (left,
	// or top) over the distance it can move.
	static void SetBar(UIScrollBar bar, float contentSize, float viewSize, float moved)
	{
		bar.barSize = contentSize > 0f ? viewSize / contentSize : 1f;
		float travel = contentSize - viewSize;
		bar.scrollValue = travel > 0f ? moved / travel : 0f;
	}

	// Brings the contents' top (or left) to the clipped area's on each axis where they are larger than it, so
	// can scroll: the panel moves, its clip area the other way.
	public void ResetPosition()
	{
		UIPanel panel = GetComponent<UIPanel>();
		if (panel == null)
			return;
		Bounds b = bounds;
		Vector4 clip = panel.clipRange;
		Vector3 offset = Vector3.zero;
		if (clip.z > 0f && b.size.x > clip.z)
			offset.x = (clip.x - clip.z * 0.5f) - b.min.x;
		if (clip.w > 0f && b.size.y > clip.w)
			offset.y = (clip.y + clip.w * 0.5f) - b.max.y;
		transform.localPosition = transform.localPosition + offset;
		clip.x -= offset.x;
		clip.y -= offset.y;
		panel.clipRange = clip;
		UpdateScrollbars(false);
	}
}
