using System;
using System.Collections.Generic;
using UnityEngine;

// Heads for the nearest enemy matching the first func, in the order the funcs were added, that
// any enemy matches.
public class PathTargetPriorityFunc : PathTarget
{
	private List<Func<BattleTarget, bool>> m_priorityFuncs = new List<Func<BattleTarget, bool>>();

	public void AddPriorityFunc(Func<BattleTarget, bool> func)
	{
		m_priorityFuncs.Add(func);
	}

	public override bool GetGoal(out Transform target, out Vector3 location)
	{
		target = null;
		location = Vector3.zero;
		Vector3 pos = transform.position;
		foreach (Func<BattleTarget, bool> func in m_priorityFuncs)
		{
			float bestDistSq = float.MaxValue;
			foreach (BattleTarget battleTarget in BattleTarget.GetInstances())
			{
				if (!IsEnemy(battleTarget) || !func(battleTarget))
				{
					continue;
				}
				float distSq = (battleTarget.transform.position - pos).sqrMagnitude;
				if (distSq < bestDistSq)
				{
					bestDistSq = distSq;
					target = battleTarget.transform;
				}
			}
			if (target != null)
			{
				return true;
			}
		}
		return false;
	}
}
