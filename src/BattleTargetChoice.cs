using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Script component attached to the player object (non-actual physical object).
/// Keeps track of the player's battle choice.
/// </summary>
public class BattleTargetChoice : MonoBehaviour
{
	BattleTarget m_target;

	public BattleTarget GetTarget()
	{
		return m_target;
	}

	/// <summary>
	/// Setting the same target does nothing and records nothing. During playback, live changes are
	/// ignored so that only SetTargetReplay drives the target.
	/// </summary>
	public void SetTarget( BattleTarget target )
	{
		if ( m_target == target )
		{
			return;
		}

		if ( ReplayManager.Instance().Mode == ReplayManager.eMode.PLAYBACK )
		{
			return;
		}

		m_target = target;

		if ( ReplayManager.Instance().Mode == ReplayManager.eMode.RECORD )
		{
			List<object> eventData = new List<object>();
			// Have to serialise the target transform as a battle uid, since the actual target object no longer exists on the opponent client.
			eventData.Add( ReplayUtils.TargetToUid( this.transform ) );
			// A null target is recorded as an event holding only the chooser's uid.
			if ( m_target != null )
			{
				eventData.Add( ReplayUtils.TargetToUid( m_target.transform ) );
			}
			
			ReplayManager.Instance().RecordEvent( BattleController.Instance().GetTimeElapsed(), null, "SetBattleChoice", eventData );
		}
	}

	/// <summary>
	/// This is the playback-only path, and it never records an event.
	/// </summary>
	public void SetTargetReplay( BattleTarget target )
	{
		if ( ReplayManager.Instance().Mode != ReplayManager.eMode.PLAYBACK )
		{
			return;
		}
		m_target = target;
	}
}
