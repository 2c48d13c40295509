/*
 * Runs the visuals, tap menu and battle setup of an anti-scout tower in the same way as the
 * anti-artillery version. OnInit binds to the tower instance and sends the turret definition to
 * sibling components, again after each upgrade. Event-driven OnCheckState sets the local player's
 * states. Update sets the enemy's Damaged, Armed or Triggered state each frame from the Health and
 * BattleTargetChoice components that Start caches. In battle setup it uses the Tank armour type
 * and adds AntiScoutTargetChooser.
 */
using UnityEngine;

public class AntiScoutMapObject : MonoBehaviour
{
    private BuildingMapObject       m_building      = null;
    private AntiScoutTowerInstance  m_towerInstance = null;
    private Health                  m_health        = null;
    private BattleTargetChoice      m_targetChooser = null;
	private GOStateMachine			m_stateMachine	= null;

    /// <summary>
    /// Sets the fields that the later handlers read; it must run before them.
    /// </summary>
    void OnInit(bool isNewBuild)
    {
        m_building      = gameObject.GetComponent< BuildingMapObject >();
        // The cast throws unless the building instance is an AntiScoutTowerInstance.
        m_towerInstance = ( AntiScoutTowerInstance )m_building.GetBuildingInstance();
        m_towerInstance.upgradeStartedEvent += OnCheckState;
        m_towerInstance.upgradeFinishedEvent += OnCheckState;
        m_towerInstance.repairedEvent += OnCheckState;

        UIButtonMessage[] buttons = gameObject.GetComponentsInChildren< UIButtonMessage >( true );
        foreach( UIButtonMessage button in buttons )
        {
            button.target = gameObject;
        }

		m_stateMachine = gameObject.GetComponent< GOStateMachine >();

        // The range display is added only for the local player's tower.
        if( m_towerInstance.IsLocalPlayer() )
        {
            gameObject.AddComponent< ShowTargetRangeWhenSelected >();
        }

        // Update visuals when upgraded
        m_towerInstance.upgradeFinishedEvent += OnUpgradeFinished;
        // The cast throws unless the definition is a TurretDefinition.
        TurretDefinition   upgradeDef = ( TurretDefinition )BuildingStore.Instance().FindBuilding( m_towerInstance.m_defID );
        SendMessage( "OnSetTurretDefinition", upgradeDef );

        OnCheckState();
    }

    void Start()
    {
        // Update reads these, so Update needs Start to have found both components.
        m_health        = GetComponent< Health >();
        m_targetChooser = GetComponent< BattleTargetChoice >();
    }

	void OnDestroy()
    {
        if (m_towerInstance != null)
        {
            // Two handlers share upgradeFinishedEvent and both are removed.
            m_towerInstance.upgradeFinishedEvent -= OnUpgradeFinished;
            m_towerInstance.upgradeStartedEvent -= OnCheckState;
            m_towerInstance.upgradeFinishedEvent -= OnCheckState;
            m_towerInstance.repairedEvent -= OnCheckState;
        }
    }

    /// <summary>
    /// Local player only, in priority order: placement enabled gives Neutral, then Damaged, then
    /// Upgrading, then Owned.
    /// </summary>
    void OnCheckState()
    {
        if (m_towerInstance.IsLocalPlayer())
        {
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
    }

    /// <summary>
    /// Re-evaluated each frame for another player's tower: dead gives Damaged, no target gives
    /// Armed, and a target gives Triggered.
    /// </summary>
    void Update()
    {
        // Enemy targeting states
        if (!m_towerInstance.IsLocalPlayer())
        {           
            if (m_health.IsDead() == true )
            {
                 m_stateMachine.SetState("Damaged");                        
            }
            else if (m_targetChooser.GetTarget() == null)
            {
                 m_stateMachine.SetState("Armed");
            }
            else
            {
                m_stateMachine.SetState("Triggered");
            }
        }
    }
    
	void OnClick()
    {
        if( !m_building.enabled )
            return;
		
        OnShowContextMenu();
    }
    
	/// <summary>
	/// Upgrading gives Info and Finish. Otherwise the menu has Info and Reposition, with Upgrade
	/// added only when the definition lists an upgrade id.
	/// </summary>
	void OnShowContextMenu()
	{
		if (m_towerInstance.IsUpgrading())
		{
			const ViewBaseScreen.ContextMenuItems contextMenuItems =
				ViewBaseScreen.ContextMenuItems.Info |
				ViewBaseScreen.ContextMenuItems.Finish;
			FEScreenManager.Instance().FindScreenComponent< ViewBaseScreen >( "ViewBase" ).ShowContextMenu(contextMenuItems);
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
			FEScreenManager.Instance().FindScreenComponent< ViewBaseScreen >( "ViewBase" ).ShowContextMenu(contextMenuItems);
		}
	}

	void OnCheckState( BuildingInstance towerInstance )
	{
		OnCheckState();
	}

    void OnDestroyInBattle()
    { }

    /// <summary>
    /// Looks up the definition by the current m_defID and sends it to sibling components.
    /// </summary>
    void OnUpgradeFinished( BuildingInstance instance )
    {
        TurretDefinition   upgradeDef = ( TurretDefinition )BuildingStore.Instance().FindBuilding( m_towerInstance.m_defID );
        SendMessage( "OnSetTurretDefinition", upgradeDef );
    }

    /// <summary>
    /// Sets the turret role with the Tank armour type, adds the choosers, then sends the definition
    /// so the new components receive it.
    /// </summary>
    void OnInitForBattleSpecialised()
    {
        BattleTarget battleTarget = GetComponent< BattleTarget >();
        battleTarget.m_armourType = BattleTarget.eArmorType.Tank;
        battleTarget.m_type = BattleTarget.Type.Turret;

        gameObject.AddComponent< AntiScoutTargetChooser >();
        gameObject.AddComponent< RangedThreat >();

        TurretDefinition thisDef = ( TurretDefinition )BuildingStore.Instance().FindBuilding( m_towerInstance.m_defID );
        SendMessage( "OnSetTurretDefinition", thisDef );
    }
}
