/*
 * Configures the PriorityTargetChooser on the same object for an artillery unit, so that it must
 * stop before firing and skips the line-of-sight check. It then installs one of two ordered
 * predicate lists, depending on whether a manual or an automatic path has started. Messages from
 * other components only set fields here: the stop-and-engage flag, the waiting flag, the halt-box
 * list and the manual enemy. The installed predicates and the stop-to-engage callbacks read those
 * fields whenever Update runs the chooser. OnSetTeam adds path-target components that differ for
 * attackers and defenders, and OnSetTankDefinition derives the squared distances that the
 * predicates compare against.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(BattleTargetChoice))]
[RequireComponent(typeof(TrackRecentAttackers))]
[RequireComponent(typeof(PriorityTargetChooser))]
[RequireComponent(typeof(TrackThreats))]
public class ArtilleryTargetChooser : MonoBehaviour
{
	/// <summary>
	/// Half-width in degrees of the cone around the intended direction inside which a unit or
	/// blockade counts as blocking the path.
	/// </summary>
	private const int ANGLE_FOR_BLOCKING_UNITS = 20;

	private PriorityTargetChooser m_priorityTargetChooser;
	
	private PathFinder m_pathfinder;

	private BattleTarget m_targetEnemy;
	private TrackRecentAttackers m_attackers;
	private TrackThreats m_threats;
	/// <summary>
	/// Halt boxes currently holding this unit; any entry lets every lower-priority target stop the
	/// unit.
	/// </summary>
	private List<HaltForCollision> m_haltBoxes = new List<HaltForCollision>();

	private bool m_stopAndEngage;
	private bool m_waitingForOtherUnit;

	/// <summary>
	/// These squared distances stay zero until OnSetTankDefinition runs, so every predicate
	/// compares sqrMagnitude without taking a square root.
	/// </summary>
	private float m_blockadeEngagementDistanceSq;

	private float m_minRangeSq;
	private float m_interceptRangeSq;
	
	void Awake()
	{
		m_pathfinder = GetComponent<PathFinder>();

		m_priorityTargetChooser = GetComponent<PriorityTargetChooser>();
		// With must-stop set, the chooser drops any target whose stop callback returns false
		// unless the pathfinder is already halted; with line of sight off, buildings never block a
		// shot.
		m_priorityTargetChooser.m_mustStopToEngage = true;
		m_priorityTargetChooser.m_needLineOfSight = false;
		
		m_attackers = GetComponent<TrackRecentAttackers>();
		m_threats = GetComponent<TrackThreats>();
	}

	void OnStartManualPath()
	{
		// The chooser scores a target by the index of the first predicate it matches, lowest
		// winning, so the add order below is the priority order. For example, a manual target that
		// is also an attacker scores 0, not 2.
		m_priorityTargetChooser.Clear();
		m_priorityTargetChooser.AddPriorityFunc( PriorityTargetChooser.PriorityType.ManualTarget, (a) =>
		{
			return a == m_targetEnemy;
		});
		m_priorityTargetChooser.AddPriorityFunc( PriorityTargetChooser.PriorityType.AttackerAhead, (a) =>
		{
			// An angle under 90 degrees puts the attacker in the half-space ahead of the intended
			// direction of travel.
			return m_attackers.IsAttacker( a.GetComponent<TeamObject>() ) &&
				Vector3.Angle( m_pathfinder.GetIntendedDirection(),
					a.transform.position - transform.position)
				< 90f; 
		});
		m_priorityTargetChooser.AddPriorityFunc( PriorityTargetChooser.PriorityType.Attacker, (a) =>
		{
			return m_attackers.IsAttacker( a.GetComponent<TeamObject>() );
		});
		m_priorityTargetChooser.AddPriorityFunc( PriorityTargetChooser.PriorityType.Threat, (a) =>
		{
			return m_threats.IsThreat( a.GetComponent<TeamObject>() );
		});
		m_priorityTargetChooser.AddPriorityFunc( PriorityTargetChooser.PriorityType.BlockAhead, (a) =>
		{ 
			// Example: minRange 4 and speed 2 give an engagement distance of 5, so a unit or
			// blockade within 20 degrees of the path and 25 squared units away qualifies.
			return (BattleTarget.IsUnitType(a.m_type) ||
				a.m_type == BattleTarget.Type.Blockade) &&
				Vector3.Angle( m_pathfinder.GetIntendedDirection(),
					a.transform.position - transform.position)
				< ANGLE_FOR_BLOCKING_UNITS &&
				(a.transform.position - transform.position).sqrMagnitude <= m_blockadeEngagementDistanceSq;
		});
		m_priorityTargetChooser.AddPriorityFunc( PriorityTargetChooser.PriorityType.BaseBuilding, (a) =>
		{	// bases next
			// A base inside minimum range also fails OtherUnit and OtherBuilding, so it scores the
			// default and is never chosen.
			return a.m_type == BattleTarget.Type.Base &&
				(a.transform.position - transform.position).sqrMagnitude > m_minRangeSq;
		});
		m_priorityTargetChooser.AddPriorityFunc( PriorityTargetChooser.PriorityType.OtherUnit, (a) =>
		{
			return BattleTarget.IsUnitType(a.m_type);
		});
		m_priorityTargetChooser.AddPriorityFunc( PriorityTargetChooser.PriorityType.OtherBuilding, (a) =>
		{	// everything else
			return a.m_type != BattleTarget.Type.Mine &&
				(a.transform.position - transform.position).sqrMagnitude > m_minRangeSq;
		});

		// Manual-path targeting now uses the stop rule that matches this list.
		m_priorityTargetChooser.m_shouldStopToEngageFunc = ShouldStopToEngageManualPath;
	}

    /// <summary>
    /// A manual target or a blocker ahead always halts the unit; any other priority fires only when
    /// the unit is already waiting or held by a halt box.
    /// </summary>
    private bool ShouldStopToEngageManualPath(BattleTarget a, PriorityTargetChooser.PriorityType priority)
    {
        switch (priority)
        {
            case PriorityTargetChooser.PriorityType.ManualTarget:
            case PriorityTargetChooser.PriorityType.BlockAhead:
                return true;
            default:
                return m_waitingForOtherUnit || m_haltBoxes.Count > 0;
        }
    }

	void OnStartAutoPath()
	{
		m_priorityTargetChooser.Clear();
		// The first four entries share the TargetObject type, so the stop callback treats them
		// alike, while their indices still rank artillery-armoured, then tank-armoured, then
		// scout-armoured targets, then defences and blockades.
		m_priorityTargetChooser.AddPriorityFunc( PriorityTargetChooser.PriorityType.TargetObject, (a) =>
		{
			return (a.m_type == BattleTarget.Type.Turret ||
				    a.m_type == BattleTarget.Type.Artillery) &&
				a.m_armourType == BattleTarget.eArmorType.Artillery;
		});
		m_priorityTargetChooser.AddPriorityFunc( PriorityTargetChooser.PriorityType.TargetObject, (a) =>
		{
			return (a.m_type == BattleTarget.Type.Turret ||
			        a.m_type == BattleTarget.Type.Tank) &&
				a.m_armourType == BattleTarget.eArmorType.Tank;
		});
		m_priorityTargetChooser.AddPriorityFunc( PriorityTargetChooser.PriorityType.TargetObject, (a) =>
		{
			return (a.m_type == BattleTarget.Type.Turret ||
			        a.m_type == BattleTarget.Type.Scout) &&
				a.m_armourType == BattleTarget.eArmorType.Scout;
		});
		m_priorityTargetChooser.AddPriorityFunc( PriorityTargetChooser.PriorityType.TargetObject, (a) =>
		{
			return a.m_type == BattleTarget.Type.Defence ||
				a.m_type == BattleTarget.Type.Blockade;
		});

		m_priorityTargetChooser.AddPriorityFunc( PriorityTargetChooser.PriorityType.PathTarget, (a) =>
		{
			// Matches the object the pathfinder is currently heading for.
			return (a.transform == m_pathfinder.GetTarget());
		});
		m_priorityTargetChooser.AddPriorityFunc( PriorityTargetChooser.PriorityType.OtherBuilding, (a) =>
		{
			return a.m_type == BattleTarget.Type.Base &&
				(a.transform.position - transform.position).sqrMagnitude > m_minRangeSq;
		});
		m_priorityTargetChooser.AddPriorityFunc( PriorityTargetChooser.PriorityType.OtherBuilding, (a) =>
		{	// just about anything else
			return a.m_type != BattleTarget.Type.Mine &&
				(a.transform.position - transform.position).sqrMagnitude > m_minRangeSq;
		});

		m_priorityTargetChooser.m_shouldStopToEngageFunc = ShouldStopToEngageAutoPath;
	}

	/// <summary>
	/// Unlike the manual rule, the auto-path rule also lets the stop-and-engage flag halt the unit
	/// for lower priorities.
	/// </summary>
	private bool ShouldStopToEngageAutoPath(BattleTarget a, PriorityTargetChooser.PriorityType priority)
	{
		switch (priority)
		{
			case PriorityTargetChooser.PriorityType.TargetObject:
			case PriorityTargetChooser.PriorityType.PathTarget:
				return true;
			default:
				return m_stopAndEngage || m_waitingForOtherUnit || m_haltBoxes.Count > 0;
		}
	}

	void OnStopAndEngage(float time)
	{
		// The time argument is ignored; the flag stays set until OnCancelStopAndEngage.
		m_stopAndEngage = true;
	}
	
	void OnCancelStopAndEngage()
	{
		m_stopAndEngage = false;
	}

	void OnWaitingForOtherUnit(bool waiting)
	{
		m_waitingForOtherUnit = waiting;
	}

	void OnHaltedBy(HaltForCollision haltBox)
	{
		m_haltBoxes.Add(haltBox);
	}

	void OnNoLongerHaltedBy(HaltForCollision haltBox)
	{
		// List.Remove drops only one occurrence, so a box added twice needs two removals.
		m_haltBoxes.Remove(haltBox);
	}

	/// <summary>
	/// Example: minRange 4, speed 2 and range 10 give minRangeSq 16, blockade distance (4 + 1)² =
	/// 25 and intercept range (10 + 10)² = 400.
	/// </summary>
	public void OnSetTankDefinition(TankDefinition tankDef)
	{
		m_minRangeSq = tankDef.m_minRange;
		m_minRangeSq *= m_minRangeSq;

		m_blockadeEngagementDistanceSq = tankDef.m_minRange + 0.5f * tankDef.m_speed;
		m_blockadeEngagementDistanceSq *= m_blockadeEngagementDistanceSq;

		m_interceptRangeSq = tankDef.m_speed * 5f + tankDef.m_range;
		m_interceptRangeSq *= m_interceptRangeSq;
	}

	void Update()
	{
		m_priorityTargetChooser.ChooseTarget();
	}

	void OnSetTeam( bool isAttacker)
	{
		// Attackers get a manual path, ranked location predicates (defensive structures, then
		// bases, then other non-unit, non-mine objects beyond minimum range) and a general
		// location. Defenders get attacker pursuit, an intercept predicate, base-threat tracking
		// and a general location that patrols near the garrison.
		if(isAttacker)
		{
			var manualPathMethod = gameObject.AddComponent<PathTargetManualPath>();

			var priorityLocation = gameObject.AddComponent<PathTargetPriorityFunc>();
			priorityLocation.AddPriorityFunc((a)=>
			{
				return a.m_type == BattleTarget.Type.Turret ||
					a.m_type == BattleTarget.Type.Defence ||
						a.m_type == BattleTarget.Type.Blockade;
			});
			priorityLocation.AddPriorityFunc((a)=>
			{
				return a.m_type == BattleTarget.Type.Base;
			});
			priorityLocation.AddPriorityFunc((a)=>
			{
				return !BattleTarget.IsUnitType(a.m_type) &&
					a.m_type != BattleTarget.Type.Mine &&
					(a.transform.position - transform.position).sqrMagnitude > m_minRangeSq;
			});

			var generalLocation = gameObject.AddComponent<PathTargetGeneralLocation>();
		}
		else
		{
			var attacker = gameObject.AddComponent<PathTargetAttacker>();

			var priorityLocation = gameObject.AddComponent<PathTargetPriorityFunc>();
			// Matches targets within the intercept radius of 5 × speed + range.
			priorityLocation.AddPriorityFunc((a) => {	// attacker near garrison
				return (transform.position - a.transform.position).sqrMagnitude < m_interceptRangeSq;
			});

			var baseThreat = gameObject.AddComponent<PathTargetBaseThreat>();

			var generalLocation = gameObject.AddComponent<PathTargetGeneralLocation>();
			generalLocation.m_patrolNearGarrison = true;
		}
	}

	void OnManualEnemy( Transform enemy)
	{
		m_targetEnemy = enemy.GetComponent<BattleTarget>();
	}

	void OnClearManualEnemy()
	{
		m_targetEnemy = null;
	}

	void OnDestroyInBattle()
	{
		// Disabling stops Update, so no more targets are chosen after destruction.
		enabled = false;
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		// Draws the intercept radius, recovered from the cached square.
		Gizmos.DrawWireSphere( transform.position, Mathf.Sqrt(m_interceptRangeSq));
	}
}
