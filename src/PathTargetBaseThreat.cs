using UnityEngine;

// Goes after the nearest enemy threatening the base.
public class PathTargetBaseThreat : PathTarget
{
	public override bool GetGoal(out Transform target, out Vector3 location)
	{
		location = Vector3.zero;
		TeamObject threat = InformAlliesOfThreat.GetClosestThreat(transform.position);
		target = (threat != null) ? threat.transform : null;
		return target != null;
	}
}
