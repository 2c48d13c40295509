// Stand-in for the Unity engine's MonoBehaviour: the script base whose Awake, OnEnable, Start, Update, OnDisable, OnDestroy... the player loop calls by name, and which runs coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;
		internal bool m_onEnableCalled;
		bool m_dying;

		// The object became active (or this was added to an active object).
		internal void Activate()
		{
			if (!m_awoken)
			{
				m_awoken = true;
				PlayerLoop.Track(this);
				Messages.Call(this, "Awake");
			}
			if (m_enabled && !m_onEnableCalled && !m_destroyed && gameObject.activeInHierarchy)
			{
				m_onEnableCalled = true;
				Messages.Call(this, "OnEnable");
			}
		}

		// The object became inactive: coroutines end too, as in the engine.
		internal void Deactivate()
		{
			if (m_onEnableCalled)
			{
				m_onEnableCalled = false;
				Messages.Call(this, "OnDisable");
			}
			StopAllCoroutines();
		}

		internal void EnabledChanged()
		{
			if (m_awoken && !m_destroyed && gameObject.activeInHierarchy)
			{
				if (m_enabled)
				{
					Activate();
				}
				else if (m_onEnableCalled)
				{
					m_onEnableCalled = false;
					Messages.Call(this, "OnDisable");
				}
			}
		}

		internal void Destroyed()
		{
			StopAllCoroutines();
			if (m_awoken && !m_dying)
			{
				m_dying = true;
				Messages.Call(this, "OnDestroy");
			}
			m_dying = true;
			m_destroyed = true;
		}

		internal bool Running { get { return m_onEnableCalled && !m_destroyed; } }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutine(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			IEnumerator routine = Messages.Invoke(this, methodName, null, out bool found) as IEnumerator;
			if (!found)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
			}
			return StartCoroutine(routine, methodName);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				return null;
			}
			if (m_destroyed || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine, methodName);
			PlayerLoop.AddCoroutine(co);
			co.Resume();
			return co;
		}

		public void StopCoroutine(string methodName)
		{
			PlayerLoop.StopCoroutines(this, co => co.m_methodName == methodName);
		}

		public void StopAllCoroutines()
		{
			PlayerLoop.StopCoroutines(this, co => true);
		}
	}
}
