/*
 * Presents the player's main base on the map: it builds a level-specific model, keeps a state
 * machine in step with the BaseData's damage and upgrade status, and handles selection and the
 * context menu. Awake creates the click collider, placer and plinth helpers. Init must then be
 * called with the BaseData, before Update or any event handler runs, because these all read that
 * data. Upgrade completion rebuilds the model for the new level. The static activeBase takes part
 * in the map's single selection, which is shared with BuildingMapObject and ConstructionMapObject.
 */
using System;
using UnityEngine;

public class BaseMapObject : MonoBehaviour 
{
    /// <summary>
    /// Box size used for the click collider, and for the battle collider if the root has none.
    /// </summary>
    public Vector3 m_collisionSize = new Vector3(40.0f, 30.0f, 40.0f);

    private GOStateMachine m_stateMachine;
    private BaseData m_baseData;
    private UILabel m_timeLabel;

    /// <summary>
    /// Currently selected base. OnClick on a building or construction site sets this to null, so at
    /// most one kind of map object holds the selection.
    /// </summary>
    public static BaseMapObject activeBase = null;

    void Awake() 
    {
        // A prefab that already has a Collision child keeps it, and no helpers are added to it.
        if (transform.FindChild("Collision") == null)
        {
            GameObject childGo = new GameObject("Collision");
            
            childGo.transform.parent = transform;
            childGo.transform.localPosition = Vector3.zero;
            childGo.transform.localRotation = Quaternion.identity;
            childGo.layer = LayerMask.NameToLayer("ScalableCollision");
            
            BoxCollider c = childGo.AddComponent<BoxCollider>();
            c.size = m_collisionSize;
            // Raising the centre by half the height puts the box's base on the ground. With the
            // default height of 30, the centre is at y 15 and the box spans y 0 to 30.
            c.center = Vector3.up * m_collisionSize.y * 0.5f;

            TransformOnBaseCameraZoom z = childGo.AddComponent<TransformOnBaseCameraZoom>();
            z.m_inScale = 1.0f;
            z.m_outScale = 1.6f;
            z.m_inYPos = 0.0f;
            z.m_outYPos = 0.0f;

            // Forwards press, drag, click and double-click from the child collider to the root,
            // where OnClick and the placer handle them.
            UIForwardEvents f = childGo.AddComponent<UIForwardEvents>();
            f.target = gameObject;
            f.onPress = true;
            f.onDrag = true;
            f.onClick = true;
            f.onDoubleClick = true;
        }

        // Unlike the other map objects, this adds a placer without checking for an existing one,
        // using the base-specific tweakables.
        DraggableBuildingPlacer p = gameObject.AddComponent<DraggableBuildingPlacer>();
        p.distanceFromRoad = Tweakables.Instance().baseDistanceFromRoad;
        p.radiusRoads = Tweakables.Instance().baseRoadCollisionRadius;
        p.radiusBuildings = Tweakables.Instance().baseBuildingCollisionRadius;
        p.maxDistanceToSnapToRoad = Tweakables.Instance().baseMaxDistanceToSnapToRoad;
        p.m_snapToRoad = false;

        m_timeLabel = GameObjectUtils.GetChildComponent<UILabel>(transform,"TimeLabel");

        gameObject.AddComponent<AddPlinthWhenOverWater>();
    }

    public void Init(BaseData baseData)
    {
        m_baseData = baseData;

        m_stateMachine = gameObject.GetComponent<GOStateMachine>();

        // The state machine must be fetched before OnCheckState, which uses it.
        CreateModel();
        OnCheckState();

        m_baseData.repairedEvent += OnCheckBaseState;
        m_baseData.upgradeStartedEvent += OnCheckBaseState;
        m_baseData.upgradeFinishedEvent += OnUpgradeFinished;

        // Other players' bases lose their UI child. FindChild must find a child named "UI" here,
        // because the result is not null-checked.
        if(m_baseData.IsLocalPlayer() == false)
        {
            // remove UI from ARMED bases
            Transform uiTrans = transform.FindChild("UI");
            Destroy(uiTrans.gameObject);
        }
    }

    void OnDestroy()
    {
        if(m_baseData != null)
        {
            m_baseData.repairedEvent -= OnCheckBaseState;
            m_baseData.upgradeStartedEvent -= OnCheckBaseState;
            m_baseData.upgradeFinishedEvent -= OnUpgradeFinished;
        }
    }

