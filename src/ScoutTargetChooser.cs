/*
 * Configures target selection for a scout unit by registering predicates on a
 * PriorityTargetChooser on the same object. Each predicate is tied to a priority type, and a
 * separate rule decides whether the unit should stop to engage a target. There is one set for
 * manual-path movement and another for auto-path movement. Awake caches the sibling components
 * that the predicates read, OnSetTeam adds path-target components whose predicate lists differ for
 * attackers and defenders, and Update asks the chooser for a target every frame. Manual enemy
 * selection, halt-box notifications and the tank definition only set fields that the lambdas read
 * when they run, so later changes take effect without registering again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PriorityTargetChooser))]
[RequireComponent(typeof(TrackRecentAttackers))]
[RequireComponent(typeof(TrackThreats))]
[RequireComponent(typeof(BattleTargetChoice))]
public class ScoutTargetChooser : MonoBehaviour
{
	private void Awake()
	{
		this.m_pathfinder = base.GetComponent<PathFinder>();
		this.m_priorityTargetChooser = base.GetComponent<PriorityTargetChooser>();
		this.m_attackers = base.GetComponent<TrackRecentAttackers>();
		this.m_threats = base.GetComponent<TrackThreats>();
	}

	private void OnStartManualPath()
	{
		// Clear runs before the manual-path set is added, so predicates from an earlier auto-path
		// setup are not left mixed in with these.
		this.m_priorityTargetChooser.Clear();
		this.m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.ManualTarget, (BattleTarget a) => a == this.m_targetEnemy);
		// Vector3.Angle returns 0 to 180 degrees, so under 90 means the attacker lies in the
		// half-space ahead of the intended direction. An attacker exactly beside the unit gives 90
		// and fails this test, but it still matches the plain Attacker predicate.
		this.m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.AttackerAhead, (BattleTarget a) => this.m_attackers.IsAttacker(a.GetComponent<TeamObject>()) && Vector3.Angle(this.m_pathfinder.GetIntendedDirection(), a.transform.position - base.transform.position) < 90f);
		this.m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.Attacker, (BattleTarget a) => this.m_attackers.IsAttacker(a.GetComponent<TeamObject>()));
		this.m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.Threat, (BattleTarget a) => this.m_threats.IsThreat(a.GetComponent<TeamObject>()));
		// Only units or blockades within a 20-degree cone of the intended direction count as
		// blocking, which is a narrower test than the 90 degrees used for attackers.
		this.m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.BlockAhead, (BattleTarget a) => (BattleTarget.IsUnitType(a.m_type) || a.m_type == BattleTarget.Type.Blockade) && Vector3.Angle(this.m_pathfinder.GetIntendedDirection(), a.transform.position - base.transform.position) < ANGLE_FOR_BLOCKING_UNITS);
		this.m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.BaseBuilding, (BattleTarget a) => a.m_type == BattleTarget.Type.Base);
		this.m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.PathTarget, (BattleTarget a) => a.transform == this.m_pathfinder.GetTarget());
		this.m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.OtherUnit, (BattleTarget a) => BattleTarget.IsUnitType(a.m_type));
		// Matches every target except mines, units included, so it is the broadest predicate in
		// this set.
		this.m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.OtherBuilding, (BattleTarget a) => a.m_type != BattleTarget.Type.Mine);
		this.m_priorityTargetChooser.m_shouldStopToEngageFunc = new Func<BattleTarget, PriorityTargetChooser.PriorityType, bool>(this.ShouldStopToEngageManualPath);
	}

	/// <summary>
	/// On a manual path the unit stops only for its manually chosen enemy. It never stops for
	/// artillery, even when the artillery is that enemy, because the armour check runs first.
	/// </summary>
	private bool ShouldStopToEngageManualPath(BattleTarget a, PriorityTargetChooser.PriorityType priority)
	{
		if (a.m_armourType == BattleTarget.eArmorType.Artillery)
		{
			return false;
		}
		if (priority != PriorityTargetChooser.PriorityType.ManualTarget)
		{
			return false;
		}
		return true;
	}

	private void OnStartAutoPath()
	{
		this.m_priorityTargetChooser.Clear();
		this.m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.ManualTarget, (BattleTarget a) => a == this.m_targetEnemy);
		// Artillery has its own priority on auto paths, while the manual-path set has no dedicated
		// artillery predicate.
		this.m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.StrongVersusUnitType, (BattleTarget a) => a.m_armourType == BattleTarget.eArmorType.Artillery);
		this.m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.Attacker, (BattleTarget a) => this.m_attackers.IsAttacker(a.GetComponent<TeamObject>()));
		this.m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.Threat, (BattleTarget a) => this.m_threats.IsThreat(a.GetComponent<TeamObject>()));
		this.m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.TargetObject, (BattleTarget a) => a.m_type == BattleTarget.Type.Resource);
		// Uses the halt-box list instead of an angle test: a target counts as blocking only while
		// one of its halt boxes is stopping this unit.
		this.m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.BlockAhead, (BattleTarget a) => this.m_haltBoxes.Contains(a));
		this.m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.OtherBuilding, (BattleTarget a) => a.m_armourType == BattleTarget.eArmorType.Building && a.m_type != BattleTarget.Type.Mine);
		this.m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.SameUnitType, (BattleTarget a) => a.m_armourType == BattleTarget.eArmorType.Scout && a.m_type != BattleTarget.Type.Mine);
		this.m_priorityTargetChooser.AddPriorityFunc(PriorityTargetChooser.PriorityType.WeakVersusUnitType, (BattleTarget a) => a.m_armourType == BattleTarget.eArmorType.Heavy && a.m_type != BattleTarget.Type.Mine);
		this.m_priorityTargetChooser.m_shouldStopToEngageFunc = new Func<BattleTarget, PriorityTargetChooser.PriorityType, bool>(this.ShouldStopToEngageAutoPath);
	}

	/// <summary>
	/// Checks run in order: artillery, manual target, team, then path target. Artillery is engaged
	/// only when it is not ahead, that is when its offset dotted with the intended direction is
	/// zero or negative; artillery 10 units straight ahead gives a positive dot, so the unit keeps
	/// moving. Defenders stop for every other target. Attackers whose path target is artillery
	/// never stop for non-manual targets, and otherwise stop only once their path target is no
	/// longer ahead.
	/// </summary>
	private bool ShouldStopToEngageAutoPath(BattleTarget a, PriorityTargetChooser.PriorityType priority)
	{
		if (a.m_armourType == BattleTarget.eArmorType.Artillery)
		{
			return Vector3.Dot(a.transform.position - base.transform.position, this.m_pathfinder.GetIntendedDirection()) <= 0f;
		}
		if (priority == PriorityTargetChooser.PriorityType.ManualTarget)
		{
			return true;
		}
		if (!this.m_isAttacker)
		{
			return true;
		}
		if (this.m_pathfinder.GetTarget() != null && this.m_pathfinder.GetTarget().GetComponent<BattleTarget>().m_armourType == BattleTarget.eArmorType.Artillery)
		{
			return false;
		}
		if (this.m_priorityTargetChooser.IsPathTargetAvailable() && Vector3.Dot(this.m_pathfinder.GetTarget().position - base.transform.position, this.m_pathfinder.GetIntendedDirection()) <= 0f)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Computes the distance covered in INTERCEPT_RANGE_MOVEMENT_TIME seconds plus weapon range,
	/// then squares it so it can be compared with sqrMagnitude without a square root. For example,
	/// speed 10 and range 20 give (15 + 20)^2 = 1225.
	/// </summary>
	public void OnSetTankDefinition(TankDefinition tankDef)
	{
		this.m_interceptRangeSq = tankDef.m_speed * INTERCEPT_RANGE_MOVEMENT_TIME + tankDef.m_range;
		this.m_interceptRangeSq *= this.m_interceptRangeSq;
	}

	private void Update()
	{
		this.m_priorityTargetChooser.ChooseTarget();
	}

	private void OnSetTeam(bool isAttacker)
	{
		this.m_isAttacker = isAttacker;
		if (isAttacker)
		{
			base.gameObject.AddComponent<PathTargetManualPath>();
			PathTargetPriorityFunc pathTargetPriorityFunc = base.gameObject.AddComponent<PathTargetPriorityFunc>();
			pathTargetPriorityFunc.AddPriorityFunc((BattleTarget a) => a.m_armourType == BattleTarget.eArmorType.Artillery);
			pathTargetPriorityFunc.AddPriorityFunc((BattleTarget a) => a.m_type == BattleTarget.Type.Resource);
			// Matches non-unit targets other than mines and turrets.
			pathTargetPriorityFunc.AddPriorityFunc((BattleTarget a) => !BattleTarget.IsUnitType(a.m_type) && a.m_type != BattleTarget.Type.Mine && a.m_type != BattleTarget.Type.Turret);
			pathTargetPriorityFunc.AddPriorityFunc((BattleTarget a) => a.m_armourType == BattleTarget.eArmorType.Scout && a.m_type != BattleTarget.Type.Mine);
			pathTargetPriorityFunc.AddPriorityFunc((BattleTarget a) => a.m_armourType == BattleTarget.eArmorType.Heavy && a.m_type != BattleTarget.Type.Mine);
		}
		else
		{
			PathTargetPriorityFunc pathTargetPriorityFunc = base.gameObject.AddComponent<PathTargetPriorityFunc>();
			pathTargetPriorityFunc.AddPriorityFunc((BattleTarget a) => this.m_attackers.IsAttacker(a.GetComponent<TeamObject>()));
			// m_interceptRangeSq is read each time the predicate is evaluated, not when it is
			// registered, so the range from OnSetTankDefinition applies whichever handler runs
			// first.
			pathTargetPriorityFunc.AddPriorityFunc((BattleTarget a) => a.m_armourType == BattleTarget.eArmorType.Artillery && (base.transform.position - a.transform.position).sqrMagnitude < this.m_interceptRangeSq);
			base.gameObject.AddComponent<PathTargetBaseThreat>();
			base.gameObject.AddComponent<PathTargetGeneralLocation>();
		}
	}

	private void OnManualEnemy(Transform enemy)
	{
		// Stores the enemy's BattleTarget, which both ManualTarget predicates compare against by
		// reference.
		this.m_targetEnemy = enemy.GetComponent<BattleTarget>();
	}

	private void OnClearManualEnemy()
	{
		this.m_targetEnemy = null;
	}

	private void OnDestroyInBattle()
	{
		// Disabling stops Update, so the chooser is no longer asked for targets once the unit is
		// destroyed in battle.
		base.enabled = false;
	}

	private void OnHaltedBy(HaltForCollision haltBox)
	{
		// The list allows duplicates and Remove drops a single occurrence. As long as each halt is
		// paired with its release, a target stays listed while any of its halt boxes still blocks
		// the unit.
		this.m_haltBoxes.Add(GameObjectUtils.FindComponentInParents<BattleTarget>(haltBox.transform));
	}

	private void OnNoLongerHaltedBy(HaltForCollision haltBox)
	{
		this.m_haltBoxes.Remove(GameObjectUtils.FindComponentInParents<BattleTarget>(haltBox.transform));
	}

	/// <summary>
	/// Degrees; the half-width of the cone ahead in which units and blockades count as blocking on
	/// a manual path.
	/// </summary>
	private const int ANGLE_FOR_BLOCKING_UNITS = 20;

	/// <summary>
	/// Seconds of movement added to weapon range when computing the intercept radius.
	/// </summary>
	private const float INTERCEPT_RANGE_MOVEMENT_TIME = 1.5f;

	private PriorityTargetChooser m_priorityTargetChooser;

	private PathFinder m_pathfinder;

	private BattleTarget m_targetEnemy;

	/// <summary>
	/// Targets whose halt boxes currently stop this unit; read by the auto-path BlockAhead
	/// predicate.
	/// </summary>
	private List<BattleTarget> m_haltBoxes = new List<BattleTarget>();

	private TrackRecentAttackers m_attackers;

	private TrackThreats m_threats;

	/// <summary>
	/// A squared distance; see OnSetTankDefinition.
	/// </summary>
	private float m_interceptRangeSq;

	/// <summary>
	/// Set by OnSetTeam and read by ShouldStopToEngageAutoPath.
	/// </summary>
	private bool m_isAttacker;
}
