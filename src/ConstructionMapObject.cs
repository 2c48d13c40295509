/*
 * Map object for a construction site, showing a countdown and switching its state machine between
 * Damaged, Neutral, Placed, Active and Finished as the ConstructionInstance changes. Awake adds
 * the collider, placer and plinth helpers and caches the state machine and time label. Init sets
 * the starting state and subscribes to the finished and repaired events. Clicking a site that is
 * still counting down selects it and offers only Finish. Finishing a garrison redistributes tanks
 * across all garrisons.
 */
using System;
using UnityEngine;

public class ConstructionMapObject : MonoBehaviour 
{
    /// <summary>
    /// The state machine and label are cached here because Init and Update both rely on them.
    /// </summary>
    void Awake() 
    {
        if (gameObject.collider == null)
        {
            BoxCollider c = gameObject.AddComponent<BoxCollider>();
            c.size = new Vector3(25.0f,25.0f,25.0f);
            c.center = new Vector3(0.0f,12.0f,0.0f);
        }

        if(gameObject.GetComponent<DraggableBuildingPlacer>() == null)
        {         
            DraggableBuildingPlacer p = gameObject.AddComponent<DraggableBuildingPlacer>();
            p.distanceFromRoad = Tweakables.Instance().buildingDistanceFromRoad;
            p.radiusRoads = Tweakables.Instance().buildingRoadCollisionRadius;
            p.radiusBuildings = Tweakables.Instance().buildingBuildingCollisionRadius;
            p.maxDistanceToSnapToRoad = Tweakables.Instance().buildingMaxDistanceToSnapToRoad;
            p.m_snapToRoad = false;
        }

        m_stateMachine = gameObject.GetComponent<GOStateMachine>();
        m_timeLabel = GameObjectUtils.GetChildComponent<UILabel>(transform,"TimeLabel");

        if(GetComponent<AddPlinthWhenOverWater>() == null)
        {
            gameObject.AddComponent<AddPlinthWhenOverWater>();
        }
    }

    private void OnDestroy()
    {
        m_constructionInstance.finishedEvent -= OnFinished;
        m_constructionInstance.repairedEvent -= OnRepaired;
    }

    public static ConstructionMapObject activeConstruction = null;

    /// <summary>
    /// State priority is Damaged, then Neutral (buildings forced to neutral, or not the local
    /// player), then Active. A new construction is put in Placed just before Active.
    /// </summary>
    public void Init(ConstructionInstance instance, bool newConstruction)
    {
        m_constructionInstance = instance;

        if(m_constructionInstance.IsDamaged())
        {
            m_stateMachine.SetState("Damaged");
        }
        else if(BuildingsController.Instance().IsForcingBuildingsToNeutral() ||
                !m_constructionInstance.IsLocalPlayer())
        {
            m_stateMachine.SetState("Neutral");
        }
        else
        {
            if(newConstruction)
            {
                m_stateMachine.SetState("Placed");
            }
            m_stateMachine.SetState("Active");
        }
        
        m_constructionInstance.finishedEvent += OnFinished;
        m_constructionInstance.repairedEvent += OnRepaired;

        AnimationEventSender[] sender = gameObject.GetComponentsInChildren<AnimationEventSender>(true);
        foreach(AnimationEventSender anim in sender)
        {
            if(anim.m_root == null)
            {
                anim.m_root = gameObject;
            }
        }
    }

    public ConstructionInstance GetConstructionInstance()
    {
        return m_constructionInstance;
    }

    void OnClick()
    {
        // Sites whose time has run out ignore clicks.
        if(m_constructionInstance.GetTimeRemaining() <= 0.0f)
        {
            return;
        }

        activeConstruction = this;
        BuildingMapObject.activeBuilding = null;
        BaseMapObject.activeBase = null;

        // Finish is the only menu item, with no Info or Upgrade.
        ViewBaseScreen.ContextMenuItems items = ViewBaseScreen.ContextMenuItems.Finish;
        FEScreenManager.Instance().FindScreenComponent<ViewBaseScreen>("ViewBase").ShowContextMenu(items);
    }

    void OnFinished(ConstructionInstance instance)
    {
        m_stateMachine.SetState("Finished");

        BuildingDefinition def = BuildingStore.Instance().FindBuilding(m_constructionInstance.m_defID);

        // Only garrisons trigger tank reassignment. Every tracked garrison's UI is then refreshed.
        if(def is GarrisonDefinition)
        {
            PlayerData.GetBaseData().AssignTanksToGarrisons();

            // update other garrisons; as adding one may change the tank distribution
            foreach(GarrisonMapObject garrison in TrackedObject<GarrisonMapObject>.GetInstances())
            {
                garrison.UpdateUI();
            }
        }
    }

    void OnRepaired(ConstructionInstance instance)
    {
        m_stateMachine.SetState("Active");
    }

    /// <summary>
    /// Configures the site as a Construction battle target and ties a kill handler to its instance
    /// ID.
    /// </summary>
    private void OnInitForBattle()
    {
        BattleTarget battleTarget = GetComponent<BattleTarget>();
        battleTarget.m_type = BattleTarget.Type.Construction;
        battleTarget.m_niceName = Localization.Get("TEXT_Construction_Site");

        KillConstructionOnDestroyed killer = gameObject.AddComponent<KillConstructionOnDestroyed>();
        killer.m_buildingInstanceId = GetConstructionInstance().m_instanceID;
    }

    private void OnDestroyInBattle()
    {
        if(m_stateMachine)
        {
            m_stateMachine.SetState("Damaged");
        }
    }

    /// <summary>
    /// The same priority as in Init, minus the Placed step for new sites.
    /// </summary>
    void OnCheckState()
    {
        if(m_constructionInstance.IsDamaged())
        {
            m_stateMachine.SetState("Damaged");
        }
        else if(BuildingsController.Instance().IsForcingBuildingsToNeutral() ||
                !m_constructionInstance.IsLocalPlayer())
        {
            m_stateMachine.SetState("Neutral");
        }
        else
        {
            m_stateMachine.SetState("Active");
        }
    }

    /// <summary>
    /// Rewrites the countdown every frame, clamped to zero and rounded up, so 4.1 seconds shows as
    /// 5.
    /// </summary>
    void Update()
    {
        m_timeLabel.text = TimeString.FormatSecondsAsTime(Mathf.CeilToInt(Mathf.Max(0.0f, m_constructionInstance.GetTimeRemaining())));
    }

    private ConstructionInstance m_constructionInstance;
    private GOStateMachine m_stateMachine;
    private UILabel m_timeLabel;
}
