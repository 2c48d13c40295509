using UnityEngine;

// The "TankFactory" screen of the selected factory. Units join an order by clicking or dropping their
// buttons (BuyTankOnClick); the order's price, build time and the unit space it takes are shown, and
// "BuildButton" (shown once the order holds a unit) pays and starts it, adding to any batch already
// being built. While the factory builds, "BUSY" shows the time left, "PayButton" finishes at once
// for gems, "CollectButton" takes a finished batch and "CancelButton" stops it for a refund.
public class TankFactoryScreen : MonoBehaviour
{
	private TankFactoryInstance m_factory;
	private TankFactoryDefinition m_definition;
	private BuildTankLogic m_order;

	private GameObject m_buildButton;
	private GameObject m_busy;
	private GameObject m_payButton;
	private GameObject m_collectButton;
	private UILabel m_queueLabel;
	private UILabel m_oilLabel;
	private UILabel m_metalLabel;
	private UILabel m_buildTimeLabel;
	private UILabel m_spaceLabel;
	private UILabel m_timeLeftLabel;
	private UILabel m_gemsLabel;

	private void Awake()
	{
		m_buildButton = GameObjectUtils.FindChildGameObject(transform, "BuildButton");
		m_busy = GameObjectUtils.FindChildGameObject(transform, "BUSY");
		m_payButton = GameObjectUtils.FindChildGameObject(transform, "PayButton");
		m_collectButton = GameObjectUtils.FindChildGameObject(transform, "CollectButton");
		m_queueLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "QueueLabel");
		m_oilLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "OilRequired");
		m_metalLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "MetalRequired");
		m_buildTimeLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "BuildTime");
		m_spaceLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "SpaceLabel");
		m_timeLeftLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "TimeToFinish");
		m_gemsLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "GemsToFinish");
	}

	private void OnTransitionToScreenStarted()
	{
		m_factory = BuildingMapObject.activeBuilding.GetBuildingInstance() as TankFactoryInstance;
		m_definition = BuildingStore.Instance().FindBuilding(m_factory.m_defID) as TankFactoryDefinition;
		m_order = new BuildTankLogic(m_factory);
		Refresh();
	}

	public void AddTankToQueue(TankDefinition tank)
	{
		if (m_order == null)
		{
			return;
		}
		if (!m_definition.m_unlockedUnitTypes.Contains(tank.m_type))
		{
			int unlockLevel = -1;
			foreach (TankFactoryDefinition factory in BuildingStore.Instance().m_tankFactories)
			{
				if (factory.m_unlockedUnitTypes.Contains(tank.m_type))
				{
					unlockLevel = factory.m_level;
					break;
				}
			}
			MessageDialog.Show(Localization.Get("TEXT_Unlocked_At_Factory_Level", unlockLevel + 1), 0f, true);
			return;
		}
		if (GetSpaceUsed() + tank.m_storageSpaceNeeded > PlayerData.GetBuildingInventory().GetMaxTankUnitSpace())
		{
			MessageDialog.Show(Localization.Get("TEXT_Unit_Space_Full"), 0f, true);
			return;
		}
		m_order.AddTank(tank.m_type, 1);
		Refresh();
	}

	// Units owned, units every factory is building, and this order.
	private int GetSpaceUsed()
	{
		int used = PlayerData.GetTankInventory().GetTotalStorageSpaceFilled() + m_order.GetTotalStorageSpaceNeeded();
		foreach (TankFactoryInstance factory in PlayerData.GetBuildingInventory().m_tankFactories)
		{
			used += factory.GetTotalStorageSpaceNeeded();
		}
		return used;
	}

	private void Refresh()
	{
		int queued = m_order.GetTanks().Count;
		ItemCost cost = m_order.GetTotalCost();
		SetLabel(m_queueLabel, queued.ToString());
		SetLabel(m_oilLabel, NGUIUtils.GetNiceNumber(cost.m_oil));
		SetLabel(m_metalLabel, NGUIUtils.GetNiceNumber(cost.m_metal));
		SetLabel(m_buildTimeLabel, queued > 0 ? TimeString.FormatSecondsAsTime(m_order.GetTotalSeconds()) : string.Empty);
		SetLabel(m_spaceLabel, GetSpaceUsed() + " / " + PlayerData.GetBuildingInventory().GetMaxTankUnitSpace());
		SetActive(m_buildButton, queued > 0);
		SetActive(m_busy, m_factory.IsBuilding());
		Update();
	}

	private void Update()
	{
		if (m_factory == null || !m_factory.IsBuilding())
		{
			return;
		}
		bool building = m_factory.IsBusyWithBuildingAction();
		SetActive(m_payButton, building);
		SetActive(m_collectButton, !building);
		if (building)
		{
			float timeLeft = m_factory.GetBuildingActionTimeLeft();
			SetLabel(m_timeLeftLabel, TimeString.FormatSecondsAsTime(Mathf.CeilToInt(timeLeft)));
			SetLabel(m_gemsLabel, SegmentParams.Instance().m_gems.GetGemCostForTime(timeLeft).ToString());
		}
	}

	private void OnBuild()
	{
		if (m_order == null || m_order.GetTanks().Count == 0)
		{
			return;
		}
		ItemCost cost = m_order.GetTotalCost();
		if (!PlayerData.GetResourceInventory().CanAfford(cost))
		{
			UnableToAffordDialog.ShowForResources(cost, StartBuild, "build tanks");
			return;
		}
		StartBuild();
	}

	private void StartBuild()
	{
		m_order.Submit(null);
		m_order = new BuildTankLogic(m_factory);
		Refresh();
	}

	private void OnPayToComplete()
	{
		// Priced from the time left now, not from the label, which can be a frame old.
		int cost = SegmentParams.Instance().m_gems.GetGemCostForTime(m_factory.GetBuildingActionTimeLeft());
		if (cost > PlayerData.GetResourceInventory().GetGems())
		{
			UnableToAffordDialog.ShowForGems("finish building tanks");
			return;
		}
		new InstantCollectTankLogic(m_factory, cost).Submit(null);
		// The new units go straight to the garrisons, whose displays are refreshed to match.
		PlayerData.GetBaseData().AssignTanksToGarrisons();
		foreach (GarrisonMapObject garrison in GarrisonMapObject.GetInstances())
		{
			garrison.UpdateUI();
		}
		Refresh();
	}

	private void OnCollect()
	{
		BuildingMapObject.activeBuilding.GetComponent<TankFactoryMapObject>().OnCollectClicked();
		Refresh();
	}

	private void OnCancel()
	{
		new CancelBuildingTanksLogic(m_factory).Submit(null);
		Refresh();
	}

	private void OnBackButton()
	{
		FEScreenManager.Instance().PopScreen();
	}

	private static void SetLabel(UILabel label, string text)
	{
		if (label != null)
		{
			label.text = text;
		}
	}

	private static void SetActive(GameObject go, bool active)
	{
		if (go != null)
		{
			go.SetActive(active);
		}
	}
}
