using UnityEngine;

/// <summary>
/// Stops or restarts game time; the tutorial overlay counts real time, so it still runs while
/// paused.
/// </summary>
public class TutorialActionPause : TutorialAction
{
	private bool m_pause;

	public TutorialActionPause(bool pause)
	{
		m_pause = pause;
	}

	public override void Execute()
	{
		Time.timeScale = m_pause ? 0f : 1f;
	}
}
