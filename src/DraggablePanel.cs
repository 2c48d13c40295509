using UnityEngine;

// A scroll view: the NGUI draggable panel that DragPanelContents passes its children's presses, drags
// and wheel turns on to. Drags move the contents along the axes where they are larger than the
// clipped area; on release, or after a wheel turn, they are brought back inside it.
public class DraggablePanel : UIDraggablePanel
{
	private bool m_pressed;

	public void Press(bool pressed)
	{
		m_pressed = pressed;
		if (!pressed)
		{
			RestrictWithinBounds();
		}
	}

	// Delta is in screen pixels.
	public void Drag(Vector2 delta)
	{
		if (m_pressed)
		{
			MoveScrollable(ScreenToLocal(delta));
		}
	}

	// A turn of the wheel moves the contents by that share of the clipped area, vertically when
	// they can scroll that way, else horizontally.
	public void Scroll(float delta)
	{
		UIPanel panel = GetComponent<UIPanel>();
		if (panel == null)
		{
			return;
		}
		Vector4 clip = panel.clipRange;
		Bounds b = bounds;
		if (clip.w > 0f && b.size.y > clip.w)
		{
			Move(new Vector3(0f, -delta * clip.w, 0f));
		}
		else if (clip.z > 0f && b.size.x > clip.z)
		{
			Move(new Vector3(delta * clip.z, 0f, 0f));
		}
		RestrictWithinBounds();
	}

	private Vector3 ScreenToLocal(Vector2 delta)
	{
		Camera cam = NGUITools.FindCameraForLayer(gameObject.layer);
		Transform parent = transform.parent;
		if (cam == null || parent == null)
		{
			return delta;
		}
		Vector3 from = cam.WorldToScreenPoint(transform.position);
		Vector3 to = from + new Vector3(delta.x, delta.y, 0f);
		return parent.InverseTransformPoint(cam.ScreenToWorldPoint(to)) - parent.InverseTransformPoint(cam.ScreenToWorldPoint(from));
	}

	private void MoveScrollable(Vector3 offset)
	{
		UIPanel panel = GetComponent<UIPanel>();
		if (panel == null)
		{
			return;
		}
		Vector4 clip = panel.clipRange;
		Bounds b = bounds;
		if (clip.z <= 0f || b.size.x <= clip.z)
		{
			offset.x = 0f;
		}
		if (clip.w <= 0f || b.size.y <= clip.w)
		{
			offset.y = 0f;
		}
		offset.z = 0f;
		Move(offset);
	}

	private void RestrictWithinBounds()
	{
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			Bounds b = bounds;
			Move(panel.CalculateConstrainOffset(b.min, b.max));
		}
	}

	// The panel moves and its clipped area the other way, so the window stays put over the contents.
	private void Move(Vector3 offset)
	{
		UIPanel panel = GetComponent<UIPanel>();
		if (panel == null || offset == Vector3.zero)
		{
			return;
		}
		transform.localPosition = transform.localPosition + offset;
		Vector4 clip = panel.clipRange;
		clip.x -= offset.x;
		clip.y -= offset.y;
		panel.clipRange = clip;
		UpdateScrollbars(false);
	}
}
