// Stand-in for the Unity engine's Object: names, ids, Destroy at the end of the frame, Instantiate by copying, and the "destroyed equals null" rule.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	/// <summary>
	/// A destroyed object counts as null in ==, Equals and the bool conversion; Destroy only queues
	/// it with PlayerLoop, which later calls DestroyNow.
	/// </summary>
	public class Object
	{
		static int s_nextId;

		internal int m_id = NextId();
		internal bool m_destroyed;
		string m_name = "";

		internal static int NextId()
		{
			return Interlocked.Increment(ref s_nextId);
		}

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value ?? ""; }
		}

		public int GetInstanceID()
		{
			return m_id;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : other == null && m_destroyed;
		}

		public override int GetHashCode()
		{
			return m_id;
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj))
			{
				PlayerLoop.QueueDestroy(obj, t);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj))
			{
				obj.DestroyNow();
			}
		}

		// GameObject and Component override this to run OnDisable/OnDestroy and unlink themselves.
		internal virtual void DestroyNow()
		{
			m_destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			// A child object or its component marks its whole root here, whereas Unity accepts
			// only root objects and warns when given a child.
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
			{
				go.transform.root.gameObject.m_keepOnLoad = true;
			}
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, go =>
			{
				go.transform.position = position;
				go.transform.rotation = rotation;
			});
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		// Components of active live objects (and the objects themselves when GameObject is asked for).
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in PlayerLoop.LiveObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				foreach (Component c in go.m_components)
				{
					if (type.IsInstanceOfType(c) && !c.m_destroyed)
					{
						found.Add(c);
					}
				}
			}
			return found.ToArray();
		}
	}
}
