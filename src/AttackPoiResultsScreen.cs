/*
 * Every method in this screen component has an empty body, so each call returns without any
 * effect, and the SwitchToPowerupFullState coroutine ends on its first step when started.
 */
using System.Collections;
using UnityEngine;

public class AttackPoiResultsScreen : MonoBehaviour 
{
	private void Awake() 
	{
	}
	
	public void SetResultText( string text )
	{
	}
	
	public void SetResults( bool baseDestroyed )
	{
	}
	
	private void OnTransitionToScreenStarted()
	{
	}
	
	private void StartOrWaitForFinishBattle()
	{
	}
	
	private void OnReturnToBase() 
	{
	}

	private void OnReturnToMap() 
	{
	}

	private void FinishAIBattleResponse( TransactionLogic logic )
	{
	}

	private void OnPowerupSlotClick( int slot )
	{
	}
	
	private void OnAnimationEvent( string eventName )
	{
	}
	
	private IEnumerator SwitchToPowerupFullState()
	{
		yield break;
	}
}
