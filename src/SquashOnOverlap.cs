/*
 * Resolves overlapping units: for each pair, a unit either halts itself behind the other (waits)
 * or halts the other (squashes) while it pushes through. Every instance keeps a list of all other
 * instances, filled both ways in Awake and emptied in OnDestroy, and trigger callbacks maintain
 * the set of units it currently overlaps. Each frame Update ages release timers for units it
 * waited on, then, unless it is squashed itself, decides per overlapping unit whether to wait or
 * squash and adjusts halt requests on the PathFinders. A squash is recorded on both sides, in the
 * squasher's m_squashing and the victim's m_squashedBy, and StartSquash and StopSquash change the
 * victim's side. State changes are announced through SendMessage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SquashOnOverlap : TrackedObject<SquashOnOverlap>
{
	public override void Awake()
	{
		base.Awake();
		this.m_transform = base.transform;
		// The newcomer adds each existing instance and tells each to add it back, so every pair is
		// linked both ways whatever the spawn order.
		foreach (SquashOnOverlap other in TrackedObject<SquashOnOverlap>.GetInstances())
		{
			if (!(other == this))
			{
				this.m_others.Add(other);
				other.SpawnOther(this);
			}
		}
		this.m_pathfinder = GameObjectUtils.FindComponentInParents<PathFinder>(base.transform);
		this.m_teamObject = GameObjectUtils.FindComponentInParents<TeamObject>(base.transform);
		this.m_battleTargetChoice = GameObjectUtils.FindComponentInParents<BattleTargetChoice>(base.transform);
	}

	public void SpawnOther(SquashOnOverlap other)
	{
		this.m_others.Add(other);
	}

	public void KillOther(SquashOnOverlap other)
	{
		this.m_others.Remove(other);
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		// Unlinks this instance from every other, so none keeps iterating over a destroyed object.
		foreach (SquashOnOverlap other in this.m_others)
		{
			other.KillOther(this);
		}
	}

	public TeamObject GetTeamObject()
	{
		return this.m_teamObject;
	}

	public PathFinder GetPathfinder()
	{
		return this.m_pathfinder;
	}

	public BattleTargetChoice GetBattleTargetChoice()
	{
		return this.m_battleTargetChoice;
	}

	public void StartSquash(SquashOnOverlap other)
	{
		// Only the first squasher adds a halt request, keyed on this object, and sends OnSquash.
		// Later squashers are just recorded, so the unit stays halted until StopSquash has removed
		// all of them.
		if (this.m_squashedBy.Count == 0)
		{
			this.m_pathfinder.AddHaltRequest(this);
			base.SendMessage("OnSquash", SendMessageOptions.DontRequireReceiver);
		}
		this.m_squashedBy.Add(other);
	}

	public void StopSquash(SquashOnOverlap other)
	{
		this.m_squashedBy.Remove(other);
		if (this.m_squashedBy.Count == 0)
		{
			this.m_pathfinder.RemoveHaltRequest(this);
			base.SendMessage("OnUnsquash", SendMessageOptions.DontRequireReceiver);
		}
	}

	public bool IsSquashed()
	{
		return this.m_squashedBy.Count > 0;
	}

	public bool IsSquashingOthers()
	{
		return this.m_squashing.Count > 0;
	}

	private void Update()
	{
		// Drops overlaps whose trigger already exited and whose other unit has moved since that
		// exit. Dictionary.Remove returns true here, so the pending exit record is cleared in the
		// same step. While both units stay still after an exit, the overlap is kept.
		this.m_overlaps.RemoveAll((SquashOnOverlap a) => this.m_lastCollidePosition.ContainsKey(a) && a.m_transform.position != this.m_lastCollidePosition[a] && this.m_lastCollidePosition.Remove(a));
		if (this.m_transform.position != this.m_positionLastFrame)
		{
			// If this unit moved, every pending exit is finalized at once.
			this.m_overlaps.RemoveAll((SquashOnOverlap a) => this.m_lastCollidePosition.ContainsKey(a) && this.m_lastCollidePosition.Remove(a));
		}
		this.m_positionLastFrame = this.m_transform.position;
		if (this.m_waitTimeForUnit.Count > 0)
		{
			// The keys are copied first because the dictionary is written inside the loop, which
			// would invalidate an enumerator over Keys.
			this.m_waitTimeForUnitKeys.Clear();
			this.m_waitTimeForUnitKeys.AddRange(this.m_waitTimeForUnit.Keys);
			foreach (SquashOnOverlap waitedUnit in this.m_waitTimeForUnitKeys)
			{
				this.m_waitTimeForUnit[waitedUnit] -= Time.deltaTime;
				// When a timer expires, the halt request added for that unit is finally removed.
				// With 0.03 s frames the timer runs 0.07, 0.04, 0.01, -0.02, so the release
				// happens on the fourth frame.
				if (this.m_waitTimeForUnit[waitedUnit] < 0f)
				{
					this.m_waitTimeForUnit.Remove(waitedUnit);
					this.m_pathfinder.RemoveHaltRequest(waitedUnit);
				}
			}
		}
		// A squashed unit neither starts nor stops waiting or squashing, so those sets stay
		// unchanged until it is released.
		if (this.m_squashedBy.Count > 0)
		{
			return;
		}
		int count = this.m_squashing.Count;
		foreach (SquashOnOverlap other in this.m_others)
		{
			Vector3 toOther = other.m_transform.position - this.m_transform.position;
			// Height is ignored, so a positive dot means the other unit lies in the half-plane
			// ahead of the intended direction.
			toOther.y = 0f;
			this.dotMovingTowards = Vector3.Dot(this.m_pathfinder.GetIntendedDirection(), toOther);
			bool wasSquashing = this.m_squashing.Contains(other);
			// Squashing needs an overlap with a living unit that is ahead or already being
			// squashed. This keeps a squash going after the other unit slips beside or behind.
			bool shouldSquash = this.m_overlaps.Contains(other) && !other.GetTeamObject().IsDead() && (this.dotMovingTowards > 0f || wasSquashing);
			bool shouldWait = false;
			if (shouldSquash)
			{
				// Units on opposite sides always wait rather than push through each other.
				if (other.GetTeamObject().m_isAttacker != this.m_teamObject.m_isAttacker)
				{
					shouldWait = true;
				}
				else
				{
					this.dotBeingMovedTowards = Vector3.Dot(other.m_transform.forward, -toOther);
					bool otherFacingAway = this.dotBeingMovedTowards < 0f;
					BattleTarget target = other.GetBattleTargetChoice().GetTarget();
					// Wait when following a unit that faces away from this one, is not squashed
					// itself and is at least as fast. Also wait when the other unit's battle
					// target is this unit's path target and the other blocks same-target units,
					// which is false only for artillery.
					shouldWait = ((otherFacingAway && !other.IsSquashed() && this.m_pathfinder.GetSpeed() <= other.GetPathfinder().GetSpeed()) || (target != null && target.transform == this.m_pathfinder.GetTarget() && other.DoesBlockSameTargetUnits()));
				}
			}
			if (shouldWait != this.m_waitList.Contains(other))
			{
				if (shouldWait)
				{
					if (this.m_waitList.Count == 0)
					{
						base.SendMessage("OnWaitingForOtherUnit", true, SendMessageOptions.DontRequireReceiver);
					}
					this.m_waitList.Add(other);
					// A unit still on a release timer already holds its halt request, so the timer
					// is cancelled rather than a second request added; this keeps one request per
					// waited unit.
					if (this.m_waitTimeForUnit.ContainsKey(other))
					{
						this.m_waitTimeForUnit.Remove(other);
					}
					else
					{
						this.m_pathfinder.AddHaltRequest(other);
					}
					other.SendMessage("OnStartBlockingOtherUnit", this.GetTeamObject());
				}
				else
				{
					this.m_waitList.Remove(other);
					if (this.m_waitList.Count == 0)
					{
						base.SendMessage("OnWaitingForOtherUnit", false, SendMessageOptions.DontRequireReceiver);
					}
					// The halt is not lifted yet. The timer in Update releases it after m_waitTime
					// seconds, and if waiting resumes before then, the existing request is reused.
					this.m_waitTimeForUnit[other] = this.m_waitTime;
					other.SendMessage("OnStopBlockingOtherUnit", this.GetTeamObject());
				}
			}
			// Waiting on a unit overrides squashing it.
			shouldSquash &= !this.m_waitList.Contains(other);
			if (shouldSquash != wasSquashing)
			{
				if (shouldSquash)
				{
					if (!this.m_pathfinder.IsHalted())
					{
						// A unit that is not squashing anything cannot start squashing one that
						// is.
						if (this.IsSquashingOthers() || !other.IsSquashingOthers())
						{
							this.m_squashing.Add(other);
							other.StartSquash(this);
						}
					}
				}
				else
				{
					this.m_squashing.Remove(other);
					other.StopSquash(this);
				}
			}
		}
		// count was taken before the loop, so messages fire only on the transitions from none to
		// some and from some to none.
		if (count != this.m_squashing.Count)
		{
			if (count == 0)
			{
				base.SendMessage("OnSquashingOtherUnits", true, SendMessageOptions.DontRequireReceiver);
			}
			else if (this.m_squashing.Count == 0)
			{
				base.SendMessage("OnSquashingOtherUnits", false, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		SquashOnOverlap component = other.GetComponent<SquashOnOverlap>();
		if (component != null)
		{
			if (!this.m_overlaps.Contains(component))
			{
				this.m_overlaps.Add(component);
			}
			// Re-entering cancels a pending exit, so the overlap survives the position checks in
			// Update.
			this.m_lastCollidePosition.Remove(component);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		SquashOnOverlap component = other.GetComponent<SquashOnOverlap>();
		if (component != null)
		{
			// The exit is only recorded here; Update removes the overlap once either unit moves.
			this.m_lastCollidePosition[component] = component.m_transform.position;
		}
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.magenta;
		Gizmos.DrawWireSphere(this.m_transform.position, this.radius);
	}

	public void OnSetTankDefinition(TankDefinition tankDef)
	{
		this.radius = tankDef.m_unitRadius;
		// Artillery does not block same-target units; every other type does.
		this.m_blockSameTargetUnits = (tankDef.m_type != TankDefinition.TankType.Artillery);
	}

	private void OnDestroyInBattle()
	{
		// Releases every unit this one squashes, so none stays halted by a destroyed unit;
		// disabling also stops Update.
		base.enabled = false;
		foreach (SquashOnOverlap squashed in this.m_squashing)
		{
			squashed.StopSquash(this);
		}
		this.m_squashing.Clear();
	}

	public bool DoesBlockSameTargetUnits()
	{
		return this.m_blockSameTargetUnits;
	}

	private PathFinder m_pathfinder;

	private TeamObject m_teamObject;

	private BattleTargetChoice m_battleTargetChoice;

	public Transform m_transform;

	private List<SquashOnOverlap> m_others = new List<SquashOnOverlap>();

	private List<SquashOnOverlap> m_squashedBy = new List<SquashOnOverlap>();

	private List<SquashOnOverlap> m_squashing = new List<SquashOnOverlap>();

	private List<SquashOnOverlap> m_waitList = new List<SquashOnOverlap>();

	/// <summary>
	/// Seconds left before the halt request for a unit this one stopped waiting on is released.
	/// </summary>
	private Dictionary<SquashOnOverlap, float> m_waitTimeForUnit = new Dictionary<SquashOnOverlap, float>();

	private float m_waitTime = 0.1f;

	private float dotMovingTowards;

	private float dotBeingMovedTowards;

	public bool verbose;

	private float radius = 10f;

	public float dotRange = -1f;

	/// <summary>
	/// Units whose trigger overlaps this one, including those that exited but are not yet finalized
	/// by Update.
	/// </summary>
	private List<SquashOnOverlap> m_overlaps = new List<SquashOnOverlap>();

	private Vector3 m_positionLastFrame;

	/// <summary>
	/// Each other unit's position at trigger exit; an entry marks a pending exit.
	/// </summary>
	private Dictionary<SquashOnOverlap, Vector3> m_lastCollidePosition = new Dictionary<SquashOnOverlap, Vector3>();

	private bool m_blockSameTargetUnits;

	private List<SquashOnOverlap> m_waitTimeForUnitKeys = new List<SquashOnOverlap>();
}