    /// <summary>
    /// Tries a low-detail prefab first when the device allows it, then falls back to the standard
    /// path. For base level 2, this loads "Buildings/BASE_LOW/BASE_LV2", then
    /// "Buildings/BASE/BASE_LV2". The instance's children are moved onto this transform, replacing
    /// the current model.
    /// </summary>
    void CreateModel()
    {
        GameObject prefab = null;
        if (DeviceTweaks.LowLODBuildingEnabled())
        {
            prefab = Resources.Load("Buildings/BASE_LOW/BASE_LV"+m_baseData.GetBaseLevel()) as GameObject;
        }
        
        if (prefab == null)
        {
            prefab = Resources.Load("Buildings/BASE/BASE_LV"+m_baseData.GetBaseLevel()) as GameObject;
        }
        
        GameObject go = Instantiate(prefab) as GameObject;
        
        GameObjectUtils.MoveAndReplaceChildGameObjects(transform, go.transform);
        
        // Destroy takes effect after the current frame's update, so the temporary instance can
        // still be passed to OnCopyValuesFromBuildingModel below.
        Destroy(go);

        SendMessage("OnCopyValuesFromBuildingModel",go, SendMessageOptions.DontRequireReceiver); 

        AnimationEventSender[] sender = gameObject.GetComponentsInChildren<AnimationEventSender>(true);
        foreach(AnimationEventSender anim in sender)
        {
            // Animation event senders that have no root set report to this object.
            if(anim.m_root == null)
            {
                anim.m_root = gameObject;
            }
        }

        PlayerFlag b = GameObjectUtils.GetChildComponent<PlayerFlag>(transform,"Flag");
        if(b != null)
        {
           b.Init( m_baseData.GetRegionData().GetCountryID());
        }
    }

    void OnCheckBaseState(BaseData data)
    {
        OnCheckState();
    }

    /// <summary>
    /// A finished upgrade raises the base level, so the model is rebuilt from the next level's
    /// prefab before the state is refreshed.
    /// </summary>
    void OnUpgradeFinished(BaseData data)
    {
        CreateModel();
        OnCheckState();
    }

    /// <summary>
    /// Damage takes priority over upgrading, and Active is the default.
    /// </summary>
    void OnCheckState()
    {
        if(m_baseData.IsBaseBuildingDamaged())
        {
            m_stateMachine.SetState("Damaged");
        }
        else if(m_baseData.IsUpgrading())
        {
            m_stateMachine.SetState("Upgrading");
        }
        else
        {
            m_stateMachine.SetState("Active");
        }
    }

    private void OnInitForBattle()
    {
        // Checks only the root. The Collision child's collider does not count, so a root without
        // its own collider gets a battle collider here.
        if(collider == null)
        {
            BoxCollider c = gameObject.AddComponent<BoxCollider>();
            c.size = m_collisionSize;
            c.center = Vector3.up * m_collisionSize.y * 0.5f;
        }

        BattleTarget battleTarget = GetComponent<BattleTarget>();
        battleTarget.m_type = BattleTarget.Type.Base;
        battleTarget.m_niceName = Localization.Get("TEXT_Base_Building");
    }

    /// <summary>
    /// Besides showing damage, destroying the base reports to the battle rewards controller.
    /// </summary>
    private void OnDestroyInBattle()
    {
        GOStateMachine stateMachine = gameObject.GetComponent<GOStateMachine>();
        if(stateMachine)
        {
            stateMachine.SetState("Damaged");
        }

        BattleRewardsController.Instance().OnBaseDestroyed();
    }

    private void OnClick()
    {
        // Setting activeBuilding to null goes through its setter, which sends OnStopActiveBuilding
        // to any previously selected building.
        BuildingMapObject.activeBuilding = null;
        ConstructionMapObject.activeConstruction = null;
        activeBase = this;

        OnShowContextMenu();
    }

    private void OnShowContextMenu()
    {
        if(m_baseData.IsUpgrading())
        {
            ViewBaseScreen.ContextMenuItems items = ViewBaseScreen.ContextMenuItems.Info | ViewBaseScreen.ContextMenuItems.Finish;
            FEScreenManager.Instance().FindScreenComponent<ViewBaseScreen>("ViewBase").ShowContextMenu(items);
        }
        else
        {
            ViewBaseScreen.ContextMenuItems items = ViewBaseScreen.ContextMenuItems.Info;

            // Upgrade is offered only if a parameter entry exists for the next level. With 5
            // entries, level 3 checks 4 < 5 and can upgrade, but level 4 checks 5 < 5 and cannot.
            int level = m_baseData.GetBaseLevel()+1;
            if(level < GameParams.Instance().m_baseParams.m_params.Length)
            {
                items |= ViewBaseScreen.ContextMenuItems.Upgrade;
            }
            
            FEScreenManager.Instance().FindScreenComponent<ViewBaseScreen>("ViewBase").ShowContextMenu(items);
        }
    }

    private void OnInfoButton()
    {
        BaseScreen screen = FEScreenManager.Instance().FindScreenComponent<BaseScreen>("BaseScreen");
        screen.Init();
        FEScreenManager.Instance().PushScreen("BaseScreen");
    }


    void Update()
    {
        if(m_timeLabel != null  && m_baseData.IsUpgrading())
        {
            // Refreshes every frame while upgrading. Negative remaining time is clamped to 0, and
            // the int cast truncates, so 12.7 seconds shows as 12.
            m_timeLabel.text = TimeString.FormatSecondsAsTime((int)Mathf.Max(0.0f, m_baseData.GetUpgradeTimeRemaining()));
        }
    }
}
