// Stand-in for the Unity engine's script messaging: methods found by name (private ones and those of base classes too) and called by reflection; exceptions are logged, as the engine does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		struct Entry
		{
			public MethodInfo method;
			public Type parameter;
		}

		static readonly Dictionary<(Type, string), Entry[]> s_cache = new Dictionary<(Type, string), Entry[]>();

		// Methods of that name taking at most one argument, the most derived first.
		static Entry[] Find(Type type, string name)
		{
			lock (s_cache)
			{
				if (!s_cache.TryGetValue((type, name), out Entry[] found))
				{
					List<Entry> list = new List<Entry>();
					for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					{
						foreach (MethodInfo m in t.GetMethods(Methods))
						{
							ParameterInfo[] ps = m.GetParameters();
							if (m.Name == name && ps.Length <= 1 && !m.ContainsGenericParameters)
							{
								list.Add(new Entry { method = m, parameter = ps.Length == 1 ? ps[0].ParameterType : null });
							}
						}
					}
					s_cache[(type, name)] = found = list.ToArray();
				}
				return found;
			}
		}

		static Entry Pick(Entry[] entries, object value, bool noArgument)
		{
			foreach (Entry e in entries)
			{
				if (value != null ? e.parameter != null && e.parameter.IsInstanceOfType(value) : e.parameter == null)
				{
					return e;
				}
			}
			foreach (Entry e in entries)
			{
				if (e.parameter == null || value == null && !noArgument)
				{
					return e;
				}
			}
			return default(Entry);
		}

		static object Run(MonoBehaviour target, Entry e, object value)
		{
			try
			{
				if (e.parameter == null)
				{
					return e.method.Invoke(target, null);
				}
				object arg = value == null && e.parameter.IsValueType ? Activator.CreateInstance(e.parameter) : value;
				return e.method.Invoke(target, new object[] { arg });
			}
			catch (TargetInvocationException ex)
			{
				Debug.LogException(ex.InnerException);
				return null;
			}
		}

		// A method called by the player loop: no arguments.
		internal static object Call(MonoBehaviour target, string name)
		{
			Entry e = Pick(Find(target.GetType(), name), null, true);
			return e.method != null ? Run(target, e, null) : null;
		}

		internal static object Invoke(MonoBehaviour target, string name, object value, out bool found)
		{
			Entry e = Pick(Find(target.GetType(), name), value, false);
			found = e.method != null;
			return found ? Run(target, e, value) : null;
		}

		// Every script on the object, disabled ones included, as in the engine.
		internal static bool Send(GameObject go, string name, object value)
		{
			bool handled = false;
			foreach (Component c in go.m_components.ToArray())
			{
				if (c is MonoBehaviour mb && !mb.m_destroyed)
				{
					Invoke(mb, name, value, out bool found);
					handled |= found;
				}
			}
			return handled;
		}

		internal static void Report(string kind, string name, SendMessageOptions options, bool handled)
		{
			if (!handled && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError(kind + " " + name + " has no receiver!");
			}
		}
	}
}
