using UnityEngine;

// Base of the ways a unit picks where to drive. A unit carries several, added in priority order;
// the first one added leads: it asks each in turn for a goal, sends the path to the first that has
// one, and tells the target choosers whether a manual or an automatic path is being followed.
public abstract class PathTarget : MonoBehaviour
{
	private const float DECIDE_TIME = 0.5f;
	// A goal that moved further than this (20 units) from where the path was aimed gets a new path.
	private const float REPATH_DIST_SQ = 400f;

	private PathFinder m_pathfinder;
	private TeamObject m_team;
	private PathTarget m_chosenPathTarget;
	private Transform m_currentTarget;
	private Vector3 m_goalPos;
	private bool m_started;
	private bool m_manual;
	private float m_decideTimer;

	public abstract bool GetGoal(out Transform target, out Vector3 location);

	public virtual bool IsManual()
	{
		return false;
	}

	protected PathFinder Pathfinder()
	{
		if (m_pathfinder == null)
		{
			m_pathfinder = GetComponent<PathFinder>();
		}
		return m_pathfinder;
	}

	protected bool IsEnemy(BattleTarget target)
	{
		if (m_team == null)
		{
			m_team = GetComponent<TeamObject>();
		}
		TeamObject other = target.GetComponent<TeamObject>();
		return other != null && other.m_isAttacker != m_team.m_isAttacker && !other.IsDead();
	}

	protected void RequestDecision()
	{
		GetComponent<PathTarget>().m_decideTimer = 0f;
	}

	void Update()
	{
		if (GetComponent<PathTarget>() != this)
		{
			return;
		}

		m_decideTimer -= Time.deltaTime;
		if (m_started && m_decideTimer > 0f && !IsGone(m_currentTarget))
		{
			return;
		}
		m_decideTimer = DECIDE_TIME;

		PathTarget chosen = null;
		Transform target = null;
		Vector3 location = Vector3.zero;
		foreach (PathTarget pathTarget in GetComponents<PathTarget>())
		{
			if (pathTarget.enabled && pathTarget.GetGoal(out target, out location))
			{
				chosen = pathTarget;
				break;
			}
		}

		bool manual = (chosen != null && chosen.IsManual());
		if (!m_started || manual != m_manual)
		{
			m_started = true;
			m_manual = manual;
			SendMessage(manual ? "OnStartManualPath" : "OnStartAutoPath", SendMessageOptions.DontRequireReceiver);
		}

		// A manual path is already being followed; with no goal the unit stays where its path ends.
		if (chosen == null || manual)
		{
			m_chosenPathTarget = chosen;
			m_currentTarget = null;
			return;
		}

		Vector3 goalPos = (target != null) ? target.position : location;
		if (chosen != m_chosenPathTarget || target != m_currentTarget || (goalPos - m_goalPos).sqrMagnitude > REPATH_DIST_SQ)
		{
			m_chosenPathTarget = chosen;
			m_currentTarget = target;
			m_goalPos = goalPos;
			Pathfinder().CalcPath(target, location);
		}
	}

	private static bool IsGone(Transform target)
	{
		if (target == null)
		{
			return false;
		}
		BattleTarget battleTarget = target.GetComponent<BattleTarget>();
		return battleTarget == null || !battleTarget.enabled;
	}

	private void OnDestroyInBattle()
	{
		enabled = false;
	}
}
