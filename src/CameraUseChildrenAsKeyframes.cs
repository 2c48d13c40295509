using System.Collections.Generic;
using UnityEngine;

// The camera's placements are given by its children, one per view, named after it ("TopDown",
// "Tilted", "BasePlacement"); SetKeyframe moves the camera to where that child was placed.
public class CameraUseChildrenAsKeyframes : MonoBehaviour
{
	private struct Placement
	{
		public Vector3 m_localPosition;
		public Quaternion m_localRotation;
	}

	private static CameraUseChildrenAsKeyframes g_instance = null;

	private Dictionary<string, Placement> m_keyframes = new Dictionary<string, Placement>();

	public static CameraUseChildrenAsKeyframes Instance()
	{
		return g_instance;
	}

	// Kept in the parent's space, as the children move with the camera afterwards.
	private void Awake()
	{
		g_instance = this;
		foreach (Transform child in transform)
		{
			Placement key;
			key.m_localPosition = transform.localPosition + transform.localRotation * Vector3.Scale(transform.localScale, child.localPosition);
			key.m_localRotation = transform.localRotation * child.localRotation;
			m_keyframes[child.name] = key;
		}
	}

	private void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	public void SetKeyframe(string keyframeName)
	{
		Placement key;
		if (!m_keyframes.TryGetValue(keyframeName, out key))
		{
			Debug.LogWarning("CameraUseChildrenAsKeyframes: no keyframe " + keyframeName + " under " + name);
			return;
		}
		transform.localPosition = key.m_localPosition;
		transform.localRotation = key.m_localRotation;
	}
}
