/// <summary>
/// What a lesson waits for after its intro messages; polled each frame through IsComplete, and any
/// one goal of a lesson reached ends it.
/// </summary>
public abstract class TutorialGoal
{
	public abstract bool IsComplete();
}
