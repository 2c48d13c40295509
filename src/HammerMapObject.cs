/*
 * Runs a hammer defence. On the owner's base it only mirrors build, damage and upgrade state. On
 * another player's base, a looping coroutine repeatedly arms, checks a sphere in front of the
 * building, and strikes attacker units there. OnInit fixes the strike point and decides which of
 * the two roles applies. The loop runs until OnDestroyInBattle stops all coroutines. It holds off
 * whenever a defender unit is inside the sphere.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Hammer Script acting as logic for the hammer MapObject
public class HammerMapObject : MonoBehaviour 
{
	BuildingMapObject		m_building;
	HammerInstance 			m_hammerInstance;
	GOStateMachine 			m_stateMachine;

	/// <summary>
	/// Strike centre, fixed once in OnInit at distanceFromRoad units along the building's forward
	/// direction.
	/// </summary>
	Vector3 				m_hitPosition = Vector3.zero;
	public float			m_delayToApplyDamage = 0.2f;
	/// <summary>
	/// Hits found before the trigger delay. Those same colliders are damaged after the delay,
	/// without a new query.
	/// </summary>
	Collider[]				m_hitObjects;
	
	void OnInit(bool isNewBuild)
	{
		m_building = gameObject.GetComponent<BuildingMapObject> ();
		
		m_hammerInstance = (HammerInstance)m_building.GetBuildingInstance();

		//Substribe to all state events that need to trigger state change
		m_hammerInstance.upgradeStartedEvent 	  += OnCheckState;
		m_hammerInstance.upgradeFinishedEvent 	  += OnCheckState;
		m_hammerInstance.repairedEvent			  += OnCheckState;
		
		//Make MapObject selectable when clicked		
		UIButtonMessage[] uiButtons =  gameObject.GetComponentsInChildren<UIButtonMessage>(true);
		foreach (UIButtonMessage btn in uiButtons)
		{
			btn.target = gameObject;
		}
		
		m_stateMachine = gameObject.GetComponent<GOStateMachine> ();
		
		//Mine Battle Variables
		DraggableBuildingPlacer build = gameObject.GetComponent<DraggableBuildingPlacer>();
		// Uses the transform at init time, so moving the building later does not move the strike
		// point.
		m_hitPosition = transform.position + transform.forward*build.distanceFromRoad;

		OnCheckState();

		// Only hammers not owned by the local player run the battle loop.
		if (!m_hammerInstance.IsLocalPlayer ())
		{
			StartCoroutine( UpdateBattleLogic() );
		}
	}

	void OnDestroy()
	{
		if(m_hammerInstance != null)
		{
			m_hammerInstance.upgradeStartedEvent 	-= OnCheckState;
			m_hammerInstance.upgradeFinishedEvent 	-= OnCheckState;
			m_hammerInstance.repairedEvent			-= OnCheckState;
		}		 
	}
	
	void OnCheckState()
	{
		//If local player is owner, set appropriate state
		if (m_hammerInstance.IsLocalPlayer ()) 
		{
			//Check fall thought list of buildings states and display the correct one
			if (GetComponent<DraggableBuildingPlacer> ().enabled) 
			{
				m_stateMachine.SetState ("Neutral");
			} 
			else if (m_hammerInstance.IsDamaged ()) 
			{
				m_stateMachine.SetState ("Damaged");
			} 
			else if (m_hammerInstance.IsUpgrading ()) 
			{
				m_stateMachine.SetState ("Upgrading");
			} 
			else 
			{
				m_stateMachine.SetState("Owned");
			}
		}
	}
	
	void OnClick()
	{		
		if(!m_building.enabled)
		{
			return;
		}

		OnShowContextMenu ();
	}
	
	void OnShowContextMenu()
	{
		if (m_hammerInstance.IsUpgrading ()) 
		{					
			ViewBaseScreen.ContextMenuItems items = ViewBaseScreen.ContextMenuItems.Info | ViewBaseScreen.ContextMenuItems.Finish;	
			FEScreenManager.Instance ().FindScreenComponent<ViewBaseScreen> ("ViewBase").ShowContextMenu (items);
		} 
		else 
		{
			ViewBaseScreen.ContextMenuItems items = ViewBaseScreen.ContextMenuItems.Info | ViewBaseScreen.ContextMenuItems.Reposition;

			// add upgrade option in context menu based on availability
			BuildingDefinition def = BuildingStore.Instance ().FindBuilding (m_hammerInstance.m_defID);
			if (def.m_upgradeID != string.Empty) 
			{
				items |= ViewBaseScreen.ContextMenuItems.Upgrade;
			}
			
			FEScreenManager.Instance().FindScreenComponent<ViewBaseScreen>("ViewBase").ShowContextMenu (items);
		}		
	}

	void OnCheckState (BuildingInstance instance)
	{
		OnCheckState ();
	}

	void OnDestroyInBattle()
	{
		StopAllCoroutines ();
	}

	IEnumerator UpdateBattleLogic()
	{
		// Both layers are queried so the friendly check can see defenders as well as attackers.
		int unitMask = ( 1 << LayerManager.g_defenderLayer ) | (1 << LayerManager.g_attackerLayer);
		m_stateMachine.SetState ("Armed");	
		// A random 0–3 s start spreads out hammers that would otherwise strike together.
		yield return new WaitForSeconds (Random.Range(0.0f, 3.0f));

		while (true) 
		{
			m_stateMachine.SetState ("Armed");
			// With a recoil time of 5, one firing cycle is 3 s armed plus 0.2 s triggered plus 2
			// s, totalling 5.2 s.
			yield return new WaitForSeconds (m_hammerInstance.GetRecoilTime () - 2);

			//Check if hit any friendly units
			m_hitObjects = Physics.OverlapSphere (m_hitPosition, m_hammerInstance.GetDamageRadius (), unitMask);

			//Communicate damage
			if(!ContainsFriendlyUnit(m_hitObjects))
			{
				// If a defender is in range, nothing happens and the loop re-arms for another full
				// wait.
				m_stateMachine.SetState ("Triggered");
				yield return new WaitForSeconds( m_delayToApplyDamage );

				foreach (Collider hit in m_hitObjects)
				{			
					// Only colliders carrying AttackerUnit take damage, at the full GetDamage()
					// amount.
					if (hit.GetComponent<AttackerUnit> () != null) 
					{
						hit.GetComponent<Health> ().Damage (m_hammerInstance.GetDamage (), null);
					}
				}
				
				//Wait for recoil delay before trigger timer kicks in
				yield return new WaitForSeconds (2);
			}
		}
	}

	/// <summary>
	/// Returns true as soon as any collider carries a DefenderUnit. An empty array gives false.
	/// </summary>
	bool ContainsFriendlyUnit(Collider[] hitObjects)
	{
		foreach (Collider hit in hitObjects)
		{
			if (hit.GetComponent<DefenderUnit>() != null)
			{
				return true;
			}
		}
		return false;
	}

	void OnDrawGizmosSelected() 
	{
		// Editor aid: draws the damage sphere once the instance is known.
		if (m_hammerInstance != null)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawSphere (m_hitPosition, m_hammerInstance.GetDamageRadius ());
		}		
	}

	void OnInitForBattleSpecialised()
	{
		BattleTarget target = GetComponent<BattleTarget> ();
		target.m_armourType = BattleTarget.eArmorType.Tank;
		target.m_type = BattleTarget.Type.Defence;
	}
}
