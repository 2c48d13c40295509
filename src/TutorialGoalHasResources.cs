/// <summary>
/// Reached once the player holds at least the amount of the resource.
/// </summary>
public class TutorialGoalHasResources : TutorialGoal
{
	private eResourceType m_type;
	private int m_amount;

	public TutorialGoalHasResources(eResourceType type, int amount)
	{
		m_type = type;
		m_amount = amount;
	}

	public override bool IsComplete()
	{
		return PlayerData.GetResourceInventory().GetNumAvailable(m_type) >= m_amount;
	}
}
