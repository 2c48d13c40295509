// Stand-in for the Unity engine's object copying behind Instantiate: a hierarchy is rebuilt and each component's fields copied, with references into the copied hierarchy pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Copies an object for Instantiate in two passes. First, a GameObject, or the object owning a
	/// given component, has its whole hierarchy rebuilt: every object, transform and live component
	/// is created and recorded in a reference map. Then each copied component's fields are set
	/// through that map, so references into the copied tree land on the copies while outside ones
	/// are kept. The root takes the source's world position and rotation. Then place runs on it if
	/// given, the root's MakeLive is called, and the copy matching the original is returned. Any
	/// other object is copied alone, with a new id.
	/// </summary>
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		sealed class Map : Dictionary<Object, Object>
		{
			public Map() : base(ReferenceEqualityComparer.Instance)
			{
			}
		}

		public static Object Clone(Object original, Action<GameObject> place)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
				CopyFields(original, copy, original.GetType(), new Map(), true);
				copy.m_id = Object.NextId();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Map map = new Map();
			GameObject root = CloneTree(source, map);
			root.name = source.name + "(Clone)";
			root.transform.m_localPosition = source.transform.position;
			root.transform.m_localRotation = source.transform.rotation;
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component c && !(c is Transform))
				{
					CopyFields(c, pair.Value, c.GetType(), map, false);
					if (c is Behaviour b)
					{
						((Behaviour)pair.Value).m_enabled = b.m_enabled;
					}
				}
			}
			place?.Invoke(root);
			root.MakeLive();
			return map[original];
		}

		// Objects and components are made first, so every reference can be remapped when fields are copied.
		static GameObject CloneTree(GameObject source, Map map)
		{
			GameObject go = new GameObject(source.name, false);
			go.m_activeSelf = source.m_activeSelf;
			go.layer = source.layer;
			go.tag = source.tag;
			map[source] = go;
			Transform st = source.transform, t = go.transform;
			map[st] = t;
			t.m_localPosition = st.m_localPosition;
			t.m_localRotation = st.m_localRotation;
			t.m_localScale = st.m_localScale;
			foreach (Component c in source.m_components)
			{
				if (!(c is Transform) && !c.m_destroyed)
				{
					Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
					copy.m_gameObject = go;
					go.m_components.Add(copy);
					map[c] = copy;
				}
			}
			foreach (Transform child in st.m_children)
			{
				CloneTree(child.gameObject, map).transform.Attach(t);
			}
			return go;
		}

		static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(GameObject);
		}

		// Script fields follow the engine's serialiser (public or [SerializeField], of a serialisable type);
		// the engine's own component types carry plain state, so all of theirs is copied.
		static void CopyFields(object src, object dst, Type type, Map map, bool native)
		{
			for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
			{
				bool engine = native || t.Namespace == "UnityEngine";
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (engine)
					{
						f.SetValue(dst, CopyEngineValue(f.GetValue(src), map));
					}
					else if (IsSerialized(f))
					{
						f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
					}
				}
			}
		}

		static object CopyEngineValue(object v, Map map)
		{
			if (v is Object o)
			{
				return map.TryGetValue(o, out Object c) ? c : o;
			}
			Type t = v?.GetType();
			if (v is Array || IsList(t))
			{
				return CopyValue(v, map, 0);
			}
			if (v is IDictionary && t.IsGenericType)
			{
				return t.GetConstructor(new Type[] { typeof(IDictionary<,>).MakeGenericType(t.GetGenericArguments()) }).Invoke(new object[] { v });
			}
			return v;
		}

		static bool IsList(Type t)
		{
			return t != null && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		static bool IsSerialized(FieldInfo f)
		{
			return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType);
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
			}
			if (IsList(t))
			{
				return IsSerializableElement(t.GetGenericArguments()[0]);
			}
			return IsSerializableElement(t);
		}

		static bool IsSerializableElement(Type t)
		{
			if (typeof(Object).IsAssignableFrom(t) || t.IsPrimitive || t.IsEnum || t == typeof(string))
			{
				return true;
			}
			if (t.IsArray || t.IsGenericType || t.IsAbstract)
			{
				return false;
			}
			return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
		}

		// Deep copy as the serialiser would make it; nesting is cut off where the engine's is.
		static object CopyValue(object v, Map map, int depth)
		{
			if (v == null || depth > 7)
			{
				return null;
			}
			if (v is Object o)
			{
				return map.TryGetValue(o, out Object c) ? c : o;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string)
			{
				return v;
			}
			if (v is Array a)
			{
				Array r = (Array)a.Clone();
				if (!t.GetElementType().IsPrimitive)
				{
					for (int i = 0; i < r.Length; i++)
					{
						r.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
					}
				}
				return r;
			}
			if (v is IList list && IsList(t))
			{
				IList r = (IList)Activator.CreateInstance(t, list.Count);
				foreach (object e in list)
				{
					r.Add(CopyValue(e, map, depth + 1));
				}
				return r;
			}
			if (t.Namespace == "UnityEngine" && t.IsValueType)
			{
				return v;
			}
			bool plain = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null;
			object copy = plain ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			for (Type b = t; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType)
			{
				bool engine = b.Namespace == "UnityEngine";
				foreach (FieldInfo f in b.GetFields(Fields))
				{
					if (engine || IsSerialized(f))
					{
						f.SetValue(copy, engine ? CopyEngineValue(f.GetValue(v), map) : CopyValue(f.GetValue(v), map, depth + 1));
					}
				}
			}
			return copy;
		}
	}
}
