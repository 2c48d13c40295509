// Stand-in for the Unity engine's AudioSource and AudioClip: settings and play position kept for real against the clock; no sound is made.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		float m_length;

		// Samples are never made or read, so a clip is only its name and how long it lasts (a blank placeholder none).
		public float length { get { return m_length; } }

		// How the start makes the blank clips that stand in for the game's recordings.
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, m_length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
	}

	public class AudioSource : Behaviour
	{
		AudioClip m_clip;
		float m_volume = 1f;
		bool m_playing;
		float m_time;
		float m_stamp;

		public float pitch = 1f;
		public bool loop;

		public AudioClip clip
		{
			get { return m_clip; }
			set
			{
				Stop();
				m_clip = value;
			}
		}

		public float volume
		{
			get { return m_volume; }
			set { m_volume = Math.Min(Math.Max(value, 0f), 1f); }
		}

		// Sound runs in real time, not game time; a looping clip wraps, any other stops at its end.
		void Advance()
		{
			if (!m_playing)
			{
				return;
			}
			float now = Time.realtimeSinceStartup;
			m_time += (now - m_stamp) * Math.Abs(pitch);
			m_stamp = now;
			float length = m_clip != null ? m_clip.length : 0f;
			if (m_time >= length)
			{
				if (loop && length > 0f)
				{
					m_time %= length;
				}
				else if (!loop)
				{
					m_playing = false;
					m_time = 0f;
				}
			}
		}

		public bool isPlaying
		{
			get
			{
				Advance();
				return m_playing;
			}
		}

		public float time
		{
			get
			{
				Advance();
				return m_time;
			}
			// Within the clip; a position worked out from a clip of no length (NaN) is its start.
			set
			{
				Advance();
				float length = m_clip != null ? m_clip.length : 0f;
				m_time = value > 0f ? Math.Min(value, length) : 0f;
			}
		}

		public void Play()
		{
			if (m_clip == null)
			{
				return;
			}
			// A set time is where a stopped source starts; a playing one starts over.
			if (m_playing)
			{
				m_time = 0f;
			}
			m_stamp = Time.realtimeSinceStartup;
			m_playing = true;
		}

		public void Stop()
		{
			m_playing = false;
			m_time = 0f;
		}
	}
}
