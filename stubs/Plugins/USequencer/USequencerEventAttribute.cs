// Stand-in for uSequencer's USequencerEventAttribute: the menu path an event type is listed under.
using System;

[AttributeUsage(AttributeTargets.Class)]
public class USequencerEventAttribute : Attribute
{
	public readonly string EventPath;

	public USequencerEventAttribute(string eventPath)
	{
		EventPath = eventPath;
	}
}
