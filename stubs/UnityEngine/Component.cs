// Stand-in for the Unity engine's Component and Behaviour: a part of a GameObject that forwards lookups and messages to it; Behaviour adds the enabled switch.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }

		public override string name
		{
			get { return m_gameObject != null ? m_gameObject.name : base.name; }
			set
			{
				if (m_gameObject != null)
				{
					m_gameObject.name = value;
				}
				else
				{
					base.name = value;
				}
			}
		}

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		/// <summary>
		/// Forwards to the GameObject's plain string comparison, so an undefined tag raises none of
		/// the errors Unity reports for it.
		/// </summary>
		public bool CompareTag(string tag)
		{
			return m_gameObject.CompareTag(tag);
		}

		internal override void DestroyNow()
		{
			if (this is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + name + "'.");
				return;
			}
			(this as MonoBehaviour)?.Deactivate();
			(this as MonoBehaviour)?.Destroyed();
			m_gameObject.m_components.Remove(this);
			m_destroyed = true;
		}

		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			m_gameObject.SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			m_gameObject.SendMessage(methodName, value, options);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			m_gameObject.BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			m_gameObject.BroadcastMessage(methodName, parameter, options);
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			m_gameObject.SendMessageUpwards(methodName, null, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			m_gameObject.SendMessageUpwards(methodName, value, options);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled != value)
				{
					m_enabled = value;
					(this as MonoBehaviour)?.EnabledChanged();
				}
			}
		}
	}
}
