/// <summary>
/// Reached once the units held of the listed types add up to at least count.
/// </summary>
public class TutorialGoalUnits : TutorialGoal
{
	private TutorialConditionHasUnits m_hasUnits;

	public TutorialGoalUnits(TankDefinition.TankType[] types, int count)
	{
		m_hasUnits = new TutorialConditionHasUnits(types, count);
	}

	public override bool IsComplete()
	{
		return m_hasUnits.IsMet();
	}
}
