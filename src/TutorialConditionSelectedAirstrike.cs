/// <summary>
/// Met when the battle's current tank definition exists and is of the Air type.
/// </summary>
public class TutorialConditionSelectedAirstrike : TutorialCondition
{
	public override bool IsMet()
	{
		TankDefinition currentTankDefinition = BattleController.Instance().GetCurrentTankDefinition();
		return currentTankDefinition != null && currentTankDefinition.m_type == TankDefinition.TankType.Air;
	}
}
