// Stand-in for NGUI's NGUIMath: bounds of the enabled widgets under a transform.
using UnityEngine;

public static class NGUIMath
{
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		return Calculate(trans, null);
	}

	// The widgets under child, in root's space.
	public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
	{
		return Calculate(child, root);
	}

	static Bounds Calculate(Transform trans, Transform space)
	{
		Bounds b = new Bounds(space == null ? trans.position : Vector3.zero, Vector3.zero);
		bool first = true;
		foreach (UIWidget w in trans.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled)
				continue;
			// Corners assume each widget is centred on its position; NGUI's own code shifts them
			// by the widget's pivot offset.
			Vector2 half = w.relativeSize * 0.5f;
			for (int i = 0; i < 4; ++i)
			{
				Vector3 corner = w.transform.TransformPoint(new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, 0f));
				if (space != null)
					corner = space.InverseTransformPoint(corner);
				if (first)
					b = new Bounds(corner, Vector3.zero);
				else
					b.Encapsulate(corner);
				first = false;
			}
		}
		return b;
	}
}
