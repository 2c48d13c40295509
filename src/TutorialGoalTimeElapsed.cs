using UnityEngine;

/// <summary>
/// Reached the given number of real-time seconds after it is first checked, which is when its
/// lesson starts waiting on its goals.
/// </summary>
public class TutorialGoalTimeElapsed : TutorialGoal
{
	private float m_seconds;
	private float m_startTime = -1f;

	public TutorialGoalTimeElapsed(float seconds)
	{
		m_seconds = seconds;
	}

	public override bool IsComplete()
	{
		if (m_startTime < 0f)
		{
			m_startTime = Time.realtimeSinceStartup;
		}
		return Time.realtimeSinceStartup - m_startTime >= m_seconds;
	}
}
