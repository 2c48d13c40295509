/*
 * Presents a garrison building: it mirrors the GarrisonInstance's damage and upgrade state on the
 * state machine, offers context-menu actions and sets it up for battle. Deriving from
 * TrackedObject lets OnUpgradeFinished reach every garrison through GetInstances. For the local
 * player's garrisons, OnCheckState and UpdateUI show a warning sprite when the garrison holds
 * fewer tanks than it can spawn. In battle, OnInitForBattleSpecialised adds a GarrisonInGame
 * component and fills it with the defending tanks.
 */
using UnityEngine;
using System.Collections.Generic;

public class GarrisonMapObject : TrackedObject<GarrisonMapObject> 
{
	BuildingMapObject		m_building;
	GarrisonInstance 		m_garrisonInstance;
	GOStateMachine 			m_stateMachine;
	GameObject				m_warningSprite;
	
	//-----------------------------------------------------------------------------------
	public override void Awake ()
	{
		base.Awake();

		DraggableBuildingPlacer build = gameObject.GetComponent<DraggableBuildingPlacer>();
		// Garrisons may face any direction while being placed and are snapped onto a road.
		build.m_mustFaceForwards = false;
		build.m_snapToRoad = true;
	}

	//-----------------------------------------------------------------------------------
	void OnInit(bool isNewBuild)
	{
		m_building = gameObject.GetComponent<BuildingMapObject> ();
		
		m_garrisonInstance = (GarrisonInstance)m_building.GetBuildingInstance();

		//Subscribe to all state events that need to trigger state change
		m_garrisonInstance.upgradeStartedEvent 	+= OnCheckState;
		// Delegates run in subscription order, so tanks are reassigned before OnCheckState
		// refreshes state and UI.
		m_garrisonInstance.upgradeFinishedEvent += OnUpgradeFinished;
		m_garrisonInstance.upgradeFinishedEvent += OnCheckState;
		m_garrisonInstance.repairedEvent		+= OnCheckState;
		
		//Make MapObject selectable when clicked		
		UIButtonMessage[] uiButtons =  gameObject.GetComponentsInChildren<UIButtonMessage>(true);
		foreach (UIButtonMessage btn in uiButtons) 
		{
			btn.target = gameObject;
		}
		
		m_stateMachine = gameObject.GetComponent<GOStateMachine> ();

		// The warning sprite and range display exist only for the local player, so UpdateUI does
		// nothing for other players' garrisons.
		if (m_garrisonInstance.IsLocalPlayer())
		{
			m_warningSprite = GameObjectUtils.FindChildGameObject( transform, "Warning" );
			gameObject.AddComponent<ShowTargetRangeWhenSelected>();
		}

		// Sets the initial state and warning without waiting for an event.
		OnCheckState();
	}

	//-----------------------------------------------------------------------------------
	public override void OnDestroy()
	{
		// Removes the same four handlers added in OnInit. The null check covers destruction before
		// OnInit ran.
		base.OnDestroy();

		if(m_garrisonInstance != null)
		{
			m_garrisonInstance.upgradeStartedEvent 	-= OnCheckState;
			m_garrisonInstance.upgradeFinishedEvent	-= OnUpgradeFinished;
			m_garrisonInstance.upgradeFinishedEvent -= OnCheckState;
			m_garrisonInstance.repairedEvent		-= OnCheckState;
		}
	}

	//-----------------------------------------------------------------------------------
	void OnCheckState()
	{
		//Check fall thought list of buildings states and display the correct one
		if (GetComponent<DraggableBuildingPlacer> ().enabled)
		{
			m_stateMachine.SetState("Neutral");
		}
		else
		{
			if (m_garrisonInstance.IsDamaged ()) 
			{
				m_stateMachine.SetState ("Damaged");
			} 
			else if (m_garrisonInstance.IsUpgrading ()) 
			{
				m_stateMachine.SetState ("Upgrading");
			} 
			else 
			{
				m_stateMachine.SetState ("Active");
			}
		}

		// Runs on every state check, so the warning follows any state change.
		UpdateUI();
	}

