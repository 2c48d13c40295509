// Stand-in for the Unity engine's GameObject: its components, active state, tag and layer, lookups, and messages sent by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_asset;
		internal bool m_keepOnLoad;
		bool m_dying;
		readonly Transform m_transform;

		/// <summary>
		/// Any int is stored as the layer here, while Unity accepts only layers 0 to 31 and logs an
		/// error for any other value.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag in this stub, with no check against a tag list, while
		/// Unity throws for a tag that is not defined in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		// Not live: an asset, or a copy being put together by Instantiate.
		internal GameObject(string name, bool live)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			m_asset = !live;
			if (live)
			{
				PlayerLoop.AddLive(this);
			}
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }

		// Assets are never active: their components stay out of the running game.
		public bool activeInHierarchy
		{
			get { return !m_asset && !m_destroyed && m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf != value)
			{
				bool was = activeInHierarchy;
				m_activeSelf = value;
				ActiveChanged(was);
			}
		}

		internal void ActiveChanged(bool was)
		{
			bool now = activeInHierarchy;
			if (was && !now)
			{
				Deactivate();
			}
			else if (now && !was)
			{
				Activate();
			}
		}

		internal void Activate()
		{
			if (!activeInHierarchy)
			{
				return;
			}
			foreach (Component c in m_components.ToArray())
			{
				(c as MonoBehaviour)?.Activate();
			}
			foreach (Transform child in m_transform.m_children.ToArray())
			{
				child.gameObject.Activate();
			}
		}

		internal void Deactivate()
		{
			foreach (Component c in m_components.ToArray())
			{
				(c as MonoBehaviour)?.Deactivate();
			}
			foreach (Transform child in m_transform.m_children.ToArray())
			{
				child.gameObject.Deactivate();
			}
		}

		internal void MakeLive()
		{
			bool was = activeInHierarchy;
			SetAsset(false);
			ActiveChanged(was);
		}

		internal void SetAsset(bool asset)
		{
			if (m_asset != asset)
			{
				m_asset = asset;
				if (asset)
				{
					PlayerLoop.RemoveLive(this);
				}
				else
				{
					PlayerLoop.AddLive(this);
				}
			}
			foreach (Transform child in m_transform.m_children)
			{
				child.gameObject.SetAsset(asset);
			}
		}

		internal override void DestroyNow()
		{
			if (m_destroyed || m_dying)
			{
				return;
			}
			m_dying = true;
			if (activeInHierarchy)
			{
				Deactivate();
			}
			DestroyTree();
			m_transform.Attach(null);
		}

		void DestroyTree()
		{
			m_dying = true;
			foreach (Component c in m_components.ToArray())
			{
				(c as MonoBehaviour)?.Destroyed();
				c.m_destroyed = true;
			}
			m_components.Clear();
			m_destroyed = true;
			PlayerLoop.RemoveLive(this);
			foreach (Transform child in m_transform.m_children.ToArray())
			{
				child.gameObject.DestroyTree();
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		// Components named by [RequireComponent] come first, as in the engine.
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (r.m_Type0 != null && GetComponent(r.m_Type0) == null)
				{
					AddComponent(r.m_Type0);
				}
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_gameObject = this;
			m_components.Add(c);
			if (activeInHierarchy)
			{
				(c as MonoBehaviour)?.Activate();
			}
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public T[] GetComponents<T>()
		{
			return Collect<T>(false, false, true);
		}

		public T GetComponentInChildren<T>()
		{
			T[] found = Collect<T>(true, true, false);
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return Collect<T>(true, false, false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return Collect<T>(true, false, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent(typeof(T)) is T found)
				{
					return found;
				}
			}
			return default(T);
		}

		T[] Collect<T>(bool children, bool first, bool includeInactive)
		{
			List<T> found = new List<T>();
			Collect(children, first, includeInactive, found);
			return found.ToArray();
		}

		// Depth first, this object before its children.
		void Collect<T>(bool children, bool first, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}
			foreach (Component c in m_components)
			{
				if (c is T t)
				{
					found.Add(t);
					if (first)
					{
						return;
					}
				}
			}
			if (children)
			{
				foreach (Transform child in m_transform.m_children)
				{
					child.gameObject.Collect(true, first, includeInactive, found);
					if (first && found.Count > 0)
					{
						return;
					}
				}
			}
		}

		/// <summary>
		/// A plain string comparison, so an undefined tag simply gives false with nothing logged,
		/// unlike Unity, which reports an undefined tag as an error.
		/// </summary>
		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Messages.Report("SendMessage", methodName, options, activeInHierarchy && Messages.Send(this, methodName, value));
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Messages.Report("BroadcastMessage", methodName, options, Broadcast(methodName, parameter));
		}

		bool Broadcast(string methodName, object parameter)
		{
			if (!activeInHierarchy)
			{
				return false;
			}
			bool handled = Messages.Send(this, methodName, parameter);
			foreach (Transform child in m_transform.m_children.ToArray())
			{
				handled |= child.gameObject.Broadcast(methodName, parameter);
			}
			return handled;
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			SendMessageUpwards(methodName, null, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool handled = false;
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				handled |= t.gameObject.activeInHierarchy && Messages.Send(t.gameObject, methodName, value);
			}
			Messages.Report("SendMessageUpwards", methodName, options, handled);
		}

		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject go in PlayerLoop.LiveObjects())
			{
				if (go.name != first || !go.activeInHierarchy || rooted && go.transform.parent != null)
				{
					continue;
				}
				Transform t = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
				if (t != null && t.gameObject.activeInHierarchy)
				{
					return t.gameObject;
				}
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			GameObject[] found = FindGameObjectsWithTag(tag);
			return found.Length > 0 ? found[0] : null;
		}

		/// <summary>
		/// An undefined tag gives an empty array here, and so null from FindWithTag, while Unity
		/// throws for a tag that is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in PlayerLoop.LiveObjects())
			{
				if (go.activeInHierarchy && go.tag == tag)
				{
					found.Add(go);
				}
			}
			return found.ToArray();
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			go.AddComponent<SphereCollider>();
			return go;
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
	}
}
