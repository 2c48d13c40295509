// Stand-in for the Unity engine's coroutines and the things they wait on: a script's iterator stepped by the player loop, resumed when what it yielded is over.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;

		public bool isDone { get { return m_done; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_routine;
		internal readonly string m_methodName;
		internal bool m_done;
		internal int m_frame;
		object m_wait;
		double m_resumeAt;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_owner = owner;
			m_routine = routine;
			m_methodName = methodName;
		}

		internal bool WaitsForEndOfFrame { get { return m_wait is WaitForEndOfFrame; } }

		// Whether what it last yielded is over; a coroutine moves at most once a frame.
		internal bool Ready(int frame)
		{
			if (m_done || m_frame == frame)
			{
				return false;
			}
			switch (m_wait)
			{
				case WaitForSeconds _: return Time.s_time >= m_resumeAt;
				case WaitForEndOfFrame _: return false;
				case Coroutine c: return c.m_done;
				case AsyncOperation a: return a.isDone;
				case WWW w: return w.isDone;
				default: return true;
			}
		}

		internal void Resume()
		{
			m_frame = PlayerLoop.Frame;
			bool more;
			try
			{
				more = m_routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more || m_done)
			{
				m_done = true;
				return;
			}
			m_wait = m_routine.Current;
			if (m_wait is IEnumerator nested)
			{
				m_wait = m_owner.StartCoroutine(nested);
			}
			else if (m_wait is WaitForSeconds ws)
			{
				m_resumeAt = Time.s_time + ws.m_seconds;
			}
		}
	}
}
