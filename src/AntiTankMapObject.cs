/*
 * Drives an anti-tank turret building's visual state, context menu and battle setup, working as a
 * companion to BuildingMapObject on the same object. BuildingMapObject.Init broadcasts OnInit,
 * which caches the tower instance, subscribes to its upgrade and repair events, and pushes the
 * turret definition to sibling components. For the local player, state follows the tower's
 * repositioning, damage and upgrade status through event-driven OnCheckState. For anyone else's
 * tower, Update chooses the state each frame from health and current target.
 * OnInitForBattleSpecialised runs after the generic battle setup and turns the object into a
 * turret target.
 */
using System;
using UnityEngine;

public class AntiTankMapObject : MonoBehaviour
{
    private BuildingMapObject m_building;
    private AntiTankTowerInstance m_towerInstance;
    private Health m_health;
    private BattleTargetChoice m_targetChooser;
    private GOStateMachine m_stateMachine;

    /// <summary>
    /// Receives the BroadcastMessage from BuildingMapObject.Init, so the building instance already
    /// exists. The three OnCheckState subscriptions bind to the one-argument overload, because
    /// these events pass a BuildingInstance.
    /// </summary>
    private void OnInit(bool isNewBuild)
    {
        m_building = gameObject.GetComponent<BuildingMapObject>();
        m_towerInstance = (AntiTankTowerInstance)m_building.GetBuildingInstance();
        m_towerInstance.upgradeStartedEvent += OnCheckState;
        m_towerInstance.upgradeFinishedEvent += OnCheckState;
        m_towerInstance.repairedEvent += OnCheckState;

        // The search includes inactive children, so buttons on hidden UI also send their messages
        // to this object.
        UIButtonMessage[] buttons = gameObject.GetComponentsInChildren<UIButtonMessage>(true);
        foreach(UIButtonMessage b in buttons)
        {
            b.target = gameObject;
        }

        m_stateMachine = gameObject.GetComponent<GOStateMachine>();

        if(m_towerInstance.IsLocalPlayer())
        {
            gameObject.AddComponent<ShowTargetRangeWhenSelected>();
        }

        m_towerInstance.upgradeFinishedEvent += OnUpgradeFinished;

        TurretDefinition t = (TurretDefinition)BuildingStore.Instance().FindBuilding(m_towerInstance.m_defID);
        // Uses the default SendMessage options, which require some component on this object to
        // handle OnSetTurretDefinition.
        SendMessage("OnSetTurretDefinition",t);

        OnCheckState();
    }
    private void Start()
    {

        m_health = GetComponent<Health>();
        m_targetChooser = GetComponent<BattleTargetChoice>();
    }

    /// <summary>
    /// The tower instance is only set in OnInit, so an object destroyed before OnInit has nothing
    /// to unsubscribe.
    /// </summary>
    private void OnDestroy()
    {
        if(m_towerInstance != null)
        {
            m_towerInstance.upgradeFinishedEvent -= OnUpgradeFinished;
            m_towerInstance.upgradeStartedEvent -= OnCheckState;
            m_towerInstance.upgradeFinishedEvent -= OnCheckState;
            m_towerInstance.repairedEvent -= OnCheckState;
        }
    }

    /// <summary>
    /// Applies only to the local player's tower, in priority order: repositioning (placer enabled)
    /// gives Neutral, then Damaged, then Upgrading, else Owned. A damaged tower that is also
    /// upgrading shows Damaged.
    /// </summary>
    private void OnCheckState()
    {
        if(m_towerInstance.IsLocalPlayer())
        {
            if(GetComponent<DraggableBuildingPlacer>().enabled)
            {
                m_stateMachine.SetState("Neutral");
            }
            else if(m_towerInstance.IsDamaged())
            {
                m_stateMachine.SetState("Damaged");
            }
            else if(m_towerInstance.IsUpgrading())
            {
                m_stateMachine.SetState("Upgrading");
            }
            else
            {
                m_stateMachine.SetState("Owned");
            }
        }
    }

    /// <summary>
    /// Runs every frame, and only for towers that are not the local player's, using the Health and
    /// BattleTargetChoice cached in Start. Dead gives Damaged, no target gives Armed, and a target
    /// gives Triggered.
    /// </summary>
    private void Update()
    {
        if(!m_towerInstance.IsLocalPlayer())
        {
            if(m_health.IsDead())
            {
                m_stateMachine.SetState("Damaged");
            }
            else if(m_targetChooser.GetTarget() == null)
            {
                m_stateMachine.SetState("Armed");
            }
            else
            {

                m_stateMachine.SetState("Triggered");
            }
        }
    }

    private void OnClick()
    {
        // A disabled BuildingMapObject suppresses the context menu.
        if(m_building.enabled == false)
        {
            return;
        }

        OnShowContextMenu();
    }

    private void OnShowContextMenu()
    {
        // While upgrading, only Info and Finish are offered. Otherwise Upgrade is added only when
        // the definition's upgrade ID is not empty.
        if(m_towerInstance.IsUpgrading())
        {
            ViewBaseScreen.ContextMenuItems items = ViewBaseScreen.ContextMenuItems.Info | ViewBaseScreen.ContextMenuItems.Finish;
            FEScreenManager.Instance().FindScreenComponent<ViewBaseScreen>("ViewBase").ShowContextMenu(items);
        }
        else
        {
            ViewBaseScreen.ContextMenuItems items = ViewBaseScreen.ContextMenuItems.Info | ViewBaseScreen.ContextMenuItems.Reposition;

            BuildingDefinition d = BuildingStore.Instance().FindBuilding(m_towerInstance.m_defID);
            if(string.Empty != d.m_upgradeID)
            {
                items |= ViewBaseScreen.ContextMenuItems.Upgrade;
            }
            
            FEScreenManager.Instance().FindScreenComponent<ViewBaseScreen>("ViewBase").ShowContextMenu(items);
        }
    }

    private void OnCheckState(BuildingInstance towerInstance)
    {
        OnCheckState();
    }

    private void OnDestroyInBattle()
    {
    }

    /// <summary>
    /// Upgrading can change the definition the tower resolves to, so the turret definition is sent
    /// again.
    /// </summary>
    void OnUpgradeFinished(BuildingInstance instance)
    {
        TurretDefinition t = (TurretDefinition)BuildingStore.Instance().FindBuilding(m_towerInstance.m_defID);
        SendMessage("OnSetTurretDefinition",t);
    }

    /// <summary>
    /// Sent by BuildingMapObject.OnInitForBattle after it sets the target to Building armour and
    /// type, so these assignments replace those values with Tank armour and Turret type.
    /// </summary>
    private void OnInitForBattleSpecialised()
    {
        BattleTarget b = GetComponent<BattleTarget>();
        b.m_armourType = BattleTarget.eArmorType.Tank;
        b.m_type = BattleTarget.Type.Turret;

        gameObject.AddComponent<AntiTankTargetChooser>();
        gameObject.AddComponent<RangedThreat>();

        TurretDefinition t = (TurretDefinition)BuildingStore.Instance().FindBuilding(m_towerInstance.m_defID);
        SendMessage("OnSetTurretDefinition",t);
    }
}
