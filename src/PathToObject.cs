using System.Collections.Generic;
using UnityEngine;

// Moves a unit along its waypoints: a path found on the road graph to its target, or a path drawn
// by the player. PathFinder drives it live and records the calls; replays drive it directly.
public class PathToObject : MonoBehaviour
{
	public Transform target;
	public Vector3 staticTarget;
	public float speed;
	public float m_turnSpeedDegrees = 180f;

	private Seeker m_seeker;
	private Vector3[] m_waypoints;
	private int m_waypointIndex;
	private List<int> m_haltRequests = new List<int>();
	private Vector3 m_destination;
	private float m_range;
	private float m_baseSpeed;
	private float m_speedMultiplier = 1f;
	private bool m_movedThisFrame;
	private bool m_wasMoving;
	private float m_turnDelta;

	private void Awake()
	{
		m_seeker = GetComponent<Seeker>();
		// PathFinder looks this component up in its own Awake, so it is added only now.
		if (GetComponent<PathFinder>() == null)
		{
			gameObject.AddComponent<PathFinder>();
		}
	}

	private void OnSetTankDefinition(TankDefinition tankDef)
	{
		m_baseSpeed = tankDef.m_speed;
		m_range = tankDef.m_range;
		speed = m_baseSpeed * m_speedMultiplier;
	}

	private void OnSetMultipliers(BattleController.PowerupMultipliers multipliers)
	{
		m_speedMultiplier = multipliers.speed;
		speed = m_baseSpeed * m_speedMultiplier;
	}

	public void DoCalcPath()
	{
		m_destination = (target != null) ? target.position : staticTarget;
		// A building is approached to the nearest road point from which it is in range.
		CachePointsOnGraph points = (target != null) ? target.GetComponent<CachePointsOnGraph>() : null;
		if (points != null)
		{
			m_destination = points.GetTargetPointOnRoad(transform.position, m_range);
		}
		m_seeker.StartPath(transform.position, m_destination, OnPathComplete);
	}

	private void OnPathComplete(Pathfinding.Path path)
	{
		// With no route on the graph the unit heads straight for its destination.
		if (path.error || path.vectorPath.Length == 0)
		{
			path.vectorPath = new Vector3[] { transform.position, m_destination };
		}

		if (ReplayManager.Instance().Mode == ReplayManager.eMode.RECORD)
		{
			List<object> eventData = new List<object>();
			eventData.Add(UnitsContainer.Instance().GetUid(gameObject));
			eventData.Add(transform.position);
			eventData.Add(transform.localEulerAngles.y);
			eventData.Add(path);
			ReplayManager.Instance().RecordEvent(BattleController.Instance().GetTimeElapsed(), null, "OnPathComplete", eventData);
		}

		DoOnPathComplete(path);
	}

	private void DoOnPathComplete(Pathfinding.Path path)
	{
		SetWaypoints(path.vectorPath);
	}

	public void DoManualPath(Vector3[] path)
	{
		SetWaypoints(path);
	}

	private void SetWaypoints(Vector3[] waypoints)
	{
		m_waypoints = (Vector3[])waypoints.Clone();
		m_waypointIndex = 0;
	}

	public void DoAddHaltRequest(int reasonUid)
	{
		m_haltRequests.Add(reasonUid);
	}

	public void DoRemoveHaltRequest(int reasonUid)
	{
		m_haltRequests.Remove(reasonUid);
	}

	void Update()
	{
		m_movedThisFrame = false;
		m_turnDelta = 0f;

		if (IsHalted() || ReachedTarget() || m_waypoints == null || speed <= 0f)
		{
			m_wasMoving = false;
			return;
		}

		Vector3 pos = transform.position;
		Vector3 toNext = m_waypoints[m_waypointIndex] - pos;
		toNext.y = 0f;
		if (toNext.sqrMagnitude > 0.0001f)
		{
			float yaw = transform.eulerAngles.y;
			float delta = Mathf.DeltaAngle(yaw, Quaternion.LookRotation(toNext).eulerAngles.y);
			float maxTurn = m_turnSpeedDegrees * Time.deltaTime;
			m_turnDelta = Mathf.Clamp(delta, -maxTurn, maxTurn);
			transform.rotation = Quaternion.Euler(0f, yaw + m_turnDelta, 0f);

			// A waypoint more than 90 degrees off is turned towards on the spot first.
			if (Mathf.Abs(delta - m_turnDelta) > 90f)
			{
				m_wasMoving = false;
				return;
			}
		}

		float step = speed * Time.deltaTime;
		while (step > 0f && m_waypointIndex < m_waypoints.Length)
		{
			Vector3 toWaypoint = m_waypoints[m_waypointIndex] - pos;
			float dist = toWaypoint.magnitude;
			if (dist <= step)
			{
				pos = m_waypoints[m_waypointIndex];
				step -= dist;
				m_waypointIndex++;
			}
			else
			{
				pos += toWaypoint * (step / dist);
				step = 0f;
			}
		}
		transform.position = pos;

		m_movedThisFrame = true;
		if (!m_wasMoving)
		{
			m_wasMoving = true;
			SendMessage("OnStartMoving", SendMessageOptions.DontRequireReceiver);
		}
	}

	public Vector3 GetNextWaypoint()
	{
		if (m_waypoints != null && m_waypointIndex < m_waypoints.Length)
		{
			return m_waypoints[m_waypointIndex];
		}
		return transform.position + transform.forward;
	}

	public bool IsHalted()
	{
		return m_haltRequests.Count > 0;
	}

	public bool HasMovedThisFrame()
	{
		return m_movedThisFrame;
	}

	public bool ReachedTarget()
	{
		return m_waypoints != null && m_waypointIndex >= m_waypoints.Length;
	}

	public float GetTurnDeltaThisFrame()
	{
		return m_turnDelta;
	}

	public int GetWaypointIndex()
	{
		return m_waypointIndex;
	}

	public void SetWaypointIndex(int index)
	{
		m_waypointIndex = index;
	}
}
