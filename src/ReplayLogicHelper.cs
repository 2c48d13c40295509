/*
 * Applies recorded game-logic events during replay playback. Awake adds a ReplayableObject to this
 * GameObject, and ReplayManager uses that object as the target for events recorded without one. At
 * playback, Event.Playback sends each event's message by name to that object, so Unity delivers it
 * to the private method of the same name here, with the recorded parameter list. Each handler
 * unpacks parameters by position and cast, so the recorded order and types must match what it
 * reads. Most handlers snap the unit's position and yaw before triggering the action.
 */
using UnityEngine;
using System.Collections.Generic;




public class ReplayLogicHelper : MonoBehaviour
{
	private ReplayableObject m_replayable;
	
	
	
	
	
	private void Awake()
	{
		// Exposed through the replayable property; the ReplayableObject derives its id from this
		// GameObject's name.
		m_replayable = gameObject.AddComponent<ReplayableObject>();
	}	

	
	
	
	
	
	/// <summary>
	/// Parameters: [0] unit uid, [1] start position, [2] yaw in degrees, [3] waypoint array.
	/// </summary>
	private void ManualPath(List<object> parameters)
	{
		// get unit
		int uid = (int)parameters[0];
		GameObject unit = UnitsContainer.Instance().GetUnit(uid);
		
		// set start location
		Vector3 position = (Vector3)parameters[1];
		unit.transform.position = position;
		unit.transform.localEulerAngles = new Vector3(0.0f, (float)parameters[2], 0.0f);
		
		// get waypoints and do the path
		Vector3[] waypoints = (Vector3[])parameters[3];
		PathToObject p = unit.GetComponent<PathToObject>();
		p.DoManualPath(waypoints);
	}
	
	
	
	
	
	/// <summary>
	/// Parameters: [0] launcher uid (unit or building, resolved through UidToTarget), [1] position,
	/// [2] yaw, [3] target point forwarded to DoLaunchMissile.
	/// </summary>
	private void LaunchMissile(List<object> parameters)
	{
		// get missile launcher
		int uid = (int)parameters[0];
		Transform launcher = ReplayUtils.UidToTarget(uid);
		
		// move into position
		launcher.position = (Vector3)parameters[1];
		launcher.localEulerAngles = new Vector3(0.0f, (float)parameters[2], 0.0f);
		Vector3 target = (Vector3)parameters[3];
		
		// launch
		launcher.SendMessage("DoLaunchMissile", target);
	}
	
	
	
	
	
