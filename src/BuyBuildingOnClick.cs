using UnityEngine;

/// <summary>
/// A shop item that buys a new building: it shows whether the base level allows another one and
/// what it costs, and on click starts placing it on the ConfirmBuilding screen.
/// </summary>
public class BuyBuildingOnClick : MonoBehaviour
{
	// The building definition bought, at its first level, e.g. "GARRISON_LV0".
	public string m_buildingID;

	private enum State
	{
		CanAfford,
		CanNotAfford,
		Locked,
		Unavailable,
		Tutorial,
	}

	private State m_state;
	private int m_nextLevel;
	private GameObject m_activeState;
	private GameObject m_lockedState;
	private GameObject m_tutorialState;
	private UILabel m_metalLabel;
	private UILabel m_oilLabel;
	private UILabel m_unlockText;

	private void Awake()
	{
		m_activeState = GameObjectUtils.FindChildGameObject(transform, "AVAILABLE");
		m_lockedState = GameObjectUtils.FindChildGameObject(transform, "LOCKED");
		m_tutorialState = GameObjectUtils.FindChildGameObject(transform, "TUTORIAL");
		m_metalLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "MetalLabel");
		m_oilLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "OilLabel");
		m_unlockText = GameObjectUtils.GetChildComponent<UILabel>(transform, "LockedLabel");
	}

	private void OnTransitionToScreenStarted()
	{
		BuildingDefinition definition = BuildingStore.Instance().FindBuilding(m_buildingID);
		if (definition == null)
		{
			return;
		}
		// Tutorial mode persists across transitions until SetTutorialModeOff is called.
		bool isAvailable = false;
		if (m_state != State.Tutorial)
		{
			int numOwned = PlayerData.GetBuildingInventory().GetNumBuildingsOfType(definition);
			int baseLevel = PlayerData.GetBaseData().GetBaseLevel();
			isAvailable = numOwned < BuildingStore.Instance().GetMaxBuildingsAtBaseLevel(baseLevel, definition);
			if (isAvailable)
			{
				SetLabel(m_metalLabel, NGUIUtils.GetNiceNumber(definition.m_cost.m_metal));
				SetLabel(m_oilLabel, NGUIUtils.GetNiceNumber(definition.m_cost.m_oil));
				m_state = PlayerData.GetResourceInventory().CanAfford(definition.m_cost) ? State.CanAfford : State.CanNotAfford;
			}
			else
			{
				// The first later base level that allows one more, if any.
				m_state = State.Unavailable;
				int numLevels = GameParams.Instance().m_buildings.m_maxBuildingPerLevel.Length;
				for (m_nextLevel = baseLevel + 1; m_nextLevel < numLevels; m_nextLevel++)
				{
					if (BuildingStore.Instance().GetMaxBuildingsAtBaseLevel(m_nextLevel, definition) > numOwned)
					{
						m_state = State.Locked;
						break;
					}
				}
				SetLabel(m_unlockText, m_state == State.Locked ? "" + (m_nextLevel + 1) : Localization.Get("TEXT_Not_Applicable"));
			}
		}
		SetActive(m_activeState, isAvailable);
		SetActive(m_lockedState, !isAvailable && m_state != State.Tutorial);
		SetActive(m_tutorialState, m_state == State.Tutorial);
	}

	private void OnClick()
	{
		BuildingDefinition definition = BuildingStore.Instance().FindBuilding(m_buildingID);
		if (m_state == State.CanAfford)
		{
			StartPlacementIfBuilderAvailable();
		}
		else if (m_state == State.CanNotAfford)
		{
			UnableToAffordDialog.ShowForResources(definition.m_cost, StartPlacementIfBuilderAvailable, "buy building " + m_buildingID);
		}
		else if (m_state == State.Locked)
		{
			MessageDialog.Show(Localization.Get("TEXT_Next_Slot_At_Level", (m_nextLevel + 1)), 0.0f, true);
		}
		else if (m_state == State.Unavailable)
		{
			MessageDialog.Show(Localization.Get("TEXT_Max_Allowance_Reached"), 0.0f, true);
		}
	}

	/// <summary>
	/// With every builder busy the construction screen is shown, and placement starts only through
	/// its callback.
	/// </summary>
	private void StartPlacementIfBuilderAvailable()
	{
		if (PlayerData.GetBaseData().GetBuildersAvailable() <= 0)
		{
			ConstructionTanksScreen.Show(StartPlacement);
		}
		else
		{
			StartPlacement();
		}
	}

	/// <summary>
	/// Puts the new building where the base camera looks at the ground, or the nearest valid spot,
	/// under MiscObjectsContainer where ConfirmBuildingScreen looks for it.
	/// </summary>
	private void StartPlacement()
	{
		BuildingDefinition definition = BuildingStore.Instance().FindBuilding(m_buildingID);
		Transform cameraTransform = BaseMapCamera.Instance().camera.transform;
		Ray ray = new Ray(cameraTransform.position, cameraTransform.forward);
		float distance;
		Vector3 position = new Plane(Vector3.up, Vector3.zero).Raycast(ray, out distance) ? ray.GetPoint(distance) : Vector3.zero;

		GameObject prefab = Resources.Load("Buildings/Placement/" + definition.m_type) as GameObject;
		GameObject building = Object.Instantiate(prefab, position, Quaternion.identity) as GameObject;
		building.transform.parent = MiscObjectsContainer.Instance().transform;
		BuildingPlacementMapObject placement = building.GetComponent<BuildingPlacementMapObject>();
		if (placement == null)
		{
			placement = building.AddComponent<BuildingPlacementMapObject>();
		}
		placement.Init(definition);
		building.GetComponent<DraggableBuildingPlacer>().LookForGoodLocationNearOrigin(position, 10f, 50);

		FEScreenManager.Instance().FindScreenComponent<ConfirmBuildingScreen>("ConfirmBuilding").m_isRepositionMode = false;
		FEScreenManager.Instance().ReturnToScreen("ViewBase");
		FEScreenManager.Instance().PushScreen("ConfirmBuilding");
	}

	private void SetTutorialModeOn()
	{
		m_state = State.Tutorial;
		OnTransitionToScreenStarted();
	}

	private void SetTutorialModeOff()
	{
		// Any state but Tutorial makes the item work its state out again at once.
		m_state = State.Unavailable;
		OnTransitionToScreenStarted();
	}

	private static void SetActive(GameObject go, bool active)
	{
		if (go != null)
		{
			go.SetActive(active);
		}
	}

	private static void SetLabel(UILabel label, string text)
	{
		if (label != null)
		{
			label.text = text;
		}
	}
}
