/*
 * Generic map presentation for a placed building, the hub for type-specific behaviours on the same
 * object. Init stores the BuildingInstance, builds the model from its type and definition ID, and
 * broadcasts OnInit so that companions such as AntiTankMapObject can set themselves up. Later,
 * upgrade events rebuild the model and removal deactivates the object. It also forwards reposition
 * and placement notices as OnCheckState messages, and in battle configures the BattleTarget before
 * handing over to OnInitForBattleSpecialised. The static activeBuilding property holds the
 * selected building and notifies it when selection changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingMapObject : MonoBehaviour 
{    
    private static BuildingMapObject m_activeBuilding = null;
    public static BuildingMapObject activeBuilding
    {
        get { return m_activeBuilding; }
        // Assigning the current value does nothing. Otherwise the old building gets
        // OnStopActiveBuilding, then the new one gets OnStartActiveBuilding, and null is allowed
        // on either side.
        set
        {
            if(m_activeBuilding == value)
            {
                return;
            }

            if(m_activeBuilding != null)
            {
                m_activeBuilding.SendMessage("OnStopActiveBuilding", SendMessageOptions.DontRequireReceiver);
            }

            m_activeBuilding = value;

            if(m_activeBuilding != null)
            {
                m_activeBuilding.SendMessage("OnStartActiveBuilding", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public Vector3 m_collisionSize = new Vector3(25.0f, 25.0f, 25.0f);

    private BuildingInstance m_buildingInstance;
    private UILabel m_timeLabel;


    void Awake() 
    {
        // Same collision helper as the base, but the box is a trigger and select events are
        // forwarded too.
        if (transform.FindChild("Collision") == null)
        {
            GameObject childGo = new GameObject("Collision");
            
            childGo.transform.parent = transform;
            childGo.transform.localPosition = Vector3.zero;
            childGo.transform.localRotation = Quaternion.identity;
            childGo.layer = LayerMask.NameToLayer("ScalableCollision");
            
            BoxCollider c = childGo.AddComponent<BoxCollider>();
            c.size = m_collisionSize;
            c.center = Vector3.up * m_collisionSize.y * 0.5f;
            c.isTrigger = true;
            
            TransformOnBaseCameraZoom z = childGo.AddComponent<TransformOnBaseCameraZoom>();
            z.m_inScale = 1.0f;
            z.m_outScale = 1.6f;
            z.m_inYPos = 0.0f;
            z.m_outYPos = 0.0f;

            UIForwardEvents f = childGo.AddComponent<UIForwardEvents>();
            f.target = gameObject;
            f.onPress = true;
            f.onDrag = true;
            f.onClick = true;
            f.onDoubleClick = true;
            f.onSelect = true;
        }

        // Components already on the prefab are kept; only missing ones are added with building
        // tweakables. Buildings placed with this placer must face forwards.
        if(gameObject.GetComponent<DraggableBuildingPlacer>() == null)
        {
            DraggableBuildingPlacer p = gameObject.AddComponent<DraggableBuildingPlacer>();
            p.distanceFromRoad = Tweakables.Instance().buildingDistanceFromRoad;
            p.radiusRoads = Tweakables.Instance().buildingRoadCollisionRadius;
            p.radiusBuildings = Tweakables.Instance().buildingBuildingCollisionRadius;
            p.maxDistanceToSnapToRoad = Tweakables.Instance().buildingMaxDistanceToSnapToRoad;
            p.m_mustFaceForwards = true;
            p.m_snapToRoad = false;
        }

        if(GetComponent<AddPlinthWhenOverWater>() == null)
        {
            gameObject.AddComponent<AddPlinthWhenOverWater>();
        }
    }

    void OnDestroy() 
    {
        if(m_buildingInstance != null)
        {
            m_buildingInstance.upgradeFinishedEvent -= OnUpgradeFinished;
            m_buildingInstance.removedFromBaseEvent -= OnRemovedFromBase;
        }
    }

    /// <summary>
    /// Call once after creation. The model is created before OnInit is broadcast, so handlers on
    /// the new model's children receive it too.
    /// </summary>
    public void Init(BuildingInstance buildingInstance, bool isNewBuild, float scale)
    {
        m_buildingInstance = buildingInstance;

        CreateModel();

        m_buildingInstance.upgradeFinishedEvent += OnUpgradeFinished;
        m_buildingInstance.removedFromBaseEvent += OnRemovedFromBase;
        // BroadcastMessage reaches this object and all its children, and none of them is required
        // to handle it.
        BroadcastMessage("OnInit",isNewBuild, SendMessageOptions.DontRequireReceiver);

        if(!buildingInstance.IsLocalPlayer())
        {
            // remove UI from ARMED bases
            Transform uiTrans = transform.FindChild("UI");
            if(uiTrans != null)
            {
                Destroy(uiTrans.gameObject);
            }
        }

        // Looked up after CreateModel, because the label can come from the model's children. A
        // missing label only warns, and Update then skips the countdown.
        m_timeLabel = GameObjectUtils.GetChildComponent<UILabel>(transform,"TimeLabel");
        Assert.Warn(m_timeLabel != null,"NO TimeLabel",gameObject);

        // Lerp clamps the factor to 0 to 1. For scale 0.5 and factor 0.4, the result is 1 + (0.5 −
        // 1) × 0.4 = 0.8.
        transform.localScale = Vector3.one*Mathf.Lerp(1.0f,scale,buildingInstance.GetModelScaleDownFactor());
    }

    private void CreateModel()
    {
        GameObject prefab = null;
        if (DeviceTweaks.LowLODBuildingEnabled())
        {
            // The prefab path uses the instance's type and definition ID. The low-detail folder
            // adds "_LOW" after the type and is tried only when the device setting allows it.
            prefab = Resources.Load("Buildings/"+m_buildingInstance.m_type+"_LOW/"+m_buildingInstance.m_defID) as GameObject;
        }
            
        if (prefab == null)
        {
            prefab = Resources.Load("Buildings/"+m_buildingInstance.m_type+"/"+m_buildingInstance.m_defID) as GameObject;
        }
        
        GameObject go = Instantiate(prefab) as GameObject;

        GameObjectUtils.MoveAndReplaceChildGameObjects(transform, go.transform);

        // Sent before the temporary model is destroyed, so receivers can read values from it.
        SendMessage("OnCopyValuesFromBuildingModel",go, SendMessageOptions.DontRequireReceiver);

        Destroy(go);

        AnimationEventSender[] sender = gameObject.GetComponentsInChildren<AnimationEventSender>(true);
        foreach(AnimationEventSender anim in sender)
        {
            if(anim.m_root == null)
            {
                anim.m_root = gameObject;
            }
        }

        // Lets components react once the model's children are in place, including after each
        // rebuild from an upgrade.
        SendMessage("OnBuildingModelChanged", SendMessageOptions.DontRequireReceiver);
    }

    public BuildingInstance GetBuildingInstance()
    {
        return m_buildingInstance;
    }

    void OnClick()
    {
        activeBuilding = this;
        ConstructionMapObject.activeConstruction = null;
        BaseMapObject.activeBase = null;

    }

    void OnUpgradeFinished(BuildingInstance instance)
    {
        CreateModel();
    }

    /// <summary>
    /// Hides the object and removes it from the controller's building list. The subscriptions stay
    /// until OnDestroy.
    /// </summary>
    void OnRemovedFromBase(BuildingInstance instance)
    {
        gameObject.SetActive(false);
        BuildingsController.Instance().m_buildings.Remove(this);
    }

    private void OnInitForBattle()
    {
        if(collider == null)
        {
            BoxCollider c = gameObject.AddComponent<BoxCollider>();
            c.size = m_collisionSize;
            c.center = Vector3.up * m_collisionSize.y * 0.5f;
        }

        // Resolves the definition again from the definition ID to get the display name.
        string defId = GetBuildingInstance().m_defID;
        BuildingDefinition def = BuildingStore.Instance().FindBuilding(defId);
        BattleTarget battleTarget = GetComponent<BattleTarget>();
        battleTarget.m_niceName = def.GetNiceName();
        battleTarget.m_armourType = BattleTarget.eArmorType.Building;
        battleTarget.m_type = BattleTarget.Type.Building;

        KillBuildingOnDestroyed killer = gameObject.AddComponent<KillBuildingOnDestroyed>();
        // Links the kill handler to this building through the instance ID.
        killer.m_buildingInstanceId = m_buildingInstance.ID;

        // Runs after the generic setup, so subtype handlers such as AntiTankMapObject's can
        // override the armour and type set above.
        SendMessage("OnInitForBattleSpecialised", SendMessageOptions.DontRequireReceiver);
    }

    private void OnDestroyInBattle()
    {
        GOStateMachine stateMachine = gameObject.GetComponent<GOStateMachine>();
        if(stateMachine)
        {
            stateMachine.SetState("Damaged");
        }
    }

    /// <summary>
    /// Starts at −1, which no clamped ceiling can equal, so the first upgrading frame always writes
    /// the label.
    /// </summary>
    private int m_lastBuildingTime = -1;

    private void Update()
    {
        if(m_timeLabel != null && m_buildingInstance.IsUpgrading())
        {
            // Rounds up, so 12.2 seconds shows as 13. The label text is rebuilt only when this
            // whole-second value changes.
            int buildingTime = Mathf.CeilToInt(Mathf.Max(0.0f, m_buildingInstance.GetUpgradeTimeRemaining()));
            if(buildingTime != m_lastBuildingTime)
            {
                m_timeLabel.text = TimeString.FormatSecondsAsTime(buildingTime);
                m_lastBuildingTime = buildingTime;
            }
        }
    }

    /// <summary>
    /// Uses default SendMessage options, so some component on this object must handle OnCheckState.
    /// </summary>
    void OnRepositionMode()
    {
        if(m_buildingInstance != null)
        {
            SendMessage("OnCheckState");
        }
    }

    /// <summary>
    /// After updating state, notifies every child that the building moved.
    /// </summary>
    void OnPlacedMode()
    {
        if(m_buildingInstance != null)
        {
            SendMessage("OnCheckState");
        }
        GameObjectUtils.SendMessageToChildren(transform,"OnBuildingMoved",true);
    }

    void OnInfoButton()
    {
        BuildingInfoScreen.Show(m_buildingInstance);        
    }
}
