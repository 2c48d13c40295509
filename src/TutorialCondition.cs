/// <summary>
/// Base class for tutorial checks; each subclass reports through IsMet whether its game state
/// holds.
/// </summary>
public abstract class TutorialCondition
{
	public abstract bool IsMet();
}
