// Stand-in for NGUI's UICamera: marks a camera that sends UI events to what it sees. The engine reports no
// touches, so nothing is hovered unless hoveredObject is set.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static readonly List<UICamera> g_enabled = new List<UICamera>();

	public static GameObject hoveredObject;

	public Camera cachedCamera
	{
		get { return GetComponent<Camera>(); }
	}

	void OnEnable()
	{
		g_enabled.Add(this);
	}

	void OnDisable()
	{
		g_enabled.Remove(this);
	}

	// The first enabled UI camera whose camera draws the layer.
	public static UICamera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (UICamera uiCamera in g_enabled)
		{
			Camera cam = uiCamera.cachedCamera;
			if (cam != null && (cam.cullingMask & mask) != 0)
				return uiCamera;
		}
		return null;
	}

	public static bool IsHighlighted(GameObject go)
	{
		return go != null && hoveredObject == go;
	}
}
