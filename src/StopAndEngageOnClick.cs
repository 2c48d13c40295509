/*
 * Halts a unit through PathFinder halt requests and, while halted, tracks whether it has a target,
 * showing a warning icon when it has none. All coordination goes through SendMessage on the same
 * object: pressing sends OnStopAndEngage with a very long time, releasing or drawing a manual path
 * sends OnCancelStopAndEngage, and Update cancels once the wait time runs out.
 */
using UnityEngine;


public class StopAndEngageOnClick : MonoBehaviour
{
	private PathFinder m_pathfinder;

	public float m_clickStopTime = 5.0f;
	private float m_waitTime = 5.0f;
	private float m_waitTimeLeft = 0.0f;
	
	private enum State
	{
		DontStop, Stop, StopEngage
	}
	
	private State m_state = State.DontStop;
	private bool m_hadTarget = false;
	
	private bool m_overlapSpawnPoint = false;
	
	private void Awake()
	{
		m_pathfinder = GetComponent<PathFinder>();
	}
	
	private void OnPress(bool press)
	{
		if(!TutorialController.Instance().IsPathDraggingEnabled())
			return;

		if(Tweakables.Instance().m_disableManualUnitControl)
			return;

		if(press)
			SendMessage("OnStopAndEngage", int.MaxValue);
		else
			SendMessage("OnCancelStopAndEngage");
	}
	
	private void Update()
	{
		if (m_state == State.DontStop)
			return;
		
		// In StopEngage the timer runs only while there is no target; gaining a target pauses it,
		// and losing one restarts it from the full m_waitTime.
		if (m_state == State.StopEngage)
		{
			bool hasTarget = GetComponent<BattleTargetChoice>().GetTarget() != null;
			if (hasTarget)
			{
				//if last frame unit had no target
				if (!m_hadTarget)
				{
					m_hadTarget = true;
					SendMessage("OnHideWarningIcon");
				}
				
				return;
			}
			else
			{
				//if last frame unit had target
				if (m_hadTarget)
				{
					m_hadTarget = false;
					m_waitTimeLeft = m_waitTime;
					SendMessage("OnShowWarningIcon");
				}
			}
		}
		
		m_waitTimeLeft -= Time.deltaTime;
		if (m_waitTimeLeft <= 0) {
			SendMessage("OnCancelStopAndEngage");
		}
	}
	
	private void OnManualPath(Vector3[] path)
	{
		if (!enabled)
			return;
		
		SendMessage("OnCancelStopAndEngage");
	}
	
	private void OnStopAndEngage(float time)
	{
		if(m_overlapSpawnPoint)
			return;

		if(m_state == State.StopEngage)
			return;
		
		// Only the first stop adds a halt request, so going from Stop to StopEngage keeps a single
		// request, which OnCancelStopAndEngage removes.
		if(m_state == State.DontStop)
		{
			m_pathfinder.AddHaltRequest(this);
		}
		
		bool hasTarget = GetComponent<BattleTargetChoice>().GetTarget() != null;
		m_hadTarget = hasTarget;
		if(hasTarget)
		{
			SendMessage("OnHideWarningIcon");
		}
		else
		{
			SendMessage("OnShowWarningIcon");
		}
		
		m_state = State.StopEngage;
		m_waitTime = time;
		m_waitTimeLeft = time;
	}
	
	private void OnStopAndDontEngage(float time)
	{
		if(m_overlapSpawnPoint)
			return;
		
		// A plain stop never overrides an existing stop, and its timer runs whether or not there
		// is a target.
		if(m_state != State.DontStop)
			return;

		m_pathfinder.AddHaltRequest(this);

		SendMessage("OnShowWarningIcon");
		
		m_state = State.Stop;
		m_waitTimeLeft = time;
	}
	
	private void OnCancelStopAndEngage()
	{
		if(m_state == State.DontStop)
			return;
		
		m_pathfinder.RemoveHaltRequest(this);
		
		m_state = State.DontStop;
		SendMessage("OnHideWarningIcon");
	}
	
	private void OnDestroyInBattle()
	{
		enabled = false;
		SendMessage("OnHideWarningIcon");
	}
	
	private void OnOverlapSpawn(bool overlap)
	{
		m_overlapSpawnPoint = overlap;
	}
}
