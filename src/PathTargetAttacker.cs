using UnityEngine;

// Chases the enemy that most recently hit this unit.
public class PathTargetAttacker : PathTarget
{
	public override bool GetGoal(out Transform target, out Vector3 location)
	{
		location = Vector3.zero;
		TeamObject attacker = GetComponent<TrackRecentAttackers>().GetAttacker();
		target = (attacker != null && !attacker.IsDead()) ? attacker.transform : null;
		return target != null;
	}
}
