// Stand-in for NGUI's NGUITools: helpers over the object tree.
using UnityEngine;

public static class NGUITools
{
	public static string GetHierarchy(GameObject obj)
	{
		string path = obj.name;
		for (Transform t = obj.transform.parent; t != null; t = t.parent)
			path = t.name + "/" + path;
		return path;
	}

	// The first T on go or above it.
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
			return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null)
				return comp;
		}
		return null;
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	// The first enabled camera that draws the layer.
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (Camera cam in Camera.allCameras)
			if ((cam.cullingMask & mask) != 0)
				return cam;
		return null;
	}
}
