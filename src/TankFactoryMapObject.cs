using UnityEngine;

// Map logic for a tank factory: its shown state follows the batch it builds, clicking a finished batch
// collects it, and the build action opens the "TankFactory" screen.
public class TankFactoryMapObject : MonoBehaviour
{
	BuildingMapObject			m_building;
	TankFactoryInstance			m_factoryInstance;
	GOStateMachine				m_stateMachine;

	void OnInit(bool isNewBuild)
	{
		m_building = gameObject.GetComponent<BuildingMapObject>();

		m_factoryInstance = (TankFactoryInstance)m_building.GetBuildingInstance();

		m_factoryInstance.upgradeStartedEvent	+= OnCheckState;
		m_factoryInstance.upgradeFinishedEvent	+= OnCheckState;
		m_factoryInstance.repairedEvent			+= OnCheckState;
		m_factoryInstance.readyToCollectEvent	+= OnReadyToCollect;

		UIButtonMessage[] uiButtons = gameObject.GetComponentsInChildren<UIButtonMessage>(true);
		foreach (UIButtonMessage btn in uiButtons)
		{
			btn.target = gameObject;
		}

		m_stateMachine = gameObject.GetComponent<GOStateMachine>();

		OnCheckState();
	}

	void OnDestroy()
	{
		if (m_factoryInstance != null)
		{
			m_factoryInstance.upgradeStartedEvent	-= OnCheckState;
			m_factoryInstance.upgradeFinishedEvent	-= OnCheckState;
			m_factoryInstance.repairedEvent			-= OnCheckState;
			m_factoryInstance.readyToCollectEvent	-= OnReadyToCollect;
		}
	}

	void OnCheckState()
	{
		// Only the owner sees the factory's work; an enemy factory stays as built.
		if (!m_factoryInstance.IsLocalPlayer())
		{
			return;
		}
		if (GetComponent<DraggableBuildingPlacer>().enabled)
		{
			m_stateMachine.SetState("Neutral");
		}
		else if (m_factoryInstance.IsDamaged())
		{
			m_stateMachine.SetState("Damaged");
		}
		else if (m_factoryInstance.IsUpgrading())
		{
			m_stateMachine.SetState("Upgrading");
		}
		else if (BuildingsController.Instance().IsForcingBuildingsToNeutral())
		{
			m_stateMachine.SetState("Neutral");
		}
		else if (m_factoryInstance.IsReadyToCollect())
		{
			m_stateMachine.SetState("ReadyToCollect");
		}
		else if (m_factoryInstance.IsBuilding())
		{
			m_stateMachine.SetState("Building");
		}
		else
		{
			m_stateMachine.SetState("Owned");
		}
	}

	void OnCheckState(BuildingInstance instance)
	{
		OnCheckState();
	}

	void OnReadyToCollect(TankFactoryInstance instance)
	{
		OnCheckState();
	}

	void OnClick()
	{
		if (!m_building.enabled)
		{
			return;
		}

		if (m_factoryInstance.IsReadyToCollect())
		{
			OnCollectClicked();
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
		if (m_factoryInstance.IsUpgrading())
		{
			items |= ViewBaseScreen.ContextMenuItems.Finish;
		}
		else
		{
			items |= ViewBaseScreen.ContextMenuItems.BuildTanks | ViewBaseScreen.ContextMenuItems.Reposition;

			// A batch still being built can be finished with gems.
			if (m_factoryInstance.IsBusyWithBuildingAction())
			{
				items |= ViewBaseScreen.ContextMenuItems.Finish;
			}

			BuildingDefinition def = BuildingStore.Instance().FindBuilding(m_factoryInstance.m_defID);
			if (def.m_upgradeID != string.Empty)
			{
				items |= ViewBaseScreen.ContextMenuItems.Upgrade;
			}
		}
		FEScreenManager.Instance().FindScreenComponent<ViewBaseScreen>("ViewBase").ShowContextMenu(items);
	}

	void OnBuildingActionButton()
	{
		FEScreenManager.Instance().PushScreen("TankFactory");
	}

	// Moves a finished batch into the player's units; nothing happens while it is still being built.
	public void OnCollectClicked()
	{
		if (!m_factoryInstance.IsReadyToCollect())
		{
			return;
		}

		CollectTankLogic logic = new CollectTankLogic(m_factoryInstance);
		logic.Submit();

		// The new units go straight to the garrisons, whose displays are refreshed to match.
		PlayerData.GetBaseData().AssignTanksToGarrisons();
		foreach (GarrisonMapObject garrison in GarrisonMapObject.GetInstances())
		{
			garrison.UpdateUI();
		}

		OnCheckState();
	}
}
