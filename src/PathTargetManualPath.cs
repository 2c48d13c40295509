using UnityEngine;

// The path the player drew for the unit; it leads until the unit reaches its end.
public class PathTargetManualPath : PathTarget
{
	private bool m_active;
	private Vector3 m_end;

	private void OnManualPath(Vector3[] path)
	{
		if (!enabled || path.Length == 0)
		{
			return;
		}
		m_active = true;
		m_end = path[path.Length - 1];
		Pathfinder().ManualPath(path);
		RequestDecision();
	}

	public override bool GetGoal(out Transform target, out Vector3 location)
	{
		target = null;
		location = m_end;
		if (m_active && Pathfinder().ReachedTarget())
		{
			m_active = false;
		}
		return m_active;
	}

	public override bool IsManual()
	{
		return true;
	}
}
