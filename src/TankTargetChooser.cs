/*
 * Builds the targeting rules for a tank on a PriorityTargetChooser and asks it for a target every
 * frame. OnStartManualPath and OnStartAutoPath each clear the chooser and register a different
 * sequence of tagged predicates, together with a rule for when the tank should stop to engage.
 * Those predicates read shared state: the manual enemy, the recent attackers, the threats, the
 * pathfinder's intended direction and the squared distances set by OnSetTankDefinition. OnSetTeam
 * records whether the tank is on the attacking side and adds the matching path-target components.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(BattleTargetChoice))]
[RequireComponent(typeof(TrackThreats))]
[RequireComponent(typeof(PriorityTargetChooser))]
[RequireComponent(typeof(TrackRecentAttackers))]
public class TankTargetChooser : MonoBehaviour
{
	/// <summary>
	/// Half-width in degrees of the cone ahead of the tank in which units or blockades count as
	/// blocking. Vector3.Angle is unsigned, so the cone is 40° wide.
	/// </summary>
	private const int ANGLE_FOR_BLOCKING_UNITS = 20;

	private PriorityTargetChooser m_priorityTargetChooser;

	private PathFinder m_pathfinder;

	private BattleTarget m_targetEnemy;

	private TrackRecentAttackers m_attackers;

	private TrackThreats m_threats;

	private bool m_blockedThisFrame;

	private float m_blockadeEngagementDistanceSq;

	private float m_interceptRangeSq;

	private bool m_isAttacker;

	private void Awake()
	{
		m_pathfinder = GetComponent<PathFinder>();
		m_priorityTargetChooser = GetComponent<PriorityTargetChooser>();
		m_attackers = GetComponent<TrackRecentAttackers>();
		m_threats = GetComponent<TrackThreats>();
	}

	private void OnStartManualPath()
	{
		m_priorityTargetChooser.Clear();
		// Each predicate is registered with a PriorityType tag; that tag is what
		// ShouldStopToEngageManualPath receives.
		m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.ManualTarget, (BattleTarget a) => a == m_targetEnemy);
		m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.AttackerAhead, (BattleTarget a) => m_attackers.IsAttacker(a.GetComponent<TeamObject>()) && Vector3.Angle(m_pathfinder.GetIntendedDirection(), a.transform.position - base.transform.position) < 90f);
		m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.Attacker, (BattleTarget a) => m_attackers.IsAttacker(a.GetComponent<TeamObject>()));
		m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.Threat, (BattleTarget a) => m_threats.IsThreat(a.GetComponent<TeamObject>()));
		m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.BlockAhead, delegate(BattleTarget a)
		{
			if ((BattleTarget.IsUnitType(a.m_type) || a.m_type == BattleTarget.Type.Blockade) && Vector3.Angle(m_pathfinder.GetIntendedDirection(), a.transform.position - base.transform.position) < ANGLE_FOR_BLOCKING_UNITS)
			{
				return (a.transform.position - base.transform.position).sqrMagnitude <= m_blockadeEngagementDistanceSq;
			}
			return false;
		});
		m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.BaseBuilding, (BattleTarget a) => a.m_type == BattleTarget.Type.Base);
		m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.PathTarget, (BattleTarget a) => a.transform == m_pathfinder.GetTarget());
		m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.OtherUnit, (BattleTarget a) => BattleTarget.IsUnitType(a.m_type));
		m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.OtherBuilding, (BattleTarget a) => a.m_type != BattleTarget.Type.Mine);
		// Leaves the chooser's priority calculation unset for manual paths.
		m_priorityTargetChooser.m_calcPriorityFunc = null;
		m_priorityTargetChooser.m_shouldStopToEngageFunc = ShouldStopToEngageManualPath;
	}

	private bool ShouldStopToEngageManualPath(BattleTarget target, PriorityTargetChooser.PriorityType priority)
	{
		// Artillery-armoured targets never halt a tank on a manual path.
		if (target.m_armourType == BattleTarget.eArmorType.Artillery)
		{
			return false;
		}
		switch (priority)
		{
		case PriorityTargetChooser.PriorityType.ManualTarget:
		case PriorityTargetChooser.PriorityType.BlockAhead:
			return true;
		default:
			return false;
		}
	}

	private void OnStartAutoPath()
	{
		m_priorityTargetChooser.Clear();
		// This predicate always returns false, so it never selects a target. Its only effect is to
		// set m_blockedThisFrame for a blockade, scout or wall that lies inside the cone and
		// within the engagement distance. Update clears that flag before each ChooseTarget.
		m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.Attacker, delegate(BattleTarget a)
		{
			if (!m_blockedThisFrame && (a.m_type == BattleTarget.Type.Blockade || a.m_type == BattleTarget.Type.Scout || a.m_type == BattleTarget.Type.Wall) && Vector3.Angle(m_pathfinder.GetIntendedDirection(), a.transform.position - base.transform.position) < ANGLE_FOR_BLOCKING_UNITS && (a.transform.position - base.transform.position).sqrMagnitude <= m_blockadeEngagementDistanceSq)
			{
				m_blockedThisFrame = true;
			}
			return false;
		});
		m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.ManualTarget, (BattleTarget a) => a == m_targetEnemy);
		// Attackers are registered in separate entries, by armour: scout, then artillery, then
		// tank.
		m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.Attacker, (BattleTarget a) => m_attackers.IsAttacker(a.GetComponent<TeamObject>()) && a.m_armourType == BattleTarget.eArmorType.Scout);
		m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.Attacker, (BattleTarget a) => m_attackers.IsAttacker(a.GetComponent<TeamObject>()) && a.m_armourType == BattleTarget.eArmorType.Artillery);
		m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.Attacker, (BattleTarget a) => m_attackers.IsAttacker(a.GetComponent<TeamObject>()) && a.m_armourType == BattleTarget.eArmorType.Tank);
		m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.Threat, (BattleTarget a) => m_threats.IsThreat(a.GetComponent<TeamObject>()));
		m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.PathTarget, (BattleTarget a) => a.transform == m_pathfinder.GetTarget());
		m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.BlockAhead, delegate(BattleTarget a)
		{
			if ((BattleTarget.IsUnitType(a.m_type) || a.m_type == BattleTarget.Type.Blockade) && Vector3.Angle(m_pathfinder.GetIntendedDirection(), a.transform.position - base.transform.position) < ANGLE_FOR_BLOCKING_UNITS)
			{
				return (a.transform.position - base.transform.position).sqrMagnitude <= m_blockadeEngagementDistanceSq;
			}
			return false;
		});
		m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.OtherBuilding, (BattleTarget a) => a.m_type == BattleTarget.Type.Base);
		m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.OtherBuilding, (BattleTarget a) => a.m_type == BattleTarget.Type.Building || a.m_type == BattleTarget.Type.Garrison);
		m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.OtherBuilding, (BattleTarget a) => !BattleTarget.IsUnitType(a.m_type) && a.m_type != BattleTarget.Type.Mine);
		m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.OtherUnit, (BattleTarget a) => a.m_armourType == BattleTarget.eArmorType.Scout && a.m_type != BattleTarget.Type.Mine);
		m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.OtherUnit, (BattleTarget a) => a.m_armourType == BattleTarget.eArmorType.Artillery && a.m_type != BattleTarget.Type.Mine);
		m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.OtherUnit, (BattleTarget a) => a.m_armourType == BattleTarget.eArmorType.Tank && a.m_type != BattleTarget.Type.Mine);
		m_priorityTargetChooser.m_shouldStopToEngageFunc = ShouldStopToEngageAutoPath;
	}

	private bool ShouldStopToEngageAutoPath(BattleTarget target, PriorityTargetChooser.PriorityType priority)
	{
		// Defenders stop for any target that is not artillery-armoured, whatever its priority.
		if (!m_isAttacker)
		{
			return target.m_armourType != BattleTarget.eArmorType.Artillery;
		}
		// An artillery target with ManualTarget or Attacker priority only stops the tank when it
		// lies less than 90° from the intended direction.
		if ((priority == PriorityTargetChooser.PriorityType.ManualTarget || priority == PriorityTargetChooser.PriorityType.Attacker) && (target.m_armourType != BattleTarget.eArmorType.Artillery || Vector3.Angle(m_pathfinder.GetIntendedDirection(), target.transform.position - base.transform.position) < 90f))
		{
			return true;
		}
		// This dereferences the pathfinder target, so it relies on IsPathTargetAvailable meaning
		// that target exists and has a BattleTarget.
		if (m_priorityTargetChooser.IsPathTargetAvailable() && m_pathfinder.GetTarget().GetComponent<BattleTarget>().m_armourType != BattleTarget.eArmorType.Artillery)
		{
			return true;
		}
		if (m_blockedThisFrame)
		{
			return true;
		}
		return false;
	}

	public void OnSetTankDefinition(TankDefinition tankDef)
	{
		// Both values are squared so that they can be compared with sqrMagnitude. Example: speed 3
		// and range 10 give a blockade distance of 6 (36 squared) and an intercept radius of
		// 3·5+10=25 (625 squared).
		m_blockadeEngagementDistanceSq = 2f * tankDef.m_speed;
		m_blockadeEngagementDistanceSq *= m_blockadeEngagementDistanceSq;
		m_interceptRangeSq = tankDef.m_speed * 5f + tankDef.m_range;
		m_interceptRangeSq *= m_interceptRangeSq;
	}

	private void Update()
	{
		// Cleared before ChooseTarget so a blockade seen in an earlier frame does not keep the
		// tank stopped.
		m_blockedThisFrame = false;
		m_priorityTargetChooser.ChooseTarget();
	}

	private void OnSetTeam(bool isAttacker)
	{
		m_isAttacker = isAttacker;
		if (isAttacker)
		{
			// Attacking tanks follow a manual path and rank path targets as: base, then resources,
			// then buildings or garrisons, then any non-unit that is not a mine.
			base.gameObject.AddComponent<PathTargetManualPath>();
			PathTargetPriorityFunc pathTargetPriorityFunc = base.gameObject.AddComponent<PathTargetPriorityFunc>();
			pathTargetPriorityFunc.AddPriorityFunc((BattleTarget a) => a.m_type == BattleTarget.Type.Base);
			pathTargetPriorityFunc.AddPriorityFunc((BattleTarget a) => a.m_type == BattleTarget.Type.Resource);
			pathTargetPriorityFunc.AddPriorityFunc((BattleTarget a) => a.m_type == BattleTarget.Type.Building || a.m_type == BattleTarget.Type.Garrison);
			pathTargetPriorityFunc.AddPriorityFunc((BattleTarget a) => !BattleTarget.IsUnitType(a.m_type) && a.m_type != BattleTarget.Type.Mine);
		}
		else
		{
			base.gameObject.AddComponent<PathTargetAttacker>();
			PathTargetPriorityFunc pathTargetPriorityFunc = base.gameObject.AddComponent<PathTargetPriorityFunc>();
			// Defenders only target enemies that come within the intercept radius. They also
			// respond to base threats and patrol near their garrison.
			pathTargetPriorityFunc.AddPriorityFunc((BattleTarget a) => (base.transform.position - a.transform.position).sqrMagnitude < m_interceptRangeSq);
			base.gameObject.AddComponent<PathTargetBaseThreat>();
			base.gameObject.AddComponent<PathTargetGeneralLocation>().m_patrolNearGarrison = true;
		}
	}

	private void OnManualEnemy(Transform enemy)
	{
		m_targetEnemy = enemy.GetComponent<BattleTarget>();
	}

	private void OnClearManualEnemy()
	{
		m_targetEnemy = null;
	}

	private void OnDestroyInBattle()
	{
		base.enabled = false;
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		// m_interceptRangeSq is stored squared, so its square root is the radius that is drawn.
		Gizmos.DrawWireSphere(base.transform.position, Mathf.Sqrt(m_interceptRangeSq));
	}
}
