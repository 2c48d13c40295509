/*
 * Shows a building's current and next-level stats, the upgrade's cost and what it unlocks, and
 * starts the upgrade when the player confirms. SetBuilding stores the target instance before the
 * screen opens. A null instance makes OnTransitionToScreenStarted handle a base upgrade; otherwise
 * it reads the current and upgrade definitions from BuildingStore. Awake caches child widgets by
 * name, and the transition handler toggles stat panels, fills bars through ConfigureBar, picks the
 * cost button state in SetUpgradeRequirements, and builds the unlock grids and a preview model.
 * OnUpgrade reads that button state and the stored cost, then runs affordability and builder
 * checks before submitting an upgrade command and popping the screen.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

//Handles displaying the current and next stats of a building, and allowing the user to start an upgrade.
//Can be used to update a base building or a resource building.
//Does not know about base level allowances based on constructors, or limits based on existing buildings, that logic exists in
//BuildingUpgradeScreenController (and, yuck, switches in FrontendScreen to pass data between these two classes.)
public class UpgradeScreen : MonoBehaviour {

	//Screen title:
	private UILabel m_titleLabel;

	//Building we're upgrading
	private UILabel m_buildingLabel;

	//Cost:
	private UILabel m_metalCostLabel;
	private UILabel m_oilCostLabel;
	/// <summary>
	/// Public, unlike the other cost labels, so it is assigned on the component rather than found
	/// in Awake; SetUpgradeRequirements writes the build time into it.
	/// </summary>
	public UILabel timeCostLabel;
	/// <summary>
	/// Shows the base level needed in one-based form; it is only filled when the NeedBaseUpgrade
	/// button state is chosen.
	/// </summary>
	private UILabel m_baseLevelNeededLabel;

	//Unlocks:
	public GameObject m_unlockPanel;
	/// <summary>
	/// Shown instead of m_unlockPanel; both opening paths always set these two panels to opposite
	/// states.
	/// </summary>
	public GameObject m_noUnlockPanel;

	//Used to swap between different unlocked unit get-it panels
	private SimpleStateMachine m_unlockPanelState; 

	//Get it up to Metal amount...
	private GameObject m_upgradableState;
	//from current base level to next...
	private GameObject m_upgradeBaseState;

	//Upgrade button
	private ItemCost m_upgradeCost;
	/// <summary>
	/// Zero-based base level needed, kept so OnUpgrade can report it in its dialog after adding
	/// one.
	/// </summary>
	private int m_baseLevelNeeded;

	//Building model
	private Transform m_buildingNode;
	/// <summary>
	/// Preview model instance under m_buildingNode; SetUpBuildingModel destroys it before loading
	/// the next, so one preview exists at a time.
	/// </summary>
	private GameObject m_building;

	//Stat comparison bars:
	private SRUIGrid m_statBarGrid;

	//Capacity
	private GameObject m_capacity;
	private GameObject m_capacityMetalIcon;
	private GameObject m_capacityOilIcon;
	private UILabel m_capacityLabel;
	private UISlider m_capacityBar;

	//Rate
	private GameObject m_rate;
	private GameObject m_rateMetalIcon;
	private GameObject m_rateOilIcon;
	private UILabel m_rateLabel;
	private UISlider m_rateBar;

	//Health
	private GameObject m_health;
	private UILabel m_healthLabel;
	private UISlider m_healthBar;
	/// <summary>
	/// Replaced in Awake by the numbered children of the slots panel; the Garrison branch enables
	/// and swaps these sprites by index.
	/// </summary>
	private List<UISprite> m_slotSprites = new List<UISprite>();

	//Slots
	private GameObject m_slots;
	private UILabel m_slotsLabel;

	//Unit Limit
	private GameObject m_unitLimit;
	private UILabel m_unitLimitLabel;
	private UISlider m_unitLimitBar;

	//Damage
	private GameObject m_damage;
	private UILabel m_damageLabel;
	private UISlider m_damageBar;

	//Range
	private GameObject m_range;
	private UILabel m_rangeLabel;
	private UISlider m_rangeBar;

	//Fire Rate
	private GameObject m_fireRate;
	private UILabel m_fireRateLabel;
	private UISlider m_fireRateBar;

	/// <summary>
	/// Filled from m_buildingUnlocks, only for base upgrades.
	/// </summary>
	private DraggableList m_buildingUnlockGrid;
	/// <summary>
	/// Filled from m_unitsUnlocked for tank factory and research lab upgrades.
	/// </summary>
	private DraggableList m_unitUnlockGrid;

	private List<TankDefinition> m_unitsUnlocked = new List<TankDefinition>();
	private List<BuildingDefinition> m_buildingUnlocks = new List<BuildingDefinition>();
	/// <summary>
	/// Its current state picks which cost label is visible, and OnUpgrade reads it back to decide
	/// whether the upgrade is blocked by base level.
	/// </summary>
	private SimpleStateMachine m_upgradeButtonState;
	/// <summary>
	/// Null means the screen handles the base upgrade; the value stays until SetBuilding is called
	/// again, so it must be set before every opening.
	/// </summary>
	private BuildingInstance m_buildingInstance;
	/// <summary>
	/// Count of entries at the front of m_buildingUnlocks whose type had a limit of zero before;
	/// ConfigureBuildingButton flags indexes below it as new.
	/// </summary>
	private int m_numNewLevelOneBuildings;


	/// <summary>
	/// Looks up every widget by child name once, so a renamed child leaves its field null and later
	/// SetActive or text writes fail. m_unlockPanel is read here, so it must already be assigned on
	/// the component.
	/// </summary>
	void Awake()
	{
		//find them all, store references, do one-time config
		m_titleLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "Title");
		m_buildingLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "BuildingLabel");

		m_upgradeButtonState = GameObjectUtils.GetChildComponent<SimpleStateMachine>(transform, "UpgradeButton");

		// These labels live inside the button's state objects, so these state names must match the
		// ones SetUpgradeRequirements switches between.
		m_oilCostLabel = m_upgradeButtonState.GetStateObject("Cost_Oil").GetComponentInChildren<UILabel>();
		m_metalCostLabel = m_upgradeButtonState.GetStateObject("Cost_Metal").GetComponentInChildren<UILabel>();
		m_baseLevelNeededLabel = m_upgradeButtonState.GetStateObject("NeedBaseUpgrade").GetComponentInChildren<UILabel>();

		m_statBarGrid = GameObjectUtils.GetChildComponent<SRUIGrid>(transform, "Stats");

		//CAPACITY STAT PANEL
		m_capacity = GameObjectUtils.FindChildGameObject(transform, "2_Capacity");
		// Both icons are kept so the building path can show exactly one of them by resource type;
		// the rate panel repeats this pairing.
		m_capacityMetalIcon = GameObjectUtils.FindChildGameObject(m_capacity.transform, "MetalIcon");
		m_capacityOilIcon = GameObjectUtils.FindChildGameObject(m_capacity.transform, "OilIcon");
		m_capacityLabel = GameObjectUtils.GetChildComponent<UILabel>(m_capacity.transform, "PropertyValue");
		// Each panel's slider holds the ratio of old value to new value, set by ConfigureBar.
		m_capacityBar = GameObjectUtils.GetChildComponent<UISlider>(m_capacity.transform, "OldAmount");

		//RATE STAT PANEL
		m_rate = GameObjectUtils.FindChildGameObject(transform, "3_Rate");
		m_rateMetalIcon = GameObjectUtils.FindChildGameObject(m_rate.transform, "MetalIcon");
		m_rateOilIcon = GameObjectUtils.FindChildGameObject(m_rate.transform, "OilIcon");
		m_rateLabel = GameObjectUtils.GetChildComponent<UILabel>(m_rate.transform, "PropertyValue");
		m_rateBar = GameObjectUtils.GetChildComponent<UISlider>(m_rate.transform, "OldAmount");

		//HEALTH STAT PANEL
		m_health = GameObjectUtils.FindChildGameObject(transform, "1_Health");
		m_healthLabel = GameObjectUtils.GetChildComponent<UILabel>(m_health.transform, "PropertyValue");
		m_healthBar = GameObjectUtils.GetChildComponent<UISlider>(m_health.transform, "OldAmount");

		//SLOTS STAT PANEL
		m_slots = GameObjectUtils.FindChildGameObject(transform, "4_Slots");
		m_slotsLabel = GameObjectUtils.GetChildComponent<UILabel>(m_slots.transform, "PropertyValue");
		m_slotSprites = GameObjectUtils.GetNumberedChildren<UISprite>(m_slots.transform);

		//UNIT LIMIT STAT PANEL
		m_unitLimit = GameObjectUtils.FindChildGameObject(transform, "5_UnitLimit");
		m_unitLimitLabel = GameObjectUtils.GetChildComponent<UILabel>(m_unitLimit.transform, "PropertyValue");
		m_unitLimitBar = GameObjectUtils.GetChildComponent<UISlider>(m_unitLimit.transform, "OldAmount");

		//DAMAGE STAT PANEL
		m_damage = GameObjectUtils.FindChildGameObject(transform, "6_Damage");
		m_damageLabel = GameObjectUtils.GetChildComponent<UILabel>(m_damage.transform, "PropertyValue");
		m_damageBar = GameObjectUtils.GetChildComponent<UISlider>(m_damage.transform, "OldAmount");

		//RANGE STAT PANEL
		m_range = GameObjectUtils.FindChildGameObject(transform, "7_Range");
		m_rangeLabel = GameObjectUtils.GetChildComponent<UILabel>(m_range.transform, "PropertyValue");
		m_rangeBar = GameObjectUtils.GetChildComponent<UISlider>(m_range.transform, "OldAmount");

		//FIRE RATE STAT PANEL
		m_fireRate = GameObjectUtils.FindChildGameObject(transform, "8_FireRate");
		m_fireRateLabel = GameObjectUtils.GetChildComponent<UILabel>(m_fireRate.transform, "PropertyValue");
		m_fireRateBar = GameObjectUtils.GetChildComponent<UISlider>(m_fireRate.transform, "OldAmount");
		
		//BUILDING NODE:
		m_buildingNode = GameObjectUtils.FindChildTransform(transform, "BuildingModel");

		//UNLOCKS:
		m_unlockPanelState = m_unlockPanel.GetComponentInChildren<SimpleStateMachine>();

		m_buildingUnlockGrid = GameObjectUtils.GetChildComponent<DraggableList>( transform, "BuildingsGrid" );
		m_unitUnlockGrid = GameObjectUtils.GetChildComponent<DraggableList>( transform, "UnitsGrid" );
	}

	/// <summary>
	/// Fills the screen from m_buildingInstance each time it opens, splitting into a base path that
	/// returns early and a per-building path.
	/// </summary>
	void OnTransitionToScreenStarted()
	{
		//No building instance, this is the base upgrade
		if (m_buildingInstance == null)
		{
			BaseData baseData = PlayerData.GetBaseData();
			// Base levels are zero-based, so the next level in one-based form is current plus two;
			// at base level 0 the title is formatted with 2.
			m_titleLabel.text = Localization.Get("TEXT_Upgrade_To_Level", baseData.GetBaseLevel() + 2); 
			m_buildingLabel.text = Localization.Get("TEXT_Base_Building");

			// Both definitions are indexed by zero-based level, so the params table needs an entry
			// at the current level plus one.
			BaseParams.BaseDefinition currentBaseDef = GameParams.Instance().m_baseParams.m_params[baseData.GetBaseLevel()];
			BaseParams.BaseDefinition nextBaseDef = GameParams.Instance().m_baseParams.m_params[baseData.GetBaseLevel() + 1];

			// Passing zero as the base level needed keeps the button out of the NeedBaseUpgrade
			// state whenever the current base level is zero or more, so it goes straight to a
			// metal or oil cost.
			SetUpgradeRequirements(nextBaseDef.m_cost, nextBaseDef.m_buildTime, 0);

			int currentHP = currentBaseDef.m_health;
			int nextHP = nextBaseDef.m_health;

			// Sliders and labels
			m_capacity.SetActive(false);
			m_rate.SetActive(false);
			m_health.SetActive(true);
			m_slots.SetActive(false); 
			m_unitLimit.SetActive(false);
			m_damage.SetActive(false);
			m_range.SetActive(false);
			m_fireRate.SetActive(false);

			ConfigureBar(m_healthLabel, m_healthBar, currentHP, nextHP, "TEXT_Upgrade_From_To_Format");

			//Unlocks
			m_statBarGrid.repositionNow = true;
			m_unlockPanel.SetActive(true);
			m_noUnlockPanel.SetActive(false);
			m_unlockPanelState.SetState("BuildingsGrid");
			// Unlocks come from comparing the per-level building limits at the current and next
			// base level.
			ConfigureBuildingUnlockPanel(baseData.GetBaseLevel());

			
			//Building Model:
			SetUpBuildingModel("Buildings/BASE/BASE_LV" + (PlayerData.GetBaseData().GetBaseLevel()+1), null);

			// Sent to this object and its children; the building path sends either this message or
			// OnHideUnlockPanel.
			BroadcastMessage("OnShowUnlockPanel");

			// Returns early so the per-building code, which dereferences m_buildingInstance, does
			// not run for the base.
			return;
		}

		// The next-level definition is found through the current definition's upgrade ID, and
		// every stat below compares these two definitions.
		BuildingDefinition currentLevelDef = BuildingStore.Instance().FindBuilding(m_buildingInstance.m_defID);
		BuildingDefinition upgradeLevelDef = BuildingStore.Instance().FindBuilding(currentLevelDef.m_upgradeID);

		// Which panels appear depends on the building type; a hidden panel can still be written
		// to, as the health bar is for every building.
		List<BuildingStore.UiStatType> statTypesToShow = BuildingStore.GetBuildingStatTypes(currentLevelDef.m_type);
		m_capacity.SetActive(statTypesToShow.Contains(BuildingStore.UiStatType.Capacity));
		m_rate.SetActive(statTypesToShow.Contains(BuildingStore.UiStatType.Rate));
		m_health.SetActive(statTypesToShow.Contains(BuildingStore.UiStatType.Health));
		m_slots.SetActive(statTypesToShow.Contains(BuildingStore.UiStatType.DeployCount));
		m_unitLimit.SetActive(statTypesToShow.Contains(BuildingStore.UiStatType.UnitLimit));
		m_damage.SetActive(statTypesToShow.Contains(BuildingStore.UiStatType.Damage));
		m_range.SetActive(statTypesToShow.Contains(BuildingStore.UiStatType.Range));
		m_fireRate.SetActive(statTypesToShow.Contains(BuildingStore.UiStatType.FireRate));

		// Building levels are zero-based like base levels, so the title shows the upgrade's level
		// plus one.
		m_titleLabel.text = Localization.Get("TEXT_Upgrade_To_Level", upgradeLevelDef.m_level + 1); 
		m_buildingLabel.text = BuildingStore.Instance().GetNiceName(currentLevelDef.ID);
	 	
		
		//Upgrade cost
		SetUpgradeRequirements(upgradeLevelDef.m_cost, upgradeLevelDef.m_buildTime, upgradeLevelDef.m_baseLevel);
	
		//Stats

		ConfigureBar(m_healthLabel, m_healthBar, currentLevelDef.m_health, upgradeLevelDef.m_health, "TEXT_Upgrade_From_To_Format");
		
		//Unlocks
		bool showUnitUnlocks = (currentLevelDef is TankFactoryDefinition) || (currentLevelDef is ResearchLabDefinition);
		// Only tank factories and research labs show the unit unlock grid; every other building
		// shows the no-unlock panel.
		m_unlockPanel.SetActive(showUnitUnlocks);
		m_noUnlockPanel.SetActive(!showUnitUnlocks);
		BroadcastMessage( showUnitUnlocks ? "OnShowUnlockPanel" : "OnHideUnlockPanel");

		// Any resource type other than oil shows the metal icons.
		bool needsOilIcon = currentLevelDef.GetResourceType() == eResourceType.OIL;
		m_capacityMetalIcon.SetActive(!needsOilIcon);
		m_capacityOilIcon.SetActive(needsOilIcon);
		m_rateMetalIcon.SetActive(!needsOilIcon);
		m_rateOilIcon.SetActive(needsOilIcon);

		// The branches are exclusive and keyed on the current definition's class; the upgrade
		// definition is cast to that same class.
		if (currentLevelDef is FarmDefinition) //Farm and mine
		{
			FarmDefinition currentFarmDef = (FarmDefinition)currentLevelDef;
			FarmDefinition upgradeFarmDef = (FarmDefinition)upgradeLevelDef;

			ConfigureBar(m_capacityLabel, m_capacityBar, currentFarmDef.m_maxAmount, upgradeFarmDef.m_maxAmount, "TEXT_Upgrade_From_To_Format");
			// Rate uses its own rate format string; capacity uses the plain from-to format.
			ConfigureBar(m_rateLabel, m_rateBar, currentFarmDef.m_farmRate, upgradeFarmDef.m_farmRate, "TEXT_Upgrade_From_To_Rate_Format");
		}
		else if (currentLevelDef is SiloDefinition)	//Silo
		{
			SiloDefinition currentSiloDef = (SiloDefinition)currentLevelDef;
			SiloDefinition upgradeSiloDef = (SiloDefinition)upgradeLevelDef;
			ConfigureBar(m_capacityLabel, m_capacityBar, currentSiloDef.m_maxStored, upgradeSiloDef.m_maxStored, "TEXT_Upgrade_From_To_Format");
		}
		else if (currentLevelDef is TankFactoryDefinition) //TankFactory
		{
			TankFactoryDefinition currentFactoryDef = (TankFactoryDefinition)currentLevelDef;
			TankFactoryDefinition upgradeFactoryDef = (TankFactoryDefinition)upgradeLevelDef;
			
			// Cleared first because the field persists across openings. A unit type counts as
			// unlocked only if the upgrade has it and the current level does not, and it is shown
			// through its level-zero definition.
			m_unitsUnlocked.Clear();
			foreach (TankDefinition.TankType unit in upgradeFactoryDef.m_unlockedUnitTypes )
			{
				if (currentFactoryDef.m_unlockedUnitTypes.Contains(unit) == false)
				{
					m_unitsUnlocked.Add(TankStore.Instance().GetTankAtLevel(unit, 0));
				}
			}

			ConfigureUnitUnlockPanel();
			
		}
		else if (currentLevelDef is ResearchLabDefinition) //ResearchLab
		{
			ResearchLabDefinition currentLabDef = (ResearchLabDefinition)currentLevelDef;
			ResearchLabDefinition upgradeLabDef = (ResearchLabDefinition)upgradeLevelDef;

			m_unitsUnlocked.Clear();

			// Vehicles are compared by name; each name missing from the current lab's array is
			// looked up with FindTank and added in the upgrade's order.
			foreach (string unit in upgradeLabDef.m_vehicles)
			{
				if (Array.IndexOf(currentLabDef.m_vehicles, unit) != -1)
					continue;
				m_unitsUnlocked.Add(TankStore.Instance().FindTank(unit));
			}

			ConfigureUnitUnlockPanel();
		}
		else if (currentLevelDef is GarrisonDefinition) //Garrison
		{
			GarrisonDefinition currentGarrisonDef = (GarrisonDefinition)currentLevelDef;
			GarrisonDefinition upgradeGarrisonDef = (GarrisonDefinition)upgradeLevelDef;

			// Example: with 2 filled now, 3 after the upgrade and 5 sprites, sprites 0 to 2 are
			// enabled, 0 and 1 show the filled sprite, 2 shows the empty one, and 3 and 4 are
			// disabled.
			int numSlotsFilled = currentGarrisonDef.m_numSpawningTanks;
			int maxSlots = upgradeGarrisonDef.m_numSpawningTanks;

			for (int i =0; i<m_slotSprites.Count; i++)
			{
				m_slotSprites[i].enabled = i < maxSlots;
				if (i < numSlotsFilled)
				{
					TankSpriteUtils.SetSpriteForSpriteName(m_slotSprites[i], "GarrisonUI_Unit");
				}
				else
				{
					TankSpriteUtils.SetSpriteForSpriteName( m_slotSprites[i], "GarrisonUI_Unit_Empty");
				}
			}

			// Equal counts show a single number instead of the from-to text.
			if (numSlotsFilled == maxSlots)
			{
				m_slotsLabel.text = numSlotsFilled.ToString();
			}
			else
			{
				m_slotsLabel.text = Localization.Get("TEXT_Upgrade_From_To_Format", numSlotsFilled, maxSlots);
			}

			//Unit limit
			ConfigureBar(m_unitLimitLabel, m_unitLimitBar, currentGarrisonDef.m_numTanks, upgradeGarrisonDef.m_numTanks, "TEXT_Upgrade_From_To_Format");
		}
		else if (currentLevelDef is TurretDefinition) //Turret
		{
			TurretDefinition currentTurretDef = (TurretDefinition)currentLevelDef;
			TurretDefinition upgradeTurretDef = (TurretDefinition)upgradeLevelDef;

			//Damage
			m_damageLabel.text = string.Empty;
			// Turret bars show only the ratio of the current ui stat to the upgraded one, with no
			// text, so the labels are cleared.
			m_damageBar.sliderValue = currentTurretDef.m_uiStats.damage / upgradeTurretDef.m_uiStats.damage;
			//Range
			m_rangeLabel.text = string.Empty;
			m_rangeBar.sliderValue = currentTurretDef.m_uiStats.range / upgradeTurretDef.m_uiStats.range;
			//Fire Rate
			m_fireRateLabel.text = string.Empty;
			m_fireRateBar.sliderValue = currentTurretDef.m_uiStats.fireRate / upgradeTurretDef.m_uiStats.fireRate;
		}

		//Redraw the bars' grid now
		m_statBarGrid.repositionNow = true;

		//Building Model:
		SetUpBuildingModel( "Buildings/" + currentLevelDef.m_type + "/" + upgradeLevelDef.ID, upgradeLevelDef );
	}

	/// <summary>
	/// Switches the unlock panel to its units grid, sizes that grid to m_unitsUnlocked, and hands
	/// over ConfigureUnitButton as the per-item callback.
	/// </summary>
	void ConfigureUnitUnlockPanel()
	{
		m_unlockPanelState.SetState("UnitsGrid");
		m_unitUnlockGrid.SetSourceDataCount( ConfigureUnitButton, m_unitsUnlocked.Count );
	}

	void ConfigureUnitButton(Transform button, int index)
	{
		// The index is used directly into m_unitsUnlocked, so it must stay below the count given
		// to the grid.
		button.GetComponent<UnitUnlockedWithUpgrade>().Set( m_unitsUnlocked[index] );
	}

	//Determine what we get to see now that we're at this base level
	void ConfigureBuildingUnlockPanel( int currentBaseLevel )
	{
		m_buildingUnlocks.Clear();
		m_numNewLevelOneBuildings = 0; //Used to change the Lvl 0 texts to New!

		//Get stats for current building limits and the ones possible at the next upgrade
		BuildingParams.LevelLimits currentLimits = GameParams.Instance().m_buildings.m_maxBuildingPerLevel[currentBaseLevel];
		// Limits are indexed by zero-based base level, so the table needs an entry for the next
		// level.
		BuildingParams.LevelLimits newLimits = GameParams.Instance().m_buildings.m_maxBuildingPerLevel[currentBaseLevel+1];

		foreach (eBuildingType buildingType in Enum.GetValues(typeof(eBuildingType)))
		{
			// NUM and DECORATION are never listed as unlocks.
			if (buildingType == eBuildingType.NUM || buildingType == eBuildingType.DECORATION)
				continue;
			
			//Resource buildings limited per type so check Metal / Oil variants separately
			if (BuildingDefinition.IsResourceBuildingType(buildingType) )
			{
				//METAL
				if (newLimits.GetMaxNumBuildings(buildingType, eResourceType.METAL) > currentLimits.GetMaxNumBuildings(buildingType, eResourceType.METAL))
				{
					// Resource types never add to m_numNewLevelOneBuildings, so they are not
					// flagged as new even when their limit rises from zero.
					m_buildingUnlocks.Add(BuildingStore.Instance().FindBuilding(buildingType.ToString() + "_METAL_LV0"));
				}
				//OIL
				if (newLimits.GetMaxNumBuildings(buildingType, eResourceType.OIL) > currentLimits.GetMaxNumBuildings(buildingType, eResourceType.OIL))
				{
					m_buildingUnlocks.Add(BuildingStore.Instance().FindBuilding(buildingType.ToString() + "_OIL_LV0"));
				}
			}
			else	//Stats for LV0 buildings are unused, using a new building ID with no stats associated:
			{
				if (newLimits.GetMaxNumBuildings(buildingType, eResourceType.NUM) > currentLimits.GetMaxNumBuildings(buildingType, eResourceType.NUM))
				{
					BuildingDefinition newBuildingDef = BuildingStore.Instance().FindBuilding(buildingType.ToString() + "_LV0");
					// A type whose limit rises from zero is inserted at the front and counted; a
					// type whose limit only grows is appended. Example: if two types go from 0 to
					// 1, the second Insert pushes the first back, so they sit at indexes 0 and 1
					// in reverse enum order and the count is 2.
					if (currentLimits.GetMaxNumBuildings(buildingType, eResourceType.NUM) == 0)//Unlocking the building
					{
						m_buildingUnlocks.Insert(0, newBuildingDef);
						m_numNewLevelOneBuildings++;
					}
					else	//More of these are unlocked
					{
						m_buildingUnlocks.Add( newBuildingDef );
					}
				}
			}
		}
		
		//Get all the buildings unlocked at next upgrade
		List<BuildingDefinition> newBuildingLevels = BuildingStore.Instance().GetBuildingsUnlockedAtLevel(currentBaseLevel + 1);
		//Remove any that are the same building type with a lower level
		newBuildingLevels.RemoveAll(delegate(BuildingDefinition a) 
		                            { 
										    // Drops each definition whose upgrade ID names another
										    // definition in the same list, so for a chain of
										    // levels only the one without a listed successor is
										    // meant to remain.
										    return newBuildingLevels.Find(delegate(BuildingDefinition b)
			                            				{
															return b.ID == a.m_upgradeID;
			                            				}) != null; 
		                            });
		//Remove any non-upgradable buildings:
		newBuildingLevels.RemoveAll(delegate(BuildingDefinition a) {return a.m_level == 0;});

		//Add the new buildings:
		m_buildingUnlocks.AddRange(newBuildingLevels);
	
		// Level definitions are appended after the front-inserted new types, so the index split
		// used by ConfigureBuildingButton still holds.
		m_buildingUnlockGrid.SetSourceDataCount( ConfigureBuildingButton, m_buildingUnlocks.Count );
	}

	void ConfigureBuildingButton(Transform button, int index)
	{
		BuildingUnlockedWithUpgrade buildingButton = button.GetComponent<BuildingUnlockedWithUpgrade>();
		// Indexes below m_numNewLevelOneBuildings are the front-inserted new types and are marked
		// as new.
		buildingButton.Set(m_buildingUnlocks[index], index < m_numNewLevelOneBuildings );
	}
	
	/// <summary>
	/// Picks one button state in priority order: a base level above the player's, then a metal
	/// cost, then oil. A cost with both metal and oil shows only metal, and one with neither falls
	/// into the oil state showing its zero amount. A cost label turns red when it is above the
	/// player's stock of that resource.
	/// </summary>
	void SetUpgradeRequirements(ItemCost cost, int upgradeTime, int baseLevelNeeded)
	{
		m_upgradeCost = cost;
		m_baseLevelNeeded = baseLevelNeeded;

		if (baseLevelNeeded > PlayerData.GetBaseData().GetBaseLevel())
		{
			m_upgradeButtonState.SetState("NeedBaseUpgrade");
			m_baseLevelNeededLabel.text = (baseLevelNeeded + 1).ToString(); //Add 1 because baseLevelNeeded is in index form
		}
		else if (cost.m_metal > 0)
		{
			m_upgradeButtonState.SetState("Cost_Metal");
			int playerMetalCount = PlayerData.GetResourceInventory().GetMetal();
			m_metalCostLabel.text = NGUIUtils.GetNiceNumber(cost.m_metal);
			m_metalCostLabel.color = (cost.m_metal > playerMetalCount) ? Color.red : Color.white;
		}
		else /* cost.m_oil > 0 */
		{
			m_upgradeButtonState.SetState("Cost_Oil");
			int playerOilCount = PlayerData.GetResourceInventory().GetOil();
			m_oilCostLabel.text = NGUIUtils.GetNiceNumber(cost.m_oil);
			m_oilCostLabel.color = (cost.m_oil > playerOilCount) ? Color.red : Color.white;
		}

		// Example: an upgradeTime of 90 becomes 5400 seconds before formatting.
		timeCostLabel.text = TimeString.FormatSecondsAsTime( upgradeTime * 60 ); //upgradeTime is in minutes
	}

	/// <summary>
	/// A screen blocked by base level never reaches the cost check. When the player cannot afford
	/// the cost, the dialog gets StartUpgradeIfPlayerHasBuilderTanks as its continuation, so both
	/// routes pass the builder check.
	/// </summary>
	void OnUpgrade()
	{
		//	If player has > 0 builders & can afford, start the upgrade. Otherwise, popup for free tank.

		if (m_upgradeButtonState.IsState("NeedBaseUpgrade"))
		{
			//Show explanation to player that new base level required to upgrade
			MessageDialog.Show(Localization.Get("TEXT_Available_At_Base_Level", m_baseLevelNeeded + 1));
			return;
		}

		if(PlayerData.GetResourceInventory().CanAfford(m_upgradeCost))
		{
			StartUpgradeIfPlayerHasBuilderTanks();
		}
		else
		{
			UnableToAffordDialog.ShowForResources(m_upgradeCost, StartUpgradeIfPlayerHasBuilderTanks, "Upgrade building");
		}
	}

	private void StartUpgradeIfPlayerHasBuilderTanks()
	{
		// With no free builders, the construction tanks screen is shown with StartUpgrade as its
		// callback instead of upgrading now.
		if (PlayerData.GetBaseData().GetBuildersAvailable() <= 0)
		{
			ConstructionTanksScreen.Show(StartUpgrade);
		}
		else
		{
			StartUpgrade();
		}
	}

	private void StartUpgrade()
	{
		// Looks up the map object by the stored instance's ID and runs building-specific actions
		// on it before submitting the upgrade command.
		if (m_buildingInstance != null) //Resource building upgrade
		{
			BuildingMapObject buildingMapObject = BuildingsController.Instance().GetBuildingWithInstanceID(m_buildingInstance.ID);
			if (buildingMapObject.GetComponent<FarmMapObject>() != null)
			{
				buildingMapObject.GetComponent<FarmMapObject>().OnFarmClicked();
			}
			if (buildingMapObject.GetComponent<TankFactoryMapObject>() != null)
			{
				TankFactoryMapObject tankFactoryMapObject = buildingMapObject.GetComponent<TankFactoryMapObject>();
				// Collect runs before the production check. If tanks are still being built, the
				// upgrade waits on the confirmation, whose accept callback cancels production and
				// upgrades, and the screen stays open until then.
				tankFactoryMapObject.OnCollectClicked();

				TankFactoryInstance buildingInstance = (TankFactoryInstance)buildingMapObject.GetBuildingInstance();
				if (buildingInstance.GetNumTanksBuilding() > 0)
				{
					ConfirmationScreen.ShowDialog("TEXT_Cancel_Production", "TEXT_Cancel_Production_For_Upgrade_Text", CancelProductionAndStartUpgrade);
					return;
				}
			}

			//Update the possible unit count (do we need to do this for all buildings besides research? This could introduce bugs)
			if (buildingMapObject.GetComponent<ResearchLabMapObject>() != null)
			{
				buildingMapObject.GetComponent<ResearchLabMapObject>().OnCollectClicked();
			}

			// The command is built from the map object's own instance, not from
			// m_buildingInstance.
			StartBuildingUpgradeLogic commandBuildingUpgrade = new StartBuildingUpgradeLogic( buildingMapObject.GetBuildingInstance() );
			commandBuildingUpgrade.Submit();
		}
		else			  //Base upgrade
		{
			StartBaseUpgradeLogic commandBaseUpgrade = new StartBaseUpgradeLogic();
			commandBaseUpgrade.Submit();
		}

		// Both branches reach this; the tank factory early return skips it, and
		// CancelProductionAndStartUpgrade pops the screen itself.
		FEScreenManager.Instance().PopScreen( "UpgradeScreen" );
	}

	private void CancelProductionAndStartUpgrade()
	{
		// The cast needs a tank factory instance, which holds here because this method is only
		// handed to the confirmation from the tank factory branch. Production is cancelled before
		// the upgrade command is submitted.
		CancelBuildingTanksLogic cancelBuildingTankLogic = new CancelBuildingTanksLogic((TankFactoryInstance)m_buildingInstance);
		cancelBuildingTankLogic.Submit();

		StartBuildingUpgradeLogic commandBuildingUpgrade = new StartBuildingUpgradeLogic(m_buildingInstance);
		commandBuildingUpgrade.Submit();

		FEScreenManager.Instance().PopScreen("UpgradeScreen");
	}

	/// <summary>
	/// Replaces the preview with a fresh instance of a prefab loaded from Resources by path,
	/// parented under m_buildingNode with an identity local transform.
	/// </summary>
	void SetUpBuildingModel(string prefabName, BuildingDefinition buildingDef)
	{
		if (m_building != null)
		{
			GameObject.Destroy(m_building);
		}

		GameObject buildingPrefab = Resources.Load(prefabName) as GameObject;
		m_building = GameObject.Instantiate(buildingPrefab) as GameObject;
		m_building.transform.parent = m_buildingNode;
		m_building.transform.localScale = Vector3.one;
		m_building.transform.localPosition = Vector3.zero;
		m_building.transform.localRotation = Quaternion.identity;

		// Activates a child named VIEW_Active if the prefab has one.
		GameObject viewActive = GameObjectUtils.FindChildGameObject(m_building.transform, "VIEW_Active");
		if (viewActive != null)
		{
			viewActive.SetActive(true);
		}

		// Only objects that carry a Renderer get the FECharacters layer; other children keep their
		// prefab layer.
		int layerInt = LayerMask.NameToLayer("FECharacters");
		Renderer[] allChildren = m_building.GetComponentsInChildren<Renderer>();
		foreach (Renderer child in allChildren)
		{
			child.gameObject.layer = layerInt;
		}

		// A FrontendBuildingTransform on the prefab overrides the default unit scale and zero
		// position.
		FrontendBuildingTransform t = m_building.GetComponent<FrontendBuildingTransform>();
		if (t != null)
		{
			m_building.transform.localScale = Vector3.one * t.scale;
			m_building.transform.localPosition = t.position;
		}

		//SetTurretDefinition for display purposes
		if (buildingDef != null && buildingDef is TurretDefinition)
		{
			// buildingDef is null for the base model, so this only runs for turret upgrades and
			// passes the upgrade definition.
			m_building.SendMessage( "OnSetTurretDefinition", buildingDef );
		}
	}

	/// <summary>
	/// The label shows one number when the values match, otherwise the localized format filled with
	/// old and new. The bar is old over new in floating point: 100 to 150 gives about 0.667, equal
	/// values give a full bar, and a newValue of zero gives a non-finite float rather than an
	/// exception.
	/// </summary>
	void ConfigureBar( UILabel label, UISlider bar, int oldValue, int newValue, string formatString )
	{
		if (newValue == oldValue)
		{
			label.text = oldValue.ToString();
		}
		else
		{
			label.text = Localization.Get( formatString, oldValue, newValue );
		}
		bar.sliderValue = (float)oldValue / (float)newValue;
	}

	/// <summary>
	/// Must be called before the screen's transition handler runs; pass null to set up the base
	/// upgrade.
	/// </summary>
	public void SetBuilding( BuildingInstance building )
	{
		m_buildingInstance = building;
	}
}
