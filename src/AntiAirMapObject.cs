/*
 * Keeps the map visuals and tap menu of an anti-air tower in step with its tower instance. OnInit
 * takes the instance from the sibling BuildingMapObject, subscribes to its upgrade and repair
 * events, and routes child button messages to this object. Each event runs OnCheckState, which
 * picks a named state for the GOStateMachine. A click opens the shared base-view context menu with
 * items that depend on whether the tower is upgrading and whether its definition has an upgrade.
 */
using UnityEngine;

public class AntiAirMapObject : MonoBehaviour 
{
    private BuildingMapObject   m_building      = null;
    private AntiAirTowerInstance m_towerInstance = null;
    private GOStateMachine      m_stateMachine  = null;

    /// <summary>
    /// Fills the three fields that every other handler reads, so it must run before OnCheckState,
    /// OnClick or OnShowContextMenu.
    /// </summary>
    void OnInit(bool isNewBuild)
    {
        m_building = gameObject.GetComponent<BuildingMapObject>();
        // The cast throws if the building instance is not an AntiAirTowerInstance.
        m_towerInstance = (AntiAirTowerInstance)m_building.GetBuildingInstance();
        // These three events pass a BuildingInstance, so they bind to the one-argument overload of
        // OnCheckState, which ignores it and re-evaluates from scratch.
        m_towerInstance.upgradeStartedEvent += OnCheckState;
        m_towerInstance.upgradeFinishedEvent += OnCheckState;
        m_towerInstance.repairedEvent += OnCheckState;

        // Passing true also finds buttons on inactive children, so buttons shown later still send
        // their messages, such as OnClick, to this object.
        UIButtonMessage[] buttons = gameObject.GetComponentsInChildren<UIButtonMessage>(true);
        foreach( UIButtonMessage button in buttons )
        {
            button.target = gameObject;
        }

        m_stateMachine = gameObject.GetComponent<GOStateMachine>();

        // Sets the starting state now instead of waiting for the first upgrade or repair event.
        OnCheckState();
    }

    /// <summary>
    /// The null check covers an object destroyed before OnInit ran; unsubscribing stops the
    /// instance from calling back into a destroyed component.
    /// </summary>
    void OnDestroy()
    {
        if (m_towerInstance != null)
        {
            m_towerInstance.upgradeStartedEvent -= OnCheckState;
            m_towerInstance.upgradeFinishedEvent -= OnCheckState;
            m_towerInstance.repairedEvent -= OnCheckState;
        }
    }

    /// <summary>
    /// Checks run in priority order. For the local player, an enabled DraggableBuildingPlacer gives
    /// Neutral before anything else, then Damaged, then Upgrading, then Owned. A tower that is both
    /// damaged and upgrading shows Damaged. Towers of other players show only Damaged or Armed.
    /// </summary>
    void OnCheckState()
    {
        if (m_towerInstance.IsLocalPlayer())
        {
			// Expects a DraggableBuildingPlacer on the same object for the local player's towers.
			if( GetComponent< DraggableBuildingPlacer >().enabled == true )
			{
				m_stateMachine.SetState("Neutral");
			}
			else if (m_towerInstance.IsDamaged())
            {
                m_stateMachine.SetState("Damaged");
            }
            else if (m_towerInstance.IsUpgrading())
            {
                m_stateMachine.SetState("Upgrading");
            }
            else
            {
                m_stateMachine.SetState("Owned");
            }
        }
        else
        {
            if (m_towerInstance.IsDamaged())
            {
                m_stateMachine.SetState("Damaged");
            }
            else
            {
                m_stateMachine.SetState("Armed");
            }
        }
    }

    /// <summary>
    /// Clicks are dropped while the BuildingMapObject component is disabled.
    /// </summary>
    void OnClick()
    {
        if (!m_building.enabled)
            return;

        OnShowContextMenu();
    }

    /// <summary>
    /// Builds a flag set for the shared ViewBase screen. An upgrading tower gets Info and Finish.
    /// Otherwise it gets Info and Reposition, plus Upgrade when the definition has a non-empty
    /// upgrade id; an id of "x" gives Info, Reposition and Upgrade.
    /// </summary>
    void OnShowContextMenu()
    {
        if (m_towerInstance.IsUpgrading())
        {
            ViewBaseScreen.ContextMenuItems contextMenuItems =
                ViewBaseScreen.ContextMenuItems.Info |
                ViewBaseScreen.ContextMenuItems.Finish;
            FEScreenManager.Instance().FindScreenComponent<ViewBaseScreen>("ViewBase").ShowContextMenu(contextMenuItems);
        }
        else
        {
            ViewBaseScreen.ContextMenuItems contextMenuItems =
                ViewBaseScreen.ContextMenuItems.Info |
                ViewBaseScreen.ContextMenuItems.Reposition;
            BuildingDefinition thisDef = BuildingStore.Instance().FindBuilding(m_towerInstance.m_defID);
            if (thisDef.m_upgradeID != string.Empty)
            {
                contextMenuItems |= ViewBaseScreen.ContextMenuItems.Upgrade;
            }
            FEScreenManager.Instance().FindScreenComponent<ViewBaseScreen>("ViewBase").ShowContextMenu(contextMenuItems);
        }
    }

    /// <summary>
    /// Matches the event signature so it can subscribe to the instance events.
    /// </summary>
    void OnCheckState(BuildingInstance towerInstance)
    {
        OnCheckState();
    }

    void OnDestroyInBattle()
    { }

    void OnBomberDetected(GameObject bomber)
    { }

    /// <summary>
    /// Marks this building for battle as a turret with the Scout armour type.
    /// </summary>
    void OnInitForBattleSpecialised()
    {
        BattleTarget battleTarget = GetComponent<BattleTarget>();
        battleTarget.m_armourType = BattleTarget.eArmorType.Scout;
        battleTarget.m_type = BattleTarget.Type.Turret;
    }
}
