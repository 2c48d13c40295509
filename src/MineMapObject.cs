/*
 * Runs a mine building. On the owner's base it mirrors damage, placement and upgrade state.
 * Elsewhere it shows the eBattleState that OnTankDetected and Explode advance. A mine starts ARMED
 * (the enum's default), becomes TRIGGERED on its first tank detection, and after
 * GetSecondsToDetonate() becomes EXPLODED. It then damages nearby attackers by distance and
 * announces OnDestroyInBattle on its own GameObject. The state only ever moves forward, so each
 * mine explodes at most once.
 */
using UnityEngine;
using System.Collections;

public class MineMapObject : MonoBehaviour 
{
	enum eBattleState
	{
		ARMED,
		TRIGGERED,
		EXPLODED
	}

	BuildingMapObject		m_building;
	MineInstance 			m_mineInstance;
	GOStateMachine 			m_stateMachine;
	eBattleState			m_battleState;

	void OnInit(bool isNewBuild)
	{
		m_building = gameObject.GetComponent<BuildingMapObject> ();
		
		m_mineInstance = (MineInstance)m_building.GetBuildingInstance();

		//Substribe to all state events that need to trigger state change
		m_mineInstance.upgradeStartedEvent 	+= OnCheckState;
		m_mineInstance.upgradeFinishedEvent 	+= OnCheckState;
		m_mineInstance.repairedEvent			+= OnCheckState;
		
		//Make MapObject selectable when clicked		
		UIButtonMessage[] uiButtons =  gameObject.GetComponentsInChildren<UIButtonMessage>(true);

		foreach (UIButtonMessage btn in uiButtons) 
		{
			btn.target = gameObject;
		}
		
		m_stateMachine = gameObject.GetComponent<GOStateMachine> ();

		// Sets the initial state from the current instance and battle state.
		OnCheckState();
	}

	void OnDestroy()
	{
		if(m_mineInstance != null)
		{
			// Removes the three handlers added in OnInit. The null check covers destruction before
			// OnInit ran.
			m_mineInstance.upgradeStartedEvent 	-= OnCheckState;
			m_mineInstance.upgradeFinishedEvent 	-= OnCheckState;
			m_mineInstance.repairedEvent			-= OnCheckState;
		}
	}
	
	void OnCheckState()
	{
		//If local player is owner, set appropriate state
		if(m_mineInstance.IsLocalPlayer())
		{
			//Check fall thought list of buildings states and display the correct one
			//if damaged at all
			if (m_mineInstance.IsDamaged ()) 
			{
				m_stateMachine.SetState ("Damaged");
			} 
			else if (GetComponent<DraggableBuildingPlacer> ().enabled) 
			{
				m_stateMachine.SetState ("Neutral");
			} 
			//if upgrading
			else if (m_mineInstance.IsUpgrading ()) 
			{
				m_stateMachine.SetState ("Upgrading");
			} 
			//Else all good
			else 
			{
				m_stateMachine.SetState ("Owned");
			}
		}
		else	// In battle
		{
			// Other players' mines show the battle state. "Damaged" doubles as the exploded look.
			switch (m_battleState) 
			{
				case eBattleState.	ARMED:	m_stateMachine.SetState ("Armed");		break;
				case eBattleState.TRIGGERED: 	m_stateMachine.SetState ("Triggered");  break;
				case eBattleState.EXPLODED:  		m_stateMachine.SetState ("Damaged");     break;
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
		if (m_mineInstance.IsUpgrading ()) 
		{					
			ViewBaseScreen.ContextMenuItems items = ViewBaseScreen.ContextMenuItems.Info | ViewBaseScreen.ContextMenuItems.Finish;	
			FEScreenManager.Instance().FindScreenComponent<ViewBaseScreen>("ViewBase").ShowContextMenu (items);
		} 
		else 
		{
			ViewBaseScreen.ContextMenuItems items = ViewBaseScreen.ContextMenuItems.Info | ViewBaseScreen.ContextMenuItems.Reposition;
						
			// add upgrade option in context menu based on availability
			BuildingDefinition def = BuildingStore.Instance().FindBuilding(m_mineInstance.m_defID);
			if (def.m_upgradeID != string.Empty)
			{
				items |= ViewBaseScreen.ContextMenuItems.Upgrade;
			}
			
			FEScreenManager.Instance().FindScreenComponent<ViewBaseScreen>("ViewBase").ShowContextMenu (items);
		}
	}

	void OnCheckState (BuildingInstance mineInstance)
	{
		OnCheckState ();
	}

	void OnTankDetected(GameObject tank)
	{		
		// Only an ARMED mine reacts, so repeated detections cannot start a second explosion.
		if(m_battleState == eBattleState.ARMED)
		{
			m_battleState = eBattleState.TRIGGERED;
			m_stateMachine.SetState("Triggered");
			StartCoroutine(Explode ());
		}
	}

	IEnumerator Explode()
	{
		yield return new WaitForSeconds (m_mineInstance.GetSecondsToDetonate());
		
		m_battleState = eBattleState.EXPLODED;
		m_stateMachine.SetState ("Damaged");

		float recipExplosionRadius = m_mineInstance.GetExplosionRadius ();
		Collider[] hitObjects = Physics.OverlapSphere (transform.position, m_mineInstance.GetExplosionRadius (), LayerManager.g_attackerMask);
		foreach (Collider hit in hitObjects)
		{			
			if (hit.GetComponent<AttackerUnit> () != null) 
			{
				// Damage falls off linearly with distance. With radius 10, a unit 4 away takes 1 −
				// 4/10 = 0.6 of GetDamage(), and one at the centre takes all of it.
				float distanceFactor = 1.0f - (hit.transform.position - transform.position).magnitude/recipExplosionRadius;
				hit.GetComponent<Health> ().Damage (m_mineInstance.GetDamage () * distanceFactor, null);
			}
		}

		// DontRequireReceiver avoids an error when no component on this object handles
		// OnDestroyInBattle.
		gameObject.SendMessage("OnDestroyInBattle", SendMessageOptions.DontRequireReceiver);
	}
	
	void OnInitForBattleSpecialised()
	{
		BattleTarget target = GetComponent<BattleTarget> ();
		target.m_armourType = BattleTarget.eArmorType.Scout;
		target.m_type = BattleTarget.Type.Mine;
	}
}
