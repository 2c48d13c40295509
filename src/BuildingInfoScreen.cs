/*
 * Shows a building's title, description, stat rows and a 3D model, either for a building type
 * looked up by identifier or for a placed building instance. One of the two setters must run
 * before the screen starts transitioning in, because the transition handler reads the stored
 * definition without a null check. For farms, silos and powerup labs, the handler also reads the
 * instance. Awake caches the child widgets once by name. The transition handler shows rows from
 * the type's stat list, fills them per building kind and then rebuilds the model, while Update
 * keeps a placed farm's capacity readout live.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingInfoScreen : MonoBehaviour
{
	private UILabel m_descriptionLabel;

	/// <summary>
	/// Parent for the instantiated model.
	/// </summary>
	private Transform m_buildingNode;

	/// <summary>
	/// Model made by SetUpBuildingModel, destroyed and replaced each time it runs.
	/// </summary>
	private GameObject m_building;

	private SRUIGrid m_statBarGrid;

	private UILabel m_titleLabel;

	private GameObject m_capacity;

	private GameObject m_capacityMetalIcon;

	private GameObject m_capacityOilIcon;

	private UILabel m_capacityLabel;

	private UISlider m_capacityBar;

	private GameObject m_rate;

	private GameObject m_rateMetalIcon;

	private GameObject m_rateOilIcon;

	private UILabel m_rateLabel;

	private UISlider m_rateBar;

	private GameObject m_health;

	private UILabel m_healthLabel;

	private GameObject m_healthBarRoot;

	private GameObject m_slots;

	private GameObject m_unitLimit;

	private UILabel m_unitLimitLabel;

	private GameObject m_unitLimitBarRoot;

	private GameObject m_powerup;

	/// <summary>
	/// State machine on the powerup row, set to the assigned powerup type's name or to an empty
	/// state name.
	/// </summary>
	private SimpleStateMachine m_powerupState;

	private GameObject m_damage;

	private UILabel m_damageLabel;

	private UISlider m_damageBar;

	private GameObject m_range;

	private UILabel m_rangeLabel;

	private UISlider m_rangeBar;

	private GameObject m_fireRate;

	private UILabel m_fireRateLabel;

	private UISlider m_fireRateBar;

	private BuildingDefinition m_buildingDefinition;

	/// <summary>
	/// Null when a building type is shown rather than a placed building; the farm, silo and powerup
	/// branches choose between definition-only and live values on this.
	/// </summary>
	private BuildingInstance m_buildingInstance;

	private void Awake()
	{
		// Children are found by fixed names, so renaming them in the prefab breaks these lookups.
		// Each row's widgets are searched under that row's own transform, so the repeated names
		// PropertyValue, NewAmount, MetalIcon and OilIcon resolve to the right row.
		m_descriptionLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "CODE_DescriptionLabel");
		m_statBarGrid = GameObjectUtils.GetChildComponent<SRUIGrid>(base.transform, "Stats");
		m_capacity = GameObjectUtils.FindChildGameObject(base.transform, "2_Capacity");
		m_capacityMetalIcon = GameObjectUtils.FindChildGameObject(m_capacity.transform, "MetalIcon");
		m_capacityOilIcon = GameObjectUtils.FindChildGameObject(m_capacity.transform, "OilIcon");
		m_capacityLabel = GameObjectUtils.GetChildComponent<UILabel>(m_capacity.transform, "PropertyValue");
		m_capacityBar = GameObjectUtils.GetChildComponent<UISlider>(m_capacity.transform, "NewAmount");
		m_rate = GameObjectUtils.FindChildGameObject(base.transform, "3_Rate");
		m_rateMetalIcon = GameObjectUtils.FindChildGameObject(m_rate.transform, "MetalIcon");
		m_rateOilIcon = GameObjectUtils.FindChildGameObject(m_rate.transform, "OilIcon");
		m_rateLabel = GameObjectUtils.GetChildComponent<UILabel>(m_rate.transform, "PropertyValue");
		m_rateBar = GameObjectUtils.GetChildComponent<UISlider>(m_rate.transform, "NewAmount");
		m_health = GameObjectUtils.FindChildGameObject(base.transform, "1_Health");
		m_healthLabel = GameObjectUtils.GetChildComponent<UILabel>(m_health.transform, "PropertyValue");
		m_healthBarRoot = GameObjectUtils.FindChildGameObject(m_health.transform, "ScaleBars");
		m_slots = GameObjectUtils.FindChildGameObject(base.transform, "4_Slots");
		m_powerup = GameObjectUtils.FindChildGameObject(base.transform, "5_Powerup");
		m_powerupState = m_powerup.GetComponent<SimpleStateMachine>();
		m_unitLimit = GameObjectUtils.FindChildGameObject(base.transform, "6_UnitLimit");
		m_unitLimitLabel = GameObjectUtils.GetChildComponent<UILabel>(m_unitLimit.transform, "PropertyValue");
		m_unitLimitBarRoot = GameObjectUtils.FindChildGameObject(m_unitLimit.transform, "ScaleBars");
		m_damage = GameObjectUtils.FindChildGameObject(base.transform, "7_Damage");
		m_damageLabel = GameObjectUtils.GetChildComponent<UILabel>(m_damage.transform, "PropertyValue");
		m_damageBar = GameObjectUtils.GetChildComponent<UISlider>(m_damage.transform, "NewAmount");
		m_range = GameObjectUtils.FindChildGameObject(base.transform, "8_Range");
		m_rangeLabel = GameObjectUtils.GetChildComponent<UILabel>(m_range.transform, "PropertyValue");
		m_rangeBar = GameObjectUtils.GetChildComponent<UISlider>(m_range.transform, "NewAmount");
		m_fireRate = GameObjectUtils.FindChildGameObject(base.transform, "9_FireRate");
		m_fireRateLabel = GameObjectUtils.GetChildComponent<UILabel>(m_fireRate.transform, "PropertyValue");
		m_fireRateBar = GameObjectUtils.GetChildComponent<UISlider>(m_fireRate.transform, "NewAmount");
		m_buildingNode = GameObjectUtils.FindChildTransform(base.transform, "BuildingModel");
		m_titleLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "BuildingTitle");
	}

	public void SetBuildingInfo(string buildingIdentifier)
	{
		// The instance is cleared so live values from a previously shown placed building are not
		// used for this type.
		m_buildingInstance = null;
		m_buildingDefinition = BuildingStore.Instance().FindBuilding(buildingIdentifier);
	}

	public void SetBuildingInstance(BuildingInstance buildingInstance)
	{
		m_buildingInstance = buildingInstance;
		// The definition comes from the instance's m_defID, so the instance must not be null.
		m_buildingDefinition = BuildingStore.Instance().FindBuilding(m_buildingInstance.m_defID);
	}

	private void OnTransitionToScreenStarted()
	{
		// The powerup row depends only on the building type, not on the stat list that drives the
		// other rows.
		m_powerup.SetActive(m_buildingDefinition.m_type == eBuildingType.POWERUP_LAB);
		List<BuildingStore.UiStatType> buildingStatTypes = BuildingStore.GetBuildingStatTypes(m_buildingDefinition.m_type);
		m_capacity.SetActive(buildingStatTypes.Contains(BuildingStore.UiStatType.Capacity));
		m_rate.SetActive(buildingStatTypes.Contains(BuildingStore.UiStatType.Rate));
		m_health.SetActive(buildingStatTypes.Contains(BuildingStore.UiStatType.Health));
		m_slots.SetActive(buildingStatTypes.Contains(BuildingStore.UiStatType.DeployCount));
		m_unitLimit.SetActive(buildingStatTypes.Contains(BuildingStore.UiStatType.UnitLimit));
		m_damage.SetActive(buildingStatTypes.Contains(BuildingStore.UiStatType.Damage));
		m_range.SetActive(buildingStatTypes.Contains(BuildingStore.UiStatType.Range));
		m_fireRate.SetActive(buildingStatTypes.Contains(BuildingStore.UiStatType.FireRate));
		m_descriptionLabel.text = m_buildingDefinition.GetBuildingDescription();
		if (m_buildingDefinition is FarmDefinition)
		{
			FarmDefinition farmDefinition = (FarmDefinition)m_buildingDefinition;
			bool isOil = farmDefinition.m_farmType == eResourceType.OIL;
			m_capacityMetalIcon.SetActive(!isOil);
			m_capacityOilIcon.SetActive(isOil);
			// With no instance, the label shows the maximum and the bar is empty. With an
			// instance, proportion 0.37 of a maximum of 200 gives FloorToInt(74.0) = 74, shown as
			// 74/200 with the bar at 0.37.
			if (m_buildingInstance == null)
			{
				m_capacityLabel.text = string.Empty + farmDefinition.m_maxAmount;
				m_capacityBar.sliderValue = 0f;
			}
			else
			{
				float proportionFinished = ((FarmInstance)m_buildingInstance).GetProportionFinished();
				m_capacityLabel.text = Mathf.FloorToInt(proportionFinished * (float)farmDefinition.m_maxAmount) + "/" + farmDefinition.m_maxAmount;
				m_capacityBar.sliderValue = proportionFinished;
			}
			m_rateMetalIcon.SetActive(!isOil);
			m_rateOilIcon.SetActive(isOil);
			m_rateLabel.text = Localization.Get("TEXT_Rate_Per_Min", farmDefinition.m_farmRate);
			// The rate bar is always full; only the label carries the rate.
			m_rateBar.sliderValue = 1f;
		}
		else if (m_buildingDefinition is SiloDefinition)
		{
			SiloDefinition siloDefinition = (SiloDefinition)m_buildingDefinition;
			bool isOil = siloDefinition.m_resourceType == eResourceType.OIL;
			m_capacityMetalIcon.SetActive(!isOil);
			m_capacityOilIcon.SetActive(isOil);
			if (m_buildingInstance == null)
			{
				m_capacityLabel.text = string.Empty + siloDefinition.m_maxStored;
				m_capacityBar.sliderValue = 0f;
			}
			else
			{
				// The silo shows the player's total stored metal or oil against the total storage
				// limit, scaled to this silo's own maximum. For example, 300 stored against 1200
				// capacity gives a fill of 0.25, and a silo maximum of 400 shows 100/400.
				int stored = (!isOil) ? PlayerData.GetResourceInventory().GetMetal() : PlayerData.GetResourceInventory().GetOil();
				int capacity = (!isOil) ? PlayerData.GetResourceInventory().GetMaxNumStoredResources(eResourceType.METAL) : PlayerData.GetResourceInventory().GetMaxNumStoredResources(eResourceType.OIL);
				float fill = (float)stored / (float)capacity;
				m_capacityLabel.text = Mathf.FloorToInt(fill * (float)siloDefinition.m_maxStored) + "/" + siloDefinition.m_maxStored;
				m_capacityBar.sliderValue = fill;
			}
		}
		else if (!(m_buildingDefinition is TankFactoryDefinition))
		{
			if (m_buildingDefinition is GarrisonDefinition)
			{
				GarrisonDefinition garrisonDefinition = (GarrisonDefinition)m_buildingDefinition;
				m_unitLimitLabel.text = "+" + garrisonDefinition.m_numTanks;
				if (m_unitLimitBarRoot != null)
				{
					// The unit limit row shows only its "+N" label, with its bar graphics hidden.
					m_unitLimitBarRoot.SetActive(false);
				}
			}
			else if (m_buildingDefinition is PowerupLabDefinition)
			{
				// A null instance casts to null, so the type-only view takes the empty state.
				PowerupLabInstance powerupLabInstance = (PowerupLabInstance)m_buildingInstance;
				if (powerupLabInstance != null && powerupLabInstance.IsPowerupAssigned())
				{
					m_powerupState.SetState(powerupLabInstance.GetPowerup().m_powerupType.ToString());
				}
				else
				{
					m_powerupState.SetState(string.Empty);
				}
			}
			else if (m_buildingDefinition is TurretDefinition)
			{
				TurretDefinition turretDefinition = (TurretDefinition)m_buildingDefinition;
				// Turret rows show bars only. The labels are blanked, and the definition's ui stat
				// values become the slider values directly.
				m_damageLabel.text = string.Empty;
				m_damageBar.sliderValue = turretDefinition.m_uiStats.damage;
				m_rangeLabel.text = string.Empty;
				m_rangeBar.sliderValue = turretDefinition.m_uiStats.range;
				m_fireRateLabel.text = string.Empty;
				m_fireRateBar.sliderValue = turretDefinition.m_uiStats.fireRate;
			}
		}
		// The grid is asked to reposition now that rows have been shown or hidden.
		m_statBarGrid.repositionNow = true;
		m_titleLabel.text = BuildingStore.Instance().GetNiceName(m_buildingDefinition.ID);
		// Health is filled for every building kind, with its bar graphics hidden.
		m_healthLabel.text = m_buildingDefinition.m_health.ToString();
		if (m_healthBarRoot != null)
		{
			m_healthBarRoot.SetActive(false);
		}
		SetUpBuildingModel(m_buildingDefinition);
	}

	private void Update()
	{
		// Runs every frame but only changes anything for a placed farm. It uses the same formula
		// as the transition handler, so the readout keeps matching as production advances.
		if (m_buildingInstance != null && m_buildingDefinition is FarmDefinition)
		{
			FarmDefinition farmDefinition = (FarmDefinition)m_buildingDefinition;
			float proportionFinished = ((FarmInstance)m_buildingInstance).GetProportionFinished();
			m_capacityLabel.text = Mathf.FloorToInt(proportionFinished * (float)farmDefinition.m_maxAmount) + "/" + farmDefinition.m_maxAmount;
			m_capacityBar.sliderValue = proportionFinished;
		}
	}

	private void SetUpBuildingModel(BuildingDefinition buildingDef)
	{
		// The previous model is destroyed first, so reopening the screen does not stack models.
		if (m_building != null)
		{
			UnityEngine.Object.Destroy(m_building);
		}
		// The prefab path is Buildings/<type>/<ID>, built from the definition.
		GameObject original = Resources.Load("Buildings/" + buildingDef.m_type + "/" + buildingDef.ID) as GameObject;
		m_building = (UnityEngine.Object.Instantiate(original) as GameObject);
		// The model is parented under the model node and reset to an identity local transform, so
		// the prefab's own transform does not offset it.
		m_building.transform.parent = m_buildingNode;
		m_building.transform.localScale = Vector3.one;
		m_building.transform.localPosition = Vector3.zero;
		m_building.transform.localRotation = Quaternion.identity;
		int layer = LayerMask.NameToLayer("FECharacters");
		// Every object that has a renderer moves to the FECharacters layer; objects without
		// renderers keep their layer.
		foreach (Renderer renderer in m_building.GetComponentsInChildren<Renderer>())
		{
			renderer.gameObject.layer = layer;
		}
		// An optional FrontendBuildingTransform replaces the default unit scale and zero position
		// with per-model values; rotation stays identity.
		FrontendBuildingTransform frontendTransform = m_building.GetComponent<FrontendBuildingTransform>();
		if (frontendTransform != null)
		{
			m_building.transform.localScale = Vector3.one * frontendTransform.scale;
			m_building.transform.localPosition = frontendTransform.position;
		}
		if (buildingDef is TurretDefinition)
		{
			// Turret models receive their definition by message.
			m_building.SendMessage("OnSetTurretDefinition", buildingDef);
		}
	}

	public static void Show(BuildingInstance buildingInstance)
	{
		// The screen is configured before it is pushed, so the definition is set by the time the
		// transition handler reads it.
		BuildingInfoScreen buildingInfoScreen = FEScreenManager.Instance().FindScreenComponent<BuildingInfoScreen>("BuildingInfo");
		buildingInfoScreen.SetBuildingInstance(buildingInstance);
		FEScreenManager.Instance().PushScreen("BuildingInfo");
	}
}
