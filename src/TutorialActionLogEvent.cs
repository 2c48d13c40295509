/*
 * A tutorial step that logs a lesson's start or end to the analytics tracker, naming the lesson.
 */
using System.Collections.Generic;

/// <summary>
/// Records a lesson's start or end with the analytics tracker.
/// </summary>
public class TutorialActionLogEvent : TutorialAction
{
	public enum eEvent
	{
		LESSON_STARTED,
		LESSON_ENDED
	}

	private eEvent m_event;
	private string m_lesson;

	public TutorialActionLogEvent(eEvent tutorialEvent, string lesson)
	{
		m_event = tutorialEvent;
		m_lesson = lesson;
	}

	public override void Execute()
	{
		// The tracker's common parameters get "lesson" added; Add throws if the dictionary already
		// holds that key.
		Dictionary<string, string> parameters = AnalyticsTracker.Instance().GetParamsDictionary();
		parameters.Add("lesson", m_lesson);
		AnalyticsTracker.Instance().LogEvent(m_event == eEvent.LESSON_STARTED ? "tutorial_lesson_started" : "tutorial_lesson_ended", parameters);
	}
}
