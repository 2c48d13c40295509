/*
 * Keeps a research lab's map appearance in step with its ResearchLabInstance and handles taps on
 * it. OnInit caches the building, its lab instance and its state machine, and hooks six lab events
 * that all end in OnCheckState; OnDestroy unhooks them again. OnCheckState picks one state-machine
 * state by a fixed priority. A tap either collects finished research or opens the ViewBase context
 * menu, whose items depend on whether the lab is upgrading.
 */
using UnityEngine;

// Map logic for a research lab: its shown state follows the research under way, clicking finished
// research collects the new unit (shown on the "UnitUnlock" screen), and the research action opens the
// "ResearchLab" screen.
public class ResearchLabMapObject : MonoBehaviour
{
	BuildingMapObject			m_building;
	ResearchLabInstance			m_labInstance;
	GOStateMachine				m_stateMachine;

	/// <summary>
	/// Must run before any event or click arrives, since every other method uses the cached fields;
	/// the cast throws if the building instance is not a ResearchLabInstance.
	/// </summary>
	void OnInit(bool isNewBuild)
	{
		m_building = gameObject.GetComponent<BuildingMapObject>();

		m_labInstance = (ResearchLabInstance)m_building.GetBuildingInstance();

		m_labInstance.upgradeStartedEvent		+= OnCheckState;
		m_labInstance.upgradeFinishedEvent		+= OnCheckState;
		m_labInstance.repairedEvent				+= OnCheckState;
		m_labInstance.readyToCollectEvent		+= OnResearchChanged;
		m_labInstance.researchStartedEvent		+= OnResearchChanged;
		m_labInstance.researchCollectedEvent	+= OnResearchChanged;

		// Inactive children are included, so every button's message reaches this object's
		// handlers.
		UIButtonMessage[] uiButtons = gameObject.GetComponentsInChildren<UIButtonMessage>(true);
		foreach (UIButtonMessage btn in uiButtons)
		{
			btn.target = gameObject;
		}

		m_stateMachine = gameObject.GetComponent<GOStateMachine>();

		// Sets the first state without waiting for a lab event.
		OnCheckState();
	}

	void OnDestroy()
	{
		// Null when OnInit never ran, in which case there is nothing to unhook.
		if (m_labInstance != null)
		{
			m_labInstance.upgradeStartedEvent		-= OnCheckState;
			m_labInstance.upgradeFinishedEvent		-= OnCheckState;
			m_labInstance.repairedEvent				-= OnCheckState;
			m_labInstance.readyToCollectEvent		-= OnResearchChanged;
			m_labInstance.researchStartedEvent		-= OnResearchChanged;
			m_labInstance.researchCollectedEvent	-= OnResearchChanged;
		}
	}

	/// <summary>
	/// The first matching case wins: a lab being placed shows Neutral even when damaged, and a
	/// damaged lab that is also upgrading shows Damaged. Forced neutral only hides ReadyToCollect
	/// and Researching.
	/// </summary>
	void OnCheckState()
	{
		// Only the owner sees the lab's work; an enemy lab stays as built.
		if (!m_labInstance.IsLocalPlayer())
		{
			return;
		}
		if (GetComponent<DraggableBuildingPlacer>().enabled)
		{
			m_stateMachine.SetState("Neutral");
		}
		else if (m_labInstance.IsDamaged())
		{
			m_stateMachine.SetState("Damaged");
		}
		else if (m_labInstance.IsUpgrading())
		{
			m_stateMachine.SetState("Upgrading");
		}
		else if (BuildingsController.Instance().IsForcingBuildingsToNeutral())
		{
			m_stateMachine.SetState("Neutral");
		}
		else if (m_labInstance.IsReadyToCollect())
		{
			m_stateMachine.SetState("ReadyToCollect");
		}
		else if (m_labInstance.IsBuilding())
		{
			m_stateMachine.SetState("Researching");
		}
		else
		{
			m_stateMachine.SetState("Owned");
		}
	}

	/// <summary>
	/// Matches the building event signature; the instance argument is ignored.
	/// </summary>
	void OnCheckState(BuildingInstance instance)
	{
		OnCheckState();
	}

	void OnResearchChanged(ResearchLabInstance instance)
	{
		OnCheckState();
	}

	void OnClick()
	{
		if (!m_building.enabled)
		{
			return;
		}

		if (m_labInstance.IsReadyToCollect())
		{
			OnCollectClicked();
			// Collecting takes the place of the menu, so any menu already open is cleared.
			FEScreenManager.Instance().FindScreenComponent<ViewBaseScreen>("ViewBase").SendMessage("OnClearContextMenu");
		}
		else
		{
			OnShowContextMenu();
		}
	}

	void OnShowContextMenu()
	{
		ViewBaseScreen.ContextMenuItems items = ViewBaseScreen.ContextMenuItems.Info;
		if (m_labInstance.IsUpgrading())
		{
			items |= ViewBaseScreen.ContextMenuItems.Finish;
		}
		else
		{
			items |= ViewBaseScreen.ContextMenuItems.UpgradeUnits | ViewBaseScreen.ContextMenuItems.Reposition;

			// Research under way can be finished with gems.
			if (m_labInstance.IsBusyWithBuildingAction())
			{
				items |= ViewBaseScreen.ContextMenuItems.Finish;
			}

			BuildingDefinition def = BuildingStore.Instance().FindBuilding(m_labInstance.m_defID);
			if (def.m_upgradeID != string.Empty)
			{
				items |= ViewBaseScreen.ContextMenuItems.Upgrade;
			}
		}
		FEScreenManager.Instance().FindScreenComponent<ViewBaseScreen>("ViewBase").ShowContextMenu(items);
	}

	void OnBuildingActionButton()
	{
		FEScreenManager.Instance().FindScreenComponent<ResearchLabScreen>("ResearchLab").ResetResearchLab();
		FEScreenManager.Instance().PushScreen("ResearchLab");
	}

	// Collects finished research; nothing happens while it is still under way.
	public void OnCollectClicked()
	{
		if (!m_labInstance.IsReadyToCollect())
		{
			return;
		}

		UnitUnlockScreen unitUnlockScreen = FEScreenManager.Instance().FindScreenComponent<UnitUnlockScreen>("UnitUnlock");
		// The tank is read and given to the unlock screen before the collect logic is submitted.
		unitUnlockScreen.Init(m_labInstance.GetCurrentResearchTankDef());
		FEScreenManager.Instance().PushScreen("UnitUnlock");

		new CollectVehicleResearchLogic(m_labInstance).Submit();

		OnCheckState();
	}
}
