/*
 * Fills a unit-details panel from a TankDefinition: stat sliders and their names, title, flavour
 * text, icon and a 3D model. Awake maps each configured StatBar by its Stat and finds the label
 * and slider children of each. SetTank then looks bars up by stat, sets text and values, and
 * finally swaps the displayed vehicle model.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitStatsScreen : MonoBehaviour
{
    public enum Stat
    {
        Health,
        Damage,
        Speed,
        FireRate,
        Range,
    }

    public UILabel titleLabel;
    public UISprite tankIconSprite;
    public StatBar[] m_statBars;
    Transform m_vehicleNode;
    GameObject m_vehicle;
    UILabel m_tankDetailsLabel;

    /// <summary>
    /// Built in Awake; a stat configured twice keeps its last bar, and SetTank indexes all five
    /// stats, so a missing one throws KeyNotFoundException.
    /// </summary>
    Dictionary<Stat, StatBar> m_statBarForStat = new Dictionary<Stat, StatBar>();

    [System.Serializable]
    public class StatBar
    {
        public Stat m_stat;
        public GameObject m_gameObject;
        [HideInInspector]
        public UILabel m_nameLabel;
        [HideInInspector]
        public UISlider m_slider;
    }

    private void Awake()
    {
        foreach (StatBar statBar in m_statBars)
        {
            m_statBarForStat[statBar.m_stat] = statBar;
            statBar.m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(statBar.m_gameObject.transform, "CODE_PropertyName");
            statBar.m_slider = GameObjectUtils.GetChildComponent<UISlider>(statBar.m_gameObject.transform, "NewAmount");
        }

        m_vehicleNode = GameObjectUtils.FindChildTransform(transform, "Vehicles");
        m_tankDetailsLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "TankDetailsLabel");
    }

    public void SetTank(TankDefinition activeTank)
    {
        // Air units hide the Health and FireRate bars, though their sliders are still set below.
        bool isAirUnit = activeTank.m_type == TankDefinition.TankType.Air;

        // Set the tank stat bars, hiding stats not relevant for air units.
        m_statBarForStat[Stat.Health].m_gameObject.SetActive(!isAirUnit);
        m_statBarForStat[Stat.FireRate].m_gameObject.SetActive(!isAirUnit);

        // Stat values go straight into the sliders with no scaling.
        m_statBarForStat[Stat.Damage].m_slider.sliderValue = (activeTank.m_uiStats.damage);
        m_statBarForStat[Stat.Range].m_slider.sliderValue = (activeTank.m_uiStats.range);
        m_statBarForStat[Stat.Speed].m_slider.sliderValue = (activeTank.m_uiStats.speed);
        m_statBarForStat[Stat.Health].m_slider.sliderValue = (activeTank.m_uiStats.health);
        m_statBarForStat[Stat.FireRate].m_slider.sliderValue = (activeTank.m_uiStats.fireRate);

        // Set the labels to for air units if need be.
        if (activeTank.m_type == TankDefinition.TankType.Air)
        {
            m_statBarForStat[Stat.Damage].m_nameLabel.text = Localization.Get("TEXT_Damage_Stat");
            m_statBarForStat[Stat.Range].m_nameLabel.text = Localization.Get("TEXT_ExplosionRange_Stat");
            m_statBarForStat[Stat.Speed].m_nameLabel.text = Localization.Get("TEXT_ResponseSpeed_Stat");
        }
        else
        {
            m_statBarForStat[Stat.Damage].m_nameLabel.text = Localization.Get("TEXT_Damage_Stat");
            m_statBarForStat[Stat.Range].m_nameLabel.text = Localization.Get("TEXT_Range_Stat");
            m_statBarForStat[Stat.Speed].m_nameLabel.text = Localization.Get("TEXT_Speed_Stat");
            m_statBarForStat[Stat.Health].m_nameLabel.text = Localization.Get("TEXT_Health_Stat");
            m_statBarForStat[Stat.FireRate].m_nameLabel.text = Localization.Get("TEXT_FireRate_Stat");
        }

        // Set the title label etc.
        titleLabel.text = activeTank.m_niceName;
        // The key is built from the type's enum name, e.g. type Air gives
        // "TEXT_UnitFlavourText_Air".
        m_tankDetailsLabel.text = Localization.Get("TEXT_UnitFlavourText_" + activeTank.m_type);
        TankSpriteUtils.SetSpriteForTank(tankIconSprite, activeTank);

        SetUpTankModel(activeTank);
    }

    private void SetUpTankModel(TankDefinition activeTank)
    {
        // Destroying the old model keeps a single vehicle under the node when switching units.
        if (m_vehicle != null)
            Destroy(m_vehicle);

        GameObject vehiclePrefab = Resources.Load("Frontend/Vehicles/" + activeTank.ID) as GameObject;

        m_vehicle = Instantiate(vehiclePrefab) as GameObject;
        // Resetting the local transform places the model at the node's origin, regardless of the
        // prefab's own pose.
        m_vehicle.transform.parent = m_vehicleNode;
        m_vehicle.transform.localScale = Vector3.one;
        m_vehicle.transform.localPosition = Vector3.zero;
        m_vehicle.transform.localRotation = Quaternion.identity;
    }
}
