/*
 * Chooses one battle target per ChooseTarget call. It gathers enemy colliders in a sphere of the
 * unit's range and scores each by the first matching predicate index, or by an override function.
 * It then filters by centre distance and, optionally, building line of sight, and keeps the
 * nearest of the best-scored targets. The choice goes to BattleTargetChoice, and a halt request is
 * added to or removed from the PathFinder only when the stop-to-engage state changes. Team and
 * range arrive by message, and another component installs the predicates through Clear and
 * AddPriorityFunc.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(BattleTargetChoice))]
public class PriorityTargetChooser : MonoBehaviour
{
	/// <summary>
	/// Score for a target that matches no predicate; such targets are skipped.
	/// </summary>
	public const int DEFAULT_PRIORITY = 99;
	public enum PriorityType
	{
		AttackerAhead,
		Attacker,
		ThreatAhead,
		Threat,
		BlockAhead,
		TargetObject,
		BaseBuilding,
		PathTarget,
		OtherUnit,
		OtherBuilding,
		StrongVersusUnitType,
		SameUnitType,
		WeakVersusUnitType,
		ManualTarget
	};

	/// <summary>
	/// Parallel lists: index i in both describes one predicate, and that index is the score it
	/// gives.
	/// </summary>
	private List<Func<BattleTarget,bool>> m_priorityCalculations = new List<Func<BattleTarget, bool>>();
	private List<PriorityType> m_priorityTypes = new List<PriorityType>();

	private Transform m_transform;
	private PathFinder m_pathfinder;
	private BattleTargetChoice m_targetChooser;

	private float m_range;
	private LayerMask m_enemyLayerMask;
	public bool m_mustStopToEngage;
	public bool m_needLineOfSight = true;
	private bool m_stoppedToEngage;
	private bool m_shouldStopToEngage;
	private bool m_squashingOtherUnits;

	public bool m_logging;
	
	public Func<BattleTarget,PriorityType,bool> m_shouldStopToEngageFunc;

	/// <summary>
	/// Scores it returns are also used as indices into m_priorityTypes when a target is chosen.
	/// </summary>
	public Func<BattleTarget,int> m_calcPriorityFunc; // overrides func list

	private Collider[] m_enemiesInRange;
	private int m_bestPriority;
	private PriorityType m_bestPriorityType;
	private float angleToTarget;
	private Vector3 toNextWaypoint;
	private bool m_pathTargetAvailable;
	private float m_tryToGetCloseTimer; // when something blocking us
	private List<TeamObject> m_waitingForThisUnit = new List<TeamObject>();
	private bool m_isAttacker;
	private bool m_overlapSpawnPoint;

	void Start()
	{
		m_transform = transform;
		m_pathfinder = GetComponent<PathFinder>();
		m_targetChooser = GetComponent<BattleTargetChoice>();
	}

	public void Clear()
	{
		m_priorityCalculations.Clear();
		m_priorityTypes.Clear();
	}

	public int AddPriorityFunc( Func<BattleTarget,bool> func)
	{
		// Untyped predicates are recorded as Attacker for the stop callback.
		return AddPriorityFunc( PriorityType.Attacker, func);
	}

	public int AddPriorityFunc( PriorityType priorityType, Func<BattleTarget,bool> func)
	{
		m_priorityCalculations.Add(func);
		m_priorityTypes.Add(priorityType);
		return m_priorityCalculations.Count - 1;
	}

	/// <summary>
	/// Example: with predicates [A, B, C], a target matching both B and C scores 1.
	/// </summary>
	private int GetTargetValue( BattleTarget target)
	{
	    if (m_calcPriorityFunc != null)
	    {
	        return m_calcPriorityFunc(target);
	    }

		for (int i = 0; i < m_priorityCalculations.Count; i++)
		{
			if (m_priorityCalculations[i](target))
			{
				return i;
			}
		}
		return DEFAULT_PRIORITY;
	}

	public bool IsPathTargetAvailable()
	{
		return m_pathTargetAvailable;
	}

	public void ChooseTarget()
	{
		m_pathTargetAvailable = false;
		var toTarget = m_pathfinder != null ? m_pathfinder.GetTarget() : null;

		// The timer counts down only while no same-team unit is waiting on this one.
		if (m_tryToGetCloseTimer > 0f && m_waitingForThisUnit.Count == 0 )
		{
			m_tryToGetCloseTimer -= Time.deltaTime;
		}
		
		// A unit that must stop but cannot (it is squashing units or overlapping a spawn point)
		// and is not already halted gets no target, and any halt request it placed is released.
		if ( m_mustStopToEngage && !CanStopToAttack() && (!m_pathfinder.IsHalted()) )
		{
			m_targetChooser.SetTarget( null);
			m_shouldStopToEngage = false;
			UpdateStopToEngage();
			return;
		}
		List<BattleTarget> bestTargets = new List<BattleTarget>();
		m_enemiesInRange = Physics.OverlapSphere(m_transform.position, m_range, m_enemyLayerMask);
		m_bestPriority = DEFAULT_PRIORITY;
		if ( m_logging)
			{Debug.Log("ChooseTarget " + name, this);}
		Vector3 abovePosition = m_transform.position + Vector3.up;
		var maxRangeSq = m_range * m_range;
		foreach( Collider coll in m_enemiesInRange)
		{
			var battleTarget = coll.GetComponent<BattleTarget>();
			if ( battleTarget == null)
			{
				Debug.LogWarning("null battle target", coll.gameObject);
				continue;
			}
			
			int priority = GetTargetValue(battleTarget);
			if ( m_logging)
				{Debug.Log( coll.name + " " + priority + " " + (priority == DEFAULT_PRIORITY ? string.Empty : m_priorityTypes[priority].ToString() ), coll);}
			// The path target is examined even when it scores worse, so that m_pathTargetAvailable
			// can still be set for it.
			if ( priority == DEFAULT_PRIORITY || (priority > m_bestPriority && battleTarget.m_transform != toTarget ))
			{
				continue;
			}
			float distSq = (battleTarget.m_transform.position - m_transform.position).sqrMagnitude;
			// OverlapSphere returns colliders that merely touch the sphere, so the transform
			// centre is checked against the range again here.
			if ( distSq > maxRangeSq)
			{
				if ( m_logging)
				{Debug.Log( "Out of range " + coll.name, coll);}
				continue;
			}
			else
			{
				if ( m_logging)
				{Debug.Log(distSq);}
			}
			// The ray starts one unit above the unit's position.
			Ray ray = new Ray( abovePosition, battleTarget.m_transform.position - m_transform.position);
			
			if ( m_needLineOfSight)
			{
				RaycastHit hitInfo;
				bool hitSomething = Physics.Raycast( ray, out hitInfo, m_range, 1 << LayerManager.g_buildingLayer);

				// The shot counts as blocked only when a building other than the target is hit
				// nearer than the target's centre.
				if ( hitSomething && hitInfo.collider != coll 
				    && hitInfo.distance < Mathf.Sqrt( distSq) )
				{
					if ( m_logging)
					{Debug.Log("Shot blocked by " + hitInfo.collider.name, hitInfo.collider);}
					continue;
				}
			}
			if (battleTarget.m_transform == toTarget )
			{
				m_pathTargetAvailable = true;
			}
			// Equal scores are all kept and the nearest wins. For example, scores 3, 1 and 1 leave
			// two candidates at priority 1.
			if ( priority < m_bestPriority)
			{
				bestTargets.Clear();
				m_bestPriority = priority;
			}
			
			if ( priority == m_bestPriority)
			{
				bestTargets.Add( battleTarget);
			}
		}
		
		float bestDistSq = Mathf.Infinity;
		BattleTarget bestTarget = null;
		
		foreach( BattleTarget battleTarget in bestTargets)
		{
			float distSq = (battleTarget.m_transform.position - m_transform.position).sqrMagnitude;
			if ( distSq < bestDistSq)
			{
				bestDistSq = distSq;
				bestTarget = battleTarget;

			}
		}
		
		if ( bestTarget != null)
		{
			if ( m_logging)
			{Debug.Log( "Closest target " + bestTarget.name + " " + m_bestPriority, bestTarget);}
			// Maps the winning index back to its type for the stop callback.
			m_bestPriorityType = m_priorityTypes[m_bestPriority];
			if ( m_shouldStopToEngageFunc != null)
			{
				m_shouldStopToEngage = m_shouldStopToEngageFunc( bestTarget, m_bestPriorityType);
				if ( m_logging)
				{Debug.Log("m_shouldStopToEngageFunc " + m_shouldStopToEngage);}
				if ( m_mustStopToEngage)
				{
					// A must-stop unit drops a target it should not stop for, unless it is already
					// halted, when firing costs no movement.
					if (!m_shouldStopToEngage && (!m_pathfinder.IsHalted()))
					{
						bestTarget = null;
					}
				}
				else if ( m_shouldStopToEngage && m_tryToGetCloseTimer > 0f)
				{
					// While the close-in timer runs, a target within 90 degrees of the travel
					// direction does not halt the unit, so it keeps closing in.
					toNextWaypoint = m_pathfinder.GetIntendedDirection();
					angleToTarget = Vector3.Angle( toNextWaypoint, bestTarget.m_transform.position - m_transform.position);
					if( angleToTarget < 90f)
					{
						m_shouldStopToEngage = false;	// must be moving towards
					}
				}
			}

		}
		else
		{
			m_shouldStopToEngage = false;

		}

		m_targetChooser.SetTarget(bestTarget);
		UpdateStopToEngage();
	}

	void OnStartBlockingOtherUnit(TeamObject other)
	{
		// Only same-team units count as waiting, but the timer is reset for any blocked unit.
		if (other.m_isAttacker==m_isAttacker)
		{
			m_waitingForThisUnit.Add(other);
		}
		m_tryToGetCloseTimer = 0.75f;
	}

	void OnStopBlockingOtherUnit(TeamObject other)
	{
		m_waitingForThisUnit.Remove(other);
	}

	void OnSetTeam( bool isAttacker)
	{
		m_isAttacker = isAttacker;
		if (isAttacker)
		{
			m_enemyLayerMask = LayerManager.g_defenderMask;
		}
		else
		{
			m_enemyLayerMask = LayerManager.g_attackerMask;
		}
	}

	public void OnSetTankDefinition(TankDefinition tankDef)
	{
		m_range = tankDef.m_range;
	}

	public void OnSetTurretDefinition(TurretDefinition turretDef)
	{
		m_range = turretDef.m_range;
	}
	
	void OnSquashingOtherUnits( bool squashing)
	{
		m_squashingOtherUnits = squashing;
		UpdateStopToEngage();
	}

	void OnOverlapSpawn( bool overlap)
	{
		m_overlapSpawnPoint = overlap;
	}

	private bool CanStopToAttack()
	{
		return !m_squashingOtherUnits && !m_overlapSpawnPoint;
	}

	private void UpdateStopToEngage()
	{
		// The halt request toggles only on change, so each AddHaltRequest is matched by exactly
		// one RemoveHaltRequest.
		bool newValue = m_shouldStopToEngage && CanStopToAttack();

		if (m_stoppedToEngage == newValue)
		{
			return;
		}

		m_stoppedToEngage = !m_stoppedToEngage;
		if (m_stoppedToEngage)
		{
			m_pathfinder.AddHaltRequest( this);
		}
		else
		{
			m_pathfinder.RemoveHaltRequest( this);
		}
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.DrawWireSphere( m_transform.position, m_range);
	}
}