	//-----------------------------------------------------------------------------------
	public void UpdateUI()
	{
		if( m_warningSprite == null )
		{
			return;
		}

		List<TankDefinition> tanks = m_garrisonInstance.GetDefendingTanks();
		// For example, 2 defending tanks with a maximum of 3 shows the warning, and 3 of 3 hides
		// it.
		m_warningSprite.SetActive( (tanks.Count < m_garrisonInstance.GetMaxSpawnedTanks()) );
	}

	//-----------------------------------------------------------------------------------
	void OnClick()
	{		
		if(!m_building.enabled)
		{
			return;
		}


		OnShowContextMenu();
	}

	//-----------------------------------------------------------------------------------	
	void OnShowContextMenu()
	{
		if (m_garrisonInstance.IsUpgrading ()) 
		{					
			ViewBaseScreen.ContextMenuItems items = ViewBaseScreen.ContextMenuItems.Info | ViewBaseScreen.ContextMenuItems.Finish;	
			FEScreenManager.Instance ().FindScreenComponent<ViewBaseScreen> ("ViewBase").ShowContextMenu (items);
		} 
		else 
		{
			// Garrisons add SetDefences to the usual Info and Reposition items. Upgrade is added
			// only when the definition has an m_upgradeID other than string.Empty.
			ViewBaseScreen.ContextMenuItems items = ViewBaseScreen.ContextMenuItems.Info | ViewBaseScreen.ContextMenuItems.SetDefences | ViewBaseScreen.ContextMenuItems.Reposition;

			BuildingDefinition def = BuildingStore.Instance().FindBuilding(m_garrisonInstance.m_defID);

			if (def.m_upgradeID != string.Empty)
			{
				items |= ViewBaseScreen.ContextMenuItems.Upgrade;
			}

			FEScreenManager.Instance().FindScreenComponent<ViewBaseScreen>("ViewBase").ShowContextMenu (items);
		}
	}

	//-----------------------------------------------------------------------------------
	void OnBuildingActionButton()
	{
		// Opens the garrison management screen by name.
		FEScreenManager.Instance().PushScreen( "GarrisonScreenV2" );
	}

	//-----------------------------------------------------------------------------------
	void OnUpgradeFinished(BuildingInstance instance)
	{
		// One upgrade can change how tanks are spread across all garrisons. So tanks are
		// reassigned base-wide, and every tracked garrison refreshes its warning, not only this
		// one.
		PlayerData.GetBaseData().AssignTanksToGarrisons();

		foreach( GarrisonMapObject garrison in GarrisonMapObject.GetInstances() )
		{
			garrison.UpdateUI();
		}
	}

	//-----------------------------------------------------------------------------------
	void OnCheckState (BuildingInstance instance)
	{
		OnCheckState ();
	}

	//-----------------------------------------------------------------------------------
	public GarrisonInstance GetGarrisonInstance()
	{
		return m_garrisonInstance;
	}

	//-----------------------------------------------------------------------------------
	void OnInitForBattleSpecialised()
	{
		BattleTarget target = GetComponent<BattleTarget> ();
		target.m_type = BattleTarget.Type.Garrison;
		target.m_armourType = BattleTarget.eArmorType.Tank;

		// The cast assumes this building's definition is a GarrisonDefinition.
		GarrisonDefinition definition = (GarrisonDefinition) BuildingStore.Instance().FindBuilding(m_garrisonInstance.m_defID);

		GarrisonInGame garrison = gameObject.AddComponent<GarrisonInGame>();
		garrison.m_viewRange = definition.m_viewRange;

		// The in-battle component gets the same tank list the warning counts.
		garrison.AddToGarrison( m_garrisonInstance.GetDefendingTanks() );
	}
}
