/*
 * Keeps a farm building's visual state in step with its FarmInstance, drives its progress slider,
 * and turns clicks into either a collection or a context menu. OnInit, after Awake has cached the
 * state machine and UI anchors, subscribes OnCheckState to the instance's events and loads the
 * farming widget and pop particles once. Each OnCheckState call picks one state from a priority
 * list. Update also compares storage room every frame, because no farm event fires when room frees
 * up. Collecting goes through OnFarmClicked, which plays particles, submits a CollectFarmLogic
 * command and re-checks state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class FarmMapObject : MonoBehaviour 
{
	BuildingMapObject			m_building;
	FarmInstance 				m_farmInstance;
	UISlider					m_farmingSlider;
	UILabelNumberTicker			m_farmedAmountLabel;
	GameObject					m_popParticlesGO;
	GOStateMachine 				m_stateMachine;
	/// <summary>
	/// Set to true when the player's storage for this farm type has no room left. Update recomputes
	/// it every frame, and OnClick will not collect while it is set.
	/// </summary>
	bool						m_silosFull;
	Transform					m_uiFarmingTransform;
	Transform					m_uiFullTransform;
	/// <summary>
	/// Used only when the farm was full at collection: particles appear this far above the UI_Full
	/// anchor and pop after this many seconds.
	/// </summary>
	public float				m_fullFarmParticlePopDelay = 0.38f;
	public float				m_fullParticleHeightOffset = 0.15f;

	void Awake()
	{		 
		// Cached here and not in OnInit because OnInit ends by calling OnCheckState, which needs
		// the state machine.
		m_stateMachine 			= gameObject.GetComponent<GOStateMachine> ();
		m_uiFarmingTransform 	= GameObjectUtils.FindChildTransform (transform, "UI_Farming");
		m_uiFullTransform		= GameObjectUtils.FindChildTransform (transform, "UI_Full");
	}

	/// <summary>
	/// Removes the six handlers added in OnInit. The null check covers an object destroyed before
	/// OnInit ran.
	/// </summary>
	void OnDestroy()
	{
		if(m_farmInstance != null)
		{
			m_farmInstance.fullEvent					-= OnCheckState;
			m_farmInstance.readyToCollectEvent			-= OnCheckState;
			m_farmInstance.upgradeStartedEvent 			-= OnCheckState;
			m_farmInstance.collectedEvent				-= OnCheckState;
			m_farmInstance.upgradeFinishedEvent 		-= OnCheckState;
			m_farmInstance.repairedEvent				-= OnCheckState;
		}
	}

	void OnInit(bool isNewBuild)
	{
		m_building = gameObject.GetComponent<BuildingMapObject> ();

		m_farmInstance = (FarmInstance)m_building.GetBuildingInstance();

		//Substribe to all state events that need to trigger state change
		m_farmInstance.fullEvent 					+= OnCheckState;
		m_farmInstance.readyToCollectEvent			+= OnCheckState;
		m_farmInstance.upgradeStartedEvent 			+= OnCheckState;
		m_farmInstance.collectedEvent				+= OnCheckState;
		m_farmInstance.upgradeFinishedEvent 		+= OnCheckState;
		m_farmInstance.repairedEvent				+= OnCheckState;

		//we only want to load in the widget for farming once, after that, just use the already existing widget
		if(m_farmingSlider == null)
		{
			//Attach farming widget
			GameObject resource 	= Resources.Load ("Buildings/Widgets/FarmingWidget_" + m_farmInstance.GetFarmType()) as GameObject;
			// The widget prefab is chosen by appending GetFarmType() to the path. Its children are
			// moved under this object and the emptied instance is destroyed.
			GameObject widgetModel 	= Instantiate (resource) as GameObject;

			GameObjectUtils.MoveAndReplaceChildGameObjects(this.transform, widgetModel.transform);

			Destroy (widgetModel);
			
			GameObject farmingGo	= GameObjectUtils.FindChildGameObject(transform, "UI_Farming");
			// UI_Farming only exists after the move above, so this lookup must come after it.
			m_farmingSlider 		= farmingGo.GetComponentInChildren<UISlider>();

			//Attach proton particles
			GameObject particleResource = Resources.Load ("Buildings/Widgets/FarmPopParticles_" + m_farmInstance.GetFarmType ()) as GameObject;
			// The particles are parented under the child "UI", and the amount label is found
			// inside them.
			m_popParticlesGO = GameObjectUtils.InstanitateUnderParent (transform.FindChild ("UI"), particleResource);

			m_farmedAmountLabel = GameObjectUtils.GetChildComponent<UILabelNumberTicker> (m_popParticlesGO.transform, "FarmedAmountLabel");
		}

		// Passing true includes inactive children, so buttons in hidden state widgets also send
		// their messages here.
		UIButtonMessage[] uiButtons =  gameObject.GetComponentsInChildren<UIButtonMessage>(true);

		foreach (UIButtonMessage btn in uiButtons) 
		{
			btn.target = gameObject;
		}

		// Sets the initial state without waiting for the first farm event.
		OnCheckState ();
	}

	void OnCheckState()
	{
		//Check fall thought list of buildings states and display the correct one
		if (GetComponent<DraggableBuildingPlacer> ().enabled) 
		{
			m_stateMachine.SetState("Neutral");
		} 
		else 
		{
			//Check fall thought list of buildings states and display the correct one
			if (m_farmInstance.IsDamaged ()) 
			{
				m_stateMachine.SetState ("Damaged");
			} 
			else if (m_farmInstance.IsUpgrading ()) 
			{
				m_stateMachine.SetState ("Upgrading");
			} 
			else if (BuildingsController.Instance().IsForcingBuildingsToNeutral())
			{
				m_stateMachine.SetState ("Neutral");
			}
			else if ( PlayerData.GetResourceInventory().GetRemainingStorage(m_farmInstance.GetFarmType()) <= 0 )
			{
				// With storage full, a farm that is not full ends in "Cooldown" and a full one
				// stays "Neutral". In both cases m_silosFull becomes true.
				m_stateMachine.SetState ("Neutral");

				if ( !m_farmInstance.IsFull() )
				{
					m_stateMachine.SetState("Cooldown");
				}

				m_silosFull = true;
			}  
			else if ( m_farmInstance.IsFull () ) {
				m_stateMachine.SetState ("Full");
			} 
			else if (m_farmInstance.IsReadyToCollect () && !string.IsNullOrEmpty(PlayerData.GetPlayerID())) 
			{
				// Needs both a ready farm and a player ID. Without either, the farm falls through
				// to "Cooldown".
				m_stateMachine.SetState ("Farming");
			} 
			else 
			{
				m_stateMachine.SetState ("Cooldown");
			}
		}
	}

	void Update()
	{
		//Check the silos are actually still full on tick
		bool silosFull = PlayerData.GetResourceInventory().GetRemainingStorage(m_farmInstance.GetFarmType()) <= 0;
		if ( m_silosFull != silosFull )
		{
			m_silosFull = silosFull;
			// Re-checks only when the storage flag flips, so emptying storage moves the farm out
			// of the silos-full branch without any farm event.
			OnCheckState();
		}

		if(m_farmingSlider)
		{
			m_farmingSlider.sliderValue = m_farmInstance.GetProportionFinished();
		}
	}

	//Using this to detect clicking on collect widget instead of farm
	void OnCollectClicked ()
	{
		//Dummy function so we can click the collect button
		OnClick();
	}

	/// <summary>
	/// A ready farm with room collects at once and clears any open menu. Anything else plays a
	/// selection sound and opens the menu.
	/// </summary>
	void OnClick()
	{
		//Show context menu

		if(!m_building.enabled)
		{
			return;
		}

		if (m_farmInstance.IsReadyToCollect () && !m_silosFull)
		{
			OnFarmClicked();	
			(FEScreenManager.Instance().FindScreenComponent<ViewBaseScreen>("ViewBase")).SendMessage ("OnClearContextMenu");
		} 
		else 	
		{
			// A farm type that casts to 0 plays "SelectOil", and every other type plays
			// "SelectMetal".
			if ( (int)m_farmInstance.GetFarmType() == 0 )
			{
				AudioManager2D.Instance().CreateSource( "SelectOil" );
			}
			else
			{
				AudioManager2D.Instance().CreateSource( "SelectMetal" );
			}

			OnShowContextMenu ();
		}		
	}
	
	void OnShowContextMenu()
	{
		if (m_farmInstance.IsUpgrading ()) 
		{
			ViewBaseScreen.ContextMenuItems items = ViewBaseScreen.ContextMenuItems.Info | ViewBaseScreen.ContextMenuItems.Finish;
			FEScreenManager.Instance().FindScreenComponent<ViewBaseScreen>("ViewBase").ShowContextMenu (items);
		} 
		else 
		{
			ViewBaseScreen.ContextMenuItems items = ViewBaseScreen.ContextMenuItems.Info | ViewBaseScreen.ContextMenuItems.Reposition;

			BuildingDefinition def = BuildingStore.Instance ().FindBuilding (m_farmInstance.m_defID);

			// Upgrade is offered only when the definition's m_upgradeID differs from string.Empty.
			if (def.m_upgradeID != string.Empty) 
			{
				items |= ViewBaseScreen.ContextMenuItems.Upgrade;
			}

			FEScreenManager.Instance().FindScreenComponent<ViewBaseScreen>("ViewBase").ShowContextMenu (items);
		}		
	}

	// Called from the widget button
	public void OnFarmClicked()
	{		
		if (!m_farmInstance.IsReadyToCollect ())
		{
			return;
		}
		
		// Nothing is submitted when the command reports zero collected.
		CollectFarmLogic command = new CollectFarmLogic (m_farmInstance);		

		if (command.GetNumCollected () > 0)
		{			
			// StartCoroutine runs PlayPopParticles up to its first yield immediately, so its
			// IsFull test sees the farm before Submit empties it.
			StartCoroutine( PlayPopParticles (command.GetNumCollected()) );
			command.Submit ();
			
			OnCheckState();
		}
	}

	/// <summary>
	/// If the farm was full, the particles sit above UI_Full and pop after the delay. Otherwise
	/// they pop at UI_Farming at once. The label then runs Go(0, numCollected), for example Go(0,
	/// 120) for 120 collected.
	/// </summary>
	IEnumerator PlayPopParticles(int numCollected)
	{
		if (m_farmInstance.IsFull ()) 
		{
			m_popParticlesGO.transform.position = m_uiFullTransform.position + Vector3.up*m_fullParticleHeightOffset;

			yield return new WaitForSeconds( m_fullFarmParticlePopDelay );
		} 
		else 
		{
			m_popParticlesGO.transform.position = m_uiFarmingTransform.position;
		}

		m_popParticlesGO.BroadcastMessage ("OnAnimationEvent", "pop");
		m_farmedAmountLabel.Go (0, numCollected);
	}

	/// <summary>
	/// Matches the instance events' BuildingInstance signature and ignores the argument.
	/// </summary>
	void OnCheckState (BuildingInstance farmInstance)
	{
		OnCheckState ();
	}

	/// <summary>
	/// Marks this farm as a Resource target with Building armour for battle.
	/// </summary>
	void OnInitForBattleSpecialised()
	{
		BattleTarget target = GetComponent<BattleTarget> ();
		target.m_type = BattleTarget.Type.Resource;
		target.m_armourType = BattleTarget.eArmorType.Building;
	}
}
