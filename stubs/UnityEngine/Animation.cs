// Stand-in for the Unity engine's legacy Animation, AnimationState, AnimationClip and AnimationEvent: clips registered by name, play state and time kept for real against Time.time, events sent as time passes them; no pose is applied.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2
	}

	public class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter = "";
	}

	public class AnimationClip : Object
	{
		readonly List<AnimationEvent> m_events = new List<AnimationEvent>();

		// Clips carry no curves here, so the host that registers one gives its length.
		public float length;

		public AnimationEvent[] events { get { return m_events.ToArray(); } }

		public void AddEvent(AnimationEvent evt)
		{
			m_events.Add(evt);
			m_events.Sort((a, b) => a.time.CompareTo(b.time));
		}
	}

	public class AnimationState
	{
		readonly AnimationClip m_clip;
		readonly string m_name;
		readonly Animation m_owner;
		bool m_enabled;
		float m_time;
		float m_stamp;
		float m_speed = 1f;

		public float weight = 1f;
		public WrapMode wrapMode;

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			m_owner = owner;
			m_clip = clip;
			m_name = name;
		}

		// As the engine's tracked references, a state tests true while it exists.
		public static implicit operator bool(AnimationState state)
		{
			return !ReferenceEquals(state, null);
		}

		internal string name { get { return m_name; } }
		internal AnimationClip clip { get { return m_clip; } }
		public float length { get { return m_clip.length; } }

		// Time runs on from the last stamp while enabled; a Once state that reaches its end stops and
		// rewinds, as the engine's does. The events passed on the way are then sent to the animated object.
		internal void Advance()
		{
			if (!m_enabled)
			{
				return;
			}
			float now = Time.time;
			float from = m_time;
			m_time += (now - m_stamp) * m_speed;
			m_stamp = now;
			float to = m_time;
			if (wrapMode != WrapMode.Loop && (m_speed >= 0f ? m_time >= length : m_time <= 0f))
			{
				m_enabled = false;
				m_time = 0f;
			}
			foreach (AnimationEvent e in m_clip.events)
			{
				if ((from < to ? from < e.time && e.time <= to : to <= e.time && e.time < from) && m_owner.gameObject.activeInHierarchy)
				{
					m_owner.gameObject.SendMessage(e.functionName, e.stringParameter);
				}
			}
		}

		public bool enabled
		{
			get
			{
				Advance();
				return m_enabled;
			}
			set
			{
				Advance();
				if (value && !m_enabled)
				{
					m_stamp = Time.time;
				}
				m_enabled = value;
			}
		}

		public float time
		{
			get
			{
				Advance();
				return m_time;
			}
			set
			{
				Advance();
				m_time = value;
			}
		}

		public float speed
		{
			get { return m_speed; }
			set
			{
				Advance();
				m_speed = value;
			}
		}
	}

	public class Animation : Behaviour
	{
		readonly List<AnimationState> m_states = new List<AnimationState>();
		string m_queued;

		public AnimationClip clip;

		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveState(newName);
			m_states.Add(new AnimationState(this, clip, newName));
			if (this.clip == null)
			{
				this.clip = clip;
			}
		}

		void RemoveState(string name)
		{
			m_states.RemoveAll(s => s.name == name);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState state = this[name];
			return state != null ? state.clip : null;
		}

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState state in m_states)
				{
					if (state.name == name)
					{
						return state;
					}
				}
				return null;
			}
		}

		AnimationState DefaultState()
		{
			if (clip == null)
			{
				return null;
			}
			foreach (AnimationState state in m_states)
			{
				if (state.clip == clip)
				{
					return state;
				}
			}
			AddClip(clip, clip.name);
			return this[clip.name];
		}

		// A queued clip starts when everything playing has come to its end.
		void RunQueue()
		{
			if (m_queued == null)
			{
				return;
			}
			foreach (AnimationState state in m_states)
			{
				if (state.enabled)
				{
					return;
				}
			}
			string queued = m_queued;
			m_queued = null;
			Play(queued);
		}

		public bool isPlaying
		{
			get
			{
				RunQueue();
				foreach (AnimationState state in m_states)
				{
					if (state.enabled)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool Play()
		{
			AnimationState state = DefaultState();
			return state != null && Play(state.name);
		}

		// Playing a state stops the others (one layer); a state already running goes on from where it is.
		public bool Play(string animation)
		{
			AnimationState target = this[animation];
			if (target == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState state in m_states)
			{
				if (state != target)
				{
					state.enabled = false;
					state.time = 0f;
				}
			}
			target.enabled = true;
			target.weight = 1f;
			return true;
		}

		// With no blending to show, a cross-fade is a switch.
		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation);
		}

		public void PlayQueued(string animation)
		{
			if (this[animation] == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return;
			}
			m_queued = animation;
			RunQueue();
		}

		public void Stop()
		{
			m_queued = null;
			foreach (AnimationState state in m_states)
			{
				state.enabled = false;
				state.time = 0f;
			}
		}

		public void Rewind()
		{
			foreach (AnimationState state in m_states)
			{
				state.time = 0f;
			}
		}

		public void Rewind(string name)
		{
			AnimationState state = this[name];
			if (state != null)
			{
				state.time = 0f;
			}
		}

		// Applying the pose has no counterpart: nothing is animated on screen.
		public void Sample()
		{
		}
	}
}
