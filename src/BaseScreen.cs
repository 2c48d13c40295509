/*
 * Lists the player's buildings and constructions with their available upgrades, next to a model of
 * the base and its location. Each time the screen opens it rebuilds BuildingEntry records, sorts
 * them, feeds them to the DraggableList through ConfigureButton and subscribes to inventory and
 * base-upgrade events; the handlers update the matching entry and its visible widget. Leaving
 * saves the scroll position and unsubscribes. The start-upgrade handler is the exception: it is
 * added once and resets the saved position.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class BaseScreen : MonoBehaviour
{
	/// <summary>
	/// One list row: either a finished building or a construction, plus its definition, street name
	/// and upgrade state.
	/// </summary>
	[Serializable]
	private class BuildingEntry
	{
		public BuildingInstance buildingInstance;

		public ConstructionInstance constructionInstance;

		public BuildingDefinition buildingDefinition;

		public int upgradeLevelsAvailable;

		public string roadName;

		public bool isBusy;

		/// <summary>
		/// Walks the m_upgradeID chain, counting levels until it ends or a level needs a higher
		/// base level. An upgrade already in progress subtracts one, because its next level is
		/// taken. For example, chain requirements of 0 then 2 with base level 1 give 1, or 0 while
		/// upgrading. Constructions have no instance, so they are always busy.
		/// </summary>
		public void CalcIsUpgradeAvailable()
		{
			upgradeLevelsAvailable = 0;
			if (buildingInstance == null)
			{
				isBusy = true;
			}
			else
			{
				if (buildingInstance.IsUpgrading())
				{
					upgradeLevelsAvailable--;
					isBusy = true;
				}
				else
				{
					isBusy = false;
				}
				if (buildingInstance.IsBusyWithBuildingAction())
				{
					isBusy = true;
				}
			}
			BuildingDefinition buildingDefinition = this.buildingDefinition;
			while (buildingDefinition.m_upgradeID != string.Empty)
			{
				buildingDefinition = BuildingStore.Instance().FindBuilding(buildingDefinition.m_upgradeID);
				if (buildingDefinition.m_baseLevel > PlayerData.GetBaseData().GetBaseLevel())
				{
					break;
				}
				upgradeLevelsAvailable++;
			}
		}
	}

	private List<BuildingEntry> m_buildingEntries = new List<BuildingEntry>();

	/// <summary>
	/// Maps each list widget to the entry it currently shows. A reused widget is overwritten when
	/// it is reconfigured, which lets the finish handlers find the on-screen widget for an entry.
	/// </summary>
	private Dictionary<BuildingOverviewWidget, BuildingEntry> m_buildingForWidget = new Dictionary<BuildingOverviewWidget, BuildingEntry>();

	/// <summary>
	/// Lets the start-upgrade subscription be added on the first showing only.
	/// </summary>
	private bool m_notShownYet = true;

	private Transform m_buildingNode;

	private GameObject m_building;

	private DraggableList m_draggableList;

	private UILabel m_baseLevelLabel;

	private UILabel m_latLabel;

	private UILabel m_longLabel;

	private UILabel m_cityLabel;

	private UILabel m_regionLabel;

	private UILabel m_countryLabel;

	/// <summary>
	/// Scroll position restored on opening; it is saved when leaving and reset to 0 by Init.
	/// </summary>
	private int m_firstIndex;

	private void Awake()
	{
		m_buildingNode = GameObjectUtils.FindChildTransform(base.transform, "BuildingModel");
		m_draggableList = GameObjectUtils.GetChildComponent<DraggableList>(base.transform, "BuildingList");
		m_baseLevelLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "CODE_BaseLevel");
		m_latLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "CODE_Latitude");
		m_longLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "CODE_Longitude");
		m_cityLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "CODE_City");
		m_regionLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "CODE_Region");
		m_countryLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "CODE_Country");
	}

	public void Init()
	{
		m_firstIndex = 0;
	}

	private void OnTransitionToScreenStarted()
	{
		m_buildingEntries.Clear();
		m_buildingForWidget.Clear();
		BuildingInventory buildingInventory = PlayerData.GetBuildingInventory();
		// These handlers are removed again in OnTransitionAwayFromScreenStarted, so each showing
		// adds them once.
		buildingInventory.finishConstructionCallback += FinishConstruction;
		buildingInventory.finishUpgradeCallback += FinishUpgrade;
		if (m_notShownYet)
		{
			m_notShownYet = false;
			buildingInventory.startUpgradeCallback += StartUpgrade;
		}
		PlayerData.GetBaseData().upgradeFinishedEvent += FinishBaseUpgrade;
		foreach (BuildingInstance building in buildingInventory.m_buildings)
		{
			BuildingDefinition definition = BuildingStore.Instance().FindBuilding(building.m_defID);
			BuildingEntry buildingEntry = new BuildingEntry();
			buildingEntry.buildingInstance = building;
			buildingEntry.buildingDefinition = definition;
			buildingEntry.CalcIsUpgradeAvailable();
			// Every building and construction must have a map object with a
			// DraggableBuildingPlacer; roadName stays null when no road connection is found.
			BuildingMapObject buildingObject = BuildingsController.Instance().GetBuildingWithInstanceID(building.ID);
			DraggableBuildingPlacer placer = buildingObject.GetComponent<DraggableBuildingPlacer>();
			NavPointManager.Connection closestConnection = placer.GetClosestConnection();
			if (closestConnection != null)
			{
				buildingEntry.roadName = closestConnection.a.GetStreetName(closestConnection.b);
			}
			m_buildingEntries.Add(buildingEntry);
		}
		foreach (ConstructionInstance construction in buildingInventory.m_constructions)
		{
			BuildingDefinition definition = BuildingStore.Instance().FindBuilding(construction.m_defID);
			BuildingEntry buildingEntry = new BuildingEntry();
			buildingEntry.constructionInstance = construction;
			buildingEntry.buildingDefinition = definition;
			buildingEntry.CalcIsUpgradeAvailable();
			ConstructionMapObject constructionObject = BuildingsController.Instance().GetConstructionWithInstanceID(construction.m_instanceID);
			DraggableBuildingPlacer placer = constructionObject.GetComponent<DraggableBuildingPlacer>();
			NavPointManager.Connection closestConnection = placer.GetClosestConnection();
			if (closestConnection != null)
			{
				buildingEntry.roadName = closestConnection.a.GetStreetName(closestConnection.b);
			}
			m_buildingEntries.Add(buildingEntry);
		}
		// When both entries have upgrades and differ in busy state, the idle one comes first.
		// After that, more upgrade levels come first, then the lower definition level, then the
		// name.
		m_buildingEntries.Sort((BuildingEntry a, BuildingEntry b) => 
		{
			if (a.upgradeLevelsAvailable > 0 && b.upgradeLevelsAvailable > 0 && a.isBusy != b.isBusy)
			{
				return a.isBusy.CompareTo(b.isBusy);
			}
			if (a.upgradeLevelsAvailable != b.upgradeLevelsAvailable)
			{
				return b.upgradeLevelsAvailable.CompareTo(a.upgradeLevelsAvailable);
			}
			if (a.buildingDefinition.m_level != b.buildingDefinition.m_level)
			{
				return a.buildingDefinition.m_level.CompareTo(b.buildingDefinition.m_level);
			}
			return a.buildingDefinition.GetNiceName().CompareTo(b.buildingDefinition.GetNiceName());
		});
		// The list calls ConfigureButton for each visible row index, starting from the saved
		// scroll index.
		m_draggableList.SetSourceDataCount(ConfigureButton, m_buildingEntries.Count, m_firstIndex);
		SetUpBuildingModel();
		// The stored base level is shown plus one, so level 0 reads as 1.
		m_baseLevelLabel.text = string.Empty + (PlayerData.GetBaseData().GetBaseLevel() + 1);
		MapCoord baseCoords = PlayerData.GetBaseData().GetBaseCoords();
		// Coordinates show four decimals and a hemisphere letter, so a latitude of -33.86 becomes
		// 33.8600 S.
		m_latLabel.text = string.Format("{0:F4}", Mathf.Abs(baseCoords.Latitude)) + " " + ((!(baseCoords.Latitude < 0f)) ? "N" : "S");
		m_longLabel.text = string.Format("{0:F4}", Mathf.Abs(baseCoords.Longitude)) + " " + ((!(baseCoords.Longitude < 0f)) ? "E" : "W");
		m_cityLabel.text = PlayerData.GetRegionData().GetCityLeaderboardName();
		m_regionLabel.text = PlayerData.GetRegionData().GetRegionName();
		m_countryLabel.text = PlayerData.GetRegionData().GetCountryName();
	}

	private void OnTransitionAwayFromScreenStarted()
	{
		m_firstIndex = m_draggableList.GetFirstEntryIndex();
		BuildingInventory buildingInventory = PlayerData.GetBuildingInventory();
		buildingInventory.finishConstructionCallback -= FinishConstruction;
		buildingInventory.finishUpgradeCallback -= FinishUpgrade;
		PlayerData.GetBaseData().upgradeFinishedEvent -= FinishBaseUpgrade;
	}

	/// <summary>
	/// Records the widget-to-entry mapping before configuring, so later event handlers can refresh
	/// this widget; animate is true when at least one upgrade level is available.
	/// </summary>
	private void ConfigureButton(Transform button, int index)
	{
		BuildingOverviewWidget widget = button.GetComponent<BuildingOverviewWidget>();
		BuildingEntry buildingEntry = m_buildingEntries[index];
		m_buildingForWidget[widget] = buildingEntry;
		BuildingInstance buildingInstance = buildingEntry.buildingInstance;
		BuildingDefinition buildingDefinition = buildingEntry.buildingDefinition;
		bool animate = buildingEntry.upgradeLevelsAvailable > 0;
		widget.ConfigureButton(buildingInstance, buildingDefinition, animate, buildingEntry.roadName, buildingEntry.isBusy);
	}

	/// <summary>
	/// Turns the finished construction's entry into a building entry and recomputes its upgrades;
	/// the row keeps its sort position until the list is rebuilt on the next showing.
	/// </summary>
	private void FinishConstruction(ConstructionInstance constructionInstance, BuildingInstance buildingInstance)
	{
		BuildingEntry buildingEntry = m_buildingEntries.Find((BuildingEntry a) => a.constructionInstance == constructionInstance);
		buildingEntry.constructionInstance = null;
		buildingEntry.buildingInstance = buildingInstance;
		buildingEntry.CalcIsUpgradeAvailable();
		m_draggableList.ReconfigureIcons();
		foreach (KeyValuePair<BuildingOverviewWidget, BuildingEntry> item in m_buildingForWidget)
		{
			if (item.Value == buildingEntry)
			{
				ConfigureButton(item.Key.transform, m_buildingEntries.IndexOf(buildingEntry));
				break;
			}
		}
	}

	/// <summary>
	/// Resets the saved scroll index through Init; leaving the screen later saves a new index over
	/// it.
	/// </summary>
	private void StartUpgrade(BuildingInstance buildingInstance)
	{
		Init();
	}

	private void FinishUpgrade(BuildingInstance buildingInstance)
	{
		BuildingEntry buildingEntry = m_buildingEntries.Find((BuildingEntry a) => a.buildingInstance == buildingInstance);
		buildingEntry.buildingDefinition = BuildingStore.Instance().FindBuilding(buildingInstance.m_defID);
		buildingEntry.CalcIsUpgradeAvailable();
		foreach (KeyValuePair<BuildingOverviewWidget, BuildingEntry> item in m_buildingForWidget)
		{
			if (item.Value == buildingEntry)
			{
				ConfigureButton(item.Key.transform, m_buildingEntries.IndexOf(buildingEntry));
				break;
			}
		}
	}

	/// <summary>
	/// A base level-up can open upgrade levels for every entry, so all entries are recomputed and
	/// the visible icons refreshed.
	/// </summary>
	private void FinishBaseUpgrade(BaseData baseData)
	{
		foreach (BuildingEntry buildingEntry in m_buildingEntries)
		{
			buildingEntry.CalcIsUpgradeAvailable();
		}
		m_draggableList.ReconfigureIcons();
		m_baseLevelLabel.text = string.Empty + (PlayerData.GetBaseData().GetBaseLevel() + 1);
	}

	/// <summary>
	/// Replaces the base model with the prefab for the current base level, resets its local
	/// transform under BuildingModel and moves every renderer onto the FECharacters layer. An
	/// optional FrontendBuildingTransform then overrides the scale and position.
	/// </summary>
	private void SetUpBuildingModel()
	{
		if (m_building != null)
		{
			UnityEngine.Object.Destroy(m_building);
		}
		GameObject prefab = Resources.Load("Buildings/BASE/BASE_LV" + PlayerData.GetBaseData().GetBaseLevel()) as GameObject;
		m_building = UnityEngine.Object.Instantiate(prefab) as GameObject;
		m_building.transform.parent = m_buildingNode;
		m_building.transform.localScale = Vector3.one;
		m_building.transform.localPosition = Vector3.zero;
		m_building.transform.localRotation = Quaternion.identity;
		int layer = LayerMask.NameToLayer("FECharacters");
		foreach (Renderer renderer in m_building.GetComponentsInChildren<Renderer>())
		{
			renderer.gameObject.layer = layer;
		}
		FrontendBuildingTransform frontendTransform = m_building.GetComponent<FrontendBuildingTransform>();
		if (frontendTransform != null)
		{
			m_building.transform.localScale = Vector3.one * frontendTransform.scale;
			m_building.transform.localPosition = frontendTransform.position;
		}
	}
}
