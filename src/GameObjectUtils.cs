using System;
using System.Collections.Generic;
using UnityEngine;

// Lookups and changes over the object tree. Child searches go through every level below the given
// transform, inactive objects included, nearest level first.
public static class GameObjectUtils
{
	public static Transform FindChildTransform(Transform parent, string childName)
	{
		return FindChild(parent, t => t.name == childName);
	}

	public static GameObject FindChildGameObject(Transform parent, string childName)
	{
		Transform child = FindChildTransform(parent, childName);
		return child != null ? child.gameObject : null;
	}

	public static Transform FindChildTransformContainingString(Transform parent, string text)
	{
		return FindChild(parent, t => t.name.Contains(text));
	}

	public static T GetChildComponent<T>(Transform parent, string childName) where T : Component
	{
		Transform child = FindChildTransform(parent, childName);
		return child != null ? child.GetComponent<T>() : null;
	}

	private static Transform FindChild(Transform parent, Predicate<Transform> match)
	{
		if (parent == null)
		{
			return null;
		}
		Queue<Transform> open = new Queue<Transform>();
		open.Enqueue(parent);
		while (open.Count > 0)
		{
			foreach (Transform child in open.Dequeue())
			{
				if (match(child))
				{
					return child;
				}
				open.Enqueue(child);
			}
		}
		return null;
	}

	public static T GetComponentInChildren<T>(GameObject go, bool includeInactive) where T : Component
	{
		T[] found = go.GetComponentsInChildren<T>(includeInactive);
		return found.Length > 0 ? found[0] : null;
	}

	// The first T on this transform or above it.
	public static T FindComponentInParents<T>(Transform transform) where T : Component
	{
		return FindComponentInParents(transform, typeof(T)) as T;
	}

	public static Component FindComponentInParents(Transform transform, Type type)
	{
		for (Transform t = transform; t != null; t = t.parent)
		{
			Component c = t.GetComponent(type);
			if (c != null)
			{
				return c;
			}
		}
		return null;
	}

	// The first T above the object, not counting the object itself.
	public static T GetParentComponent<T>(GameObject go) where T : Component
	{
		return go.transform.parent != null ? FindComponentInParents<T>(go.transform.parent) : null;
	}

	// The T of each direct child named "0", "1", ... in turn, up to the first number missing.
	public static List<T> GetNumberedChildren<T>(Transform parent) where T : Component
	{
		List<T> found = new List<T>();
		for (Transform child = parent.Find("0"); child != null; child = parent.Find(found.Count.ToString()))
		{
			found.Add(child.GetComponent<T>());
		}
		return found;
	}

	public static int GetNumActiveChildren(Transform parent)
	{
		int count = 0;
		foreach (Transform child in parent)
		{
			if (child.gameObject.activeSelf)
			{
				count++;
			}
		}
		return count;
	}

	public static void EnableChildren(Transform parent, bool enable, bool recursive)
	{
		foreach (Transform child in parent)
		{
			child.gameObject.SetActive(enable);
			if (recursive)
			{
				EnableChildren(child, enable, true);
			}
		}
	}

	public static void SendMessageToChildren(Transform parent, string message, bool requireReceiver)
	{
		SendMessageOptions options = requireReceiver ? SendMessageOptions.RequireReceiver : SendMessageOptions.DontRequireReceiver;
		foreach (Transform child in parent)
		{
			child.gameObject.SendMessage(message, options);
		}
	}

	public static void SetLayersRecursive(Transform transform, int layer)
	{
		transform.gameObject.layer = layer;
		foreach (Transform child in transform)
		{
			SetLayersRecursive(child, layer);
		}
	}

	public static Camera FindCameraForLayer(int layer)
	{
		return NGUITools.FindCameraForLayer(layer);
	}

	// A copy of the prefab under parent, with the prefab's own local placement.
	public static GameObject InstanitateUnderParent(Transform parent, GameObject prefab)
	{
		if (prefab == null)
		{
			Debug.LogError("InstanitateUnderParent: no prefab for " + (parent != null ? parent.name : "null"));
			return null;
		}
		GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
		go.transform.parent = parent;
		go.transform.localPosition = prefab.transform.localPosition;
		go.transform.localRotation = prefab.transform.localRotation;
		go.transform.localScale = prefab.transform.localScale;
		return go;
	}

	public static GameObject InstanitateUnderParent(Transform parent, string resourcePath)
	{
		return InstanitateUnderParent(parent, Resources.Load(resourcePath) as GameObject);
	}

	// Moves child under parent, keeping its local placement, in place of parent's child of that name.
	public static void MoveAndReplaceChildGameObjects(Transform parent, string childName, Transform child)
	{
		Transform old = parent.Find(childName);
		if (old != null && old != child)
		{
			// Taken out at once, as Destroy waits for the end of the frame.
			old.gameObject.SetActive(false);
			old.parent = null;
			UnityEngine.Object.Destroy(old.gameObject);
		}
		Vector3 position = child.localPosition;
		Quaternion rotation = child.localRotation;
		Vector3 scale = child.localScale;
		child.parent = parent;
		child.localPosition = position;
		child.localRotation = rotation;
		child.localScale = scale;
	}

	// Moves every child of source onto parent as above. They are listed first: moving a child out of source shifts the
	// places of the rest, so a walk over source's children would pass every other one.
	public static void MoveAndReplaceChildGameObjects(Transform parent, Transform source)
	{
		Transform[] children = new Transform[source.childCount];
		for (int i = 0; i < children.Length; i++)
		{
			children[i] = source.GetChild(i);
		}
		foreach (Transform child in children)
		{
			MoveAndReplaceChildGameObjects(parent, child.name, child);
		}
	}
}