	/// <summary>
	/// Parameters: [0] bomb TankDefinition used to pick the bomber, [1] bomber position, [2]
	/// duration forwarded to DoDropBomb.
	/// </summary>
	private void DropBomb(List<object> parameters)
	{
		// get the bomber that can drop the required bomb
		TankDefinition bomb = (TankDefinition)parameters[0];
		Bomber bomber = AirstrikeController.Instance().GetBomber(bomb);
		Transform bomberTransform = bomber.transform;
		
		// move into position
		bomberTransform.position = (Vector3)parameters[1];
		float duration = (float)parameters[2];
		
		// drop
		bomberTransform.SendMessage("DoDropBomb", duration);
	}
	
	
	
	
	/// <summary>
	/// Parameters: [0] uid, [1] position, [2] yaw, [3] waypoint index handed to SetWaypointIndex.
	/// </summary>
	private void SetUnitPosition(List<object> parameters)
	{
		int uid = (int)parameters[0];
		Transform unit = ReplayUtils.UidToTarget(uid);
		unit.position = (Vector3)parameters[1];
		unit.localEulerAngles = new Vector3(0.0f, (float)parameters[2], 0.0f);
		
		PathToObject p = unit.GetComponent<PathToObject>();
		p.SetWaypointIndex((int)parameters[3]);
	}
	
	
	
	
	/// <summary>
	/// Parameters: [0] unit uid, [1] uid of the halt reason; RemoveHaltRequest uses the same
	/// layout.
	/// </summary>
	private void AddHaltRequest(List<object> parameters)
	{
		int uid = (int)parameters[0];
		GameObject unit = UnitsContainer.Instance().GetUnit(uid);
		int reasonUid = (int)parameters[1];
		
		PathToObject p = unit.GetComponent<PathToObject>();
		p.DoAddHaltRequest(reasonUid);
	}
	
	
	
	
	private void RemoveHaltRequest(List<object> parameters)
	{
		int uid = (int)parameters[0];
		GameObject unit = UnitsContainer.Instance().GetUnit(uid);
		int reasonUid = (int)parameters[1];
		
		PathToObject p = unit.GetComponent<PathToObject>();
		p.DoRemoveHaltRequest(reasonUid);
	}
	
	
	
	
	/// <summary>
	/// Parameters: [0] unit uid, [1] new speed written straight onto PathToObject.
	/// </summary>
	private void SetSpeed(List<object> parameters)
	{
		int uid = (int)parameters[0];
		GameObject unit = UnitsContainer.Instance().GetUnit(uid);
		float speed = (float)parameters[1];
		
		PathToObject p = unit.GetComponent<PathToObject>();
		p.speed = speed;
	}
	
	
	
	
	private void SetBattleChoice(List<object> parameters)
	{
		int           uid = (int)parameters[0];
		Transform   trans = ReplayUtils.UidToTarget(uid);
		BattleTargetChoice choice = trans.GetComponent<BattleTargetChoice>();
		BattleTarget target = null;
		
		// With only one parameter, target stays null and the choice is cleared; a second parameter
		// names the target's uid.
		if (parameters.Count > 1)
		{
			uid   = (int)parameters[1];
			target = ReplayUtils.UidToTarget(uid).GetComponent<BattleTarget>();
		}
		
		choice.SetTargetReplay(target);
	}
	
	
	
	
	
	/// <summary>
	/// Parameters: [0] unit uid, [1] final position, [2] yaw, [3] the Path handed to
	/// DoOnPathComplete.
	/// </summary>
	private void OnPathComplete(List<object> parameters)
	{
		// get unit
		int uid = (int)parameters[0];
		GameObject unit = UnitsContainer.Instance().GetUnit(uid);
		
		// set final location
		unit.transform.position = (Vector3)parameters[1];
		unit.transform.localEulerAngles = new Vector3(0.0f, (float)parameters[2], 0.0f);
		Pathfinding.Path path = (Pathfinding.Path)parameters[3];
		
		// complete
		unit.SendMessage("DoOnPathComplete", path);
	}
	
	
	
	
	
	private void SetTarget(List<object> parameters)
	{
		// get unit and target
		int          uid = (int)parameters[0];
		PathToObject p   = UnitsContainer.Instance().GetUnit(uid).GetComponent<PathToObject>();
		Transform    t   = null;
		Vector3      pos = (Vector3)parameters[1];
		
		// if we are chasing an object, set its position
		if (parameters.Count > 2)
		{
			uid = (int)parameters[2];
			t   = ReplayUtils.UidToTarget(uid);
			
			// right now we only support chasing static targets. if we want to chase
			// moving objects this needs to change
			if (uid < 1000)
			{
				// Uids below 1000 are units (see ReplayUtils.UidToTarget), so only unit targets
				// are moved to the recorded position in [3]; building targets keep their own
				// position.
				t.position = (Vector3)parameters[3];
			}
		}
		
		// give to logic
		p.target = t;
		// staticTarget is written only when there is no target transform, so a chase leaves the
		// previous static point in place.
		if (t == null)
		{
			p.staticTarget = pos;
		}
	}
	
	
	
	
	
	/// <summary>
	/// Parameter [0] is the uid of the killed unit or building; DoKilled is sent with no arguments.
	/// </summary>
	private void OnKilled(List<object> parameters)
	{
		// get target
		int       uid = (int)parameters[0];
		Transform trans = ReplayUtils.UidToTarget(uid);
		
		trans.SendMessage("DoKilled");
	}
	
	
	
	
	public ReplayableObject replayable
	{
		get{ return m_replayable; }
	}

}
