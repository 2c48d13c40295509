using UnityEngine;

// Measures the frame rate between Begin and End (a battle): the slowest and fastest single frames and
// the mean over the whole span.
public class FramerateTracker : MonoBehaviour
{
	private static FramerateTracker g_instance = null;

	private bool m_tracking;
	private int m_frames;
	private float m_time;
	private float m_minFPS;
	private float m_maxFPS;
	private float m_lastFrameTime;

	public static FramerateTracker Instance()
	{
		if (g_instance == null)
		{
			GameObject tracker = new GameObject("FramerateTracker");
			DontDestroyOnLoad(tracker);
			tracker.AddComponent<FramerateTracker>();
		}
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
	}

	private void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	public void Begin()
	{
		m_tracking = true;
		m_frames = 0;
		m_time = 0f;
		m_minFPS = 0f;
		m_maxFPS = 0f;
		m_lastFrameTime = Time.realtimeSinceStartup;
	}

	public void End()
	{
		m_tracking = false;
	}

	public float GetMinFPS()
	{
		return m_minFPS;
	}

	public float GetMaxFPS()
	{
		return m_maxFPS;
	}

	public float GetAverageFPS()
	{
		return m_time > 0f ? m_frames / m_time : 0f;
	}

	// Real time, so a slowed or paused game does not read as a fast one.
	private void Update()
	{
		float delta = Time.realtimeSinceStartup - m_lastFrameTime;
		m_lastFrameTime = Time.realtimeSinceStartup;
		if (!m_tracking || delta <= 0f)
		{
			return;
		}
		float fps = 1f / delta;
		m_minFPS = m_frames == 0 ? fps : Mathf.Min(m_minFPS, fps);
		m_maxFPS = m_frames == 0 ? fps : Mathf.Max(m_maxFPS, fps);
		m_frames++;
		m_time += delta;
	}
}
