/*
 * Shows recon and battle timers through a GameObject state machine whose state names match the
 * eState values. While more than 5.5 seconds remain, Update writes the time as minutes:seconds
 * each frame. Below that threshold it switches to a countdown state, where the label is refreshed
 * only on "TimerSecond" animation events. OnBattleStart moves to the battle timer, and tutorial
 * lessons use Off, which stops all updates.
 */
using UnityEngine;

public class AttackEnemyBaseTimeWidget : MonoBehaviour
{
	#region Private Variables
	private UILabel m_reconTimeLabel = null;
	private UILabel m_battleTimeLabel = null;

	private GOStateMachine m_stateMachine = null;

	private enum eState
	{
		Off,
		Recon,
		ReconCountdown,
		Timer,
		TimerCountdown
	}

	private eState m_state = eState.Recon;
	#endregion

	#region Initialization
	void Awake()
	{
		m_reconTimeLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_ReconTime");
		m_battleTimeLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_BattleTime");

		m_stateMachine = gameObject.GetComponent<GOStateMachine>();
	}

	private void OnTransitionToScreenStarted()
	{
		m_stateMachine.DisableAllStates();

		if (TutorialController.Instance().IsInLesson())
		{
			SetState(eState.Off);
		}
		else
		{
			SetState(eState.Recon);
		}
	}

	#endregion

	#region Properties
	private void SetState(eState state)
	{
		m_state = state;
		// The state name comes from the enum's ToString, so renaming an enum value also requires
		// renaming the matching state.
		m_stateMachine.SetState(m_state.ToString());
	}

	#endregion

	#region Update
	string GetTimeString(float timeSeconds)
	{
		// Whole seconds are floored, so 125.9 seconds gives 125 and shows "2:05".
		int seconds = Mathf.FloorToInt(timeSeconds);
		
		return string.Format("{0}:{1:D2}", seconds / 60, seconds % 60);
	}

	void Update()
	{
		if (m_state == eState.Off)
		{
			return;
		}
		
		// Once the battle is finished, the labels keep their last values.
		if (BattleController.Instance().IsBattleFinished())
		{
			return;
		}
		
		if (m_state == eState.Recon)
		{
			float time = BattleController.Instance().GetPreBattleTime();

			if (time > 5.5f)
			{
				m_reconTimeLabel.text = GetTimeString(time);
			}
			else
			{
				SetState(eState.ReconCountdown);
			}
			
			return;
		}
		else if (m_state == eState.Timer)
		{
			float time = BattleController.Instance().GetBattleTime();
			
			if (time > 5.5f)
			{
				m_battleTimeLabel.text = GetTimeString(time);
			}
			else
			{
				SetState(eState.TimerCountdown);
			}
			
			return;
		}
		else if (m_state == eState.TimerCountdown)
		{
			float time = BattleController.Instance().GetBattleTime();
			
			if (time > 5.5f)
			{
				m_battleTimeLabel.text = GetTimeString(time);
				SetState(eState.Timer);
			}
			
			return;
		}
	}

	void OnBattleStart()
	{
		SetState(eState.Timer);
	}

	private void OnAnimationEvent(string eventID)
	{
		if (BattleController.Instance().IsBattleFinished())
		{
			return;
		}
		
		// In the countdown states, the label is updated only on this per-second event rather than
		// every frame.
		if (eventID == "TimerSecond")
		{
			if (m_state == eState.ReconCountdown)
			{
				float time = BattleController.Instance().GetPreBattleTime();
				m_reconTimeLabel.text = GetTimeString(time);
			}
			else if (m_state == eState.TimerCountdown)
			{
				float time = BattleController.Instance().GetBattleTime();
				m_battleTimeLabel.text = GetTimeString(time);
			}
		}
	}

	#endregion
}
