// Stand-in for the Unity engine's Resources: assets by path from the prefabs registered with the player loop; a path nothing registered gives a blank placeholder (the art is not there).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Load gives a registered prefab or its component of the asked type; otherwise a GameObject or
	/// plain asset gets a placeholder where Unity gives null, and unloading frees nothing.
	/// </summary>
	public static class Resources
	{
		internal static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<(string, Type), Object> s_placeholders = new Dictionary<(string, Type), Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (s_prefabs.TryGetValue(path, out GameObject prefab) && prefab != null)
			{
				if (systemTypeInstance.IsInstanceOfType(prefab))
				{
					return prefab;
				}
				if (typeof(Component).IsAssignableFrom(systemTypeInstance))
				{
					return prefab.GetComponent(systemTypeInstance);
				}
			}
			return Placeholder(path, systemTypeInstance);
		}

		static Object Placeholder(string path, Type type)
		{
			if (type == typeof(Object))
			{
				type = typeof(GameObject);
			}
			if (s_placeholders.TryGetValue((path, type), out Object found) && found != null)
			{
				return found;
			}
			string name = path.Substring(path.LastIndexOf('/') + 1);
			Object placeholder = null;
			if (type == typeof(GameObject))
			{
				placeholder = PlayerLoop.CreatePrefab(name);
			}
			else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && !typeof(Component).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				placeholder = (Object)Activator.CreateInstance(type);
				placeholder.name = name;
			}
			if (placeholder != null)
			{
				Debug.LogWarning("Resources.Load: nothing registered at '" + path + "', a blank " + type.Name + " stands in.");
				s_placeholders[(path, type)] = placeholder;
			}
			return placeholder;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { m_done = true };
		}

		internal static void Clear()
		{
			s_prefabs.Clear();
			s_placeholders.Clear();
		}
	}
}
