/*
 * Spawns and tracks the map objects of a base. CreateBase instantiates and places the base prefab,
 * then creates every building and construction in the base's inventory as children of this object.
 * For the local base it also subscribes to inventory callbacks, so constructions started or
 * finished later are spawned too. Buildings are nudged away from the base building when they
 * overlap it, so CreateBase must run before any building or construction is created. DestroyAll
 * unsubscribes, destroys every child and clears the lists, including the static battle-target list
 * filled by AddBattleComponents.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingsController : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every controller and emptied only by DestroyAll; indices from
    /// GetBattleTargetIndex stay valid only until then.
    /// </summary>
    private static List<BattleTarget> m_battleTargets = new List<BattleTarget>();

    /// <summary>
    /// Set in Awake, so the most recently awakened controller wins and Instance returns null before
    /// any Awake.
    /// </summary>
    private static BuildingsController g_instance;
    /// <summary>
    /// Only stored here; children that receive OnCheckState can read it back through
    /// IsForcingBuildingsToNeutral.
    /// </summary>
    private bool m_forceBuildingsToNeutral;
    /// <summary>
    /// Initial capacity of 64; the list grows past that if needed.
    /// </summary>
    public List<BuildingMapObject> m_buildings = new List<BuildingMapObject>(0x40);
    public List<ConstructionMapObject> m_constructions = new List<ConstructionMapObject>(4);
    public BaseMapObject m_base;
    /// <summary>
    /// Records whether CreateBase subscribed to m_buildingInventory's callbacks, so DestroyAll
    /// knows whether to unsubscribe.
    /// </summary>
    private bool m_isLocalBaseBuilt;
    private BuildingInventory m_buildingInventory;
    /// <summary>
    /// The base's placer, used as the reference for overlap checks; it is null until CreateBase
    /// runs, so no building can be placed before then.
    /// </summary>
    private DraggableBuildingPlacer m_baseBuildingDraggable;
    /// <summary>
    /// Stays 1 until CreateBase reads the inventory's model scale, and is passed to every
    /// BuildingMapObject.Init.
    /// </summary>
    private float m_buildingScale = 1f;

    public static BuildingsController Instance()
    {
        return g_instance;
    }

    private void Awake()
    {
        g_instance = this;
    }

    /// <summary>
    /// With sendCheckState false only the flag changes. Otherwise each direct child gets
    /// OnCheckState, and children without a handler are skipped silently because of
    /// DontRequireReceiver.
    /// </summary>
    public void ForceBuildingsToNeutral(bool toggle, bool sendCheckState = true)
    {
        m_forceBuildingsToNeutral = toggle;
        if (sendCheckState)
        {
            // Iterating a Transform visits only its direct children, not grandchildren.
            foreach (Transform child in base.transform)
            {
                child.gameObject.SendMessage("OnCheckState", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public bool IsForcingBuildingsToNeutral()
    {
        return m_forceBuildingsToNeutral;
    }

    /// <summary>
    /// Parenting to this controller is what lets DestroyAll and ForceBuildingsToNeutral reach the
    /// building. The prefab must carry a DraggableBuildingPlacer.
    /// </summary>
    private GameObject InstantiateBuildingAtCoord(GameObject prefab, MapCoord coords)
    {
        Vector3 position = MapUtils.MapToWorldPos(coords);
        GameObject building = UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity) as GameObject;
        building.transform.parent = base.transform;
        OrientateBuildingNotOverlappingBase(building.GetComponent<DraggableBuildingPlacer>(), position);
        return building;
    }

    private void OrientateBuildingNotOverlappingBase(DraggableBuildingPlacer draggable, Vector3 worldPos)
    {
        // The minimum centre distance is the sum of both radii, compared squared to avoid a square
        // root. For example, radii 3 and 5 give 8, so minDistSq is 64 and any offset shorter than
        // 8 units counts as overlapping.
        float minDistSq = draggable.radiusBuildings + m_baseBuildingDraggable.radiusBuildings;
        minDistSq *= minDistSq;
        OrientateBuilding(draggable, worldPos);
        // Position after the first placement, kept only for the warning message.
        Vector3 position = draggable.transform.position;
        Vector3 offsetFromBase = draggable.transform.position - m_baseBuildingDraggable.transform.position;
        if (offsetFromBase.sqrMagnitude < minDistSq)
        {
            // During the search, invalid placement is disabled and a success check rejects spots
            // within the minimum distance of the base. Both are reset afterwards so later dragging
            // behaves as before.
            draggable.allowInvalidPlacement = false;
            draggable.m_optionalSuccessCheck = delegate {
                return (draggable.transform.position - m_baseBuildingDraggable.transform.position).sqrMagnitude >= minDistSq;
            };
            draggable.LookForGoodLocationNearOrigin(worldPos, 10f, 50);
            draggable.allowInvalidPlacement = true;
            draggable.m_optionalSuccessCheck = null;
            Debug.LogWarning(string.Concat(new string[] { draggable.name, " overlaps base building, shifted position from ", position.ToString(), " to ", draggable.transform.position.ToString() }), draggable);
        }
    }

    private void OrientateBuilding(DraggableBuildingPlacer draggable, Vector3 worldPos)
    {
        // Placed mode is set before trying worldPos; the placer may settle somewhere other than
        // worldPos, which is why callers read the transform afterwards.
        draggable.SetPlacedMode();
        draggable.TryToPlaceAtLocation(worldPos);
    }

    public void CreateBuilding(BuildingInstance buildingInstance, bool isNewBuild)
    {
        // The template path comes from the building type. A missing template falls back to a fixed
        // silo prefab so that something still appears.
        GameObject prefab = Resources.Load("Buildings/Templates/" + buildingInstance.m_type) as GameObject;
        if (prefab == null)
        {
            Debug.LogWarning("Cant find Buildings/Templates/" + buildingInstance.m_type);
            prefab = Resources.Load("Buildings/SILO/SILO_OIL_LV0") as GameObject;
        }
        GameObject buildingObject = InstantiateBuildingAtCoord(prefab, buildingInstance.m_coords);
        BuildingMapObject mapObject = buildingObject.GetComponent<BuildingMapObject>();
        // Objects without a BuildingMapObject are still instantiated and parented, but they are
        // not tracked, so GetBuildingWithInstanceID cannot find them.
        if (mapObject != null)
        {
            mapObject.Init(buildingInstance, isNewBuild, m_buildingScale);
            m_buildings.Add(mapObject);
        }
    }

    public void CreateConstruction(ConstructionInstance constructionInstance, bool newConstruction)
    {
        // The prefab name is looked up in BuildingStore by definition ID, not taken from a type
        // string as buildings are.
        string constructionPrefabName = BuildingStore.Instance().GetConstructionPrefabName(constructionInstance.m_defID);
        GameObject prefab = Resources.Load("Buildings/CONSTRUCTION/" + constructionPrefabName) as GameObject;
        Assert.Test(prefab != null, "Couldn't find prefab : " + constructionPrefabName);
        GameObject constructionObject = InstantiateBuildingAtCoord(prefab, constructionInstance.m_coords);
        ConstructionMapObject mapObject = constructionObject.GetComponent<ConstructionMapObject>();
        mapObject.Init(constructionInstance, newConstruction);
        m_constructions.Add(mapObject);
    }

    /// <summary>
    /// The base is placed directly rather than through InstantiateBuildingAtCoord, because the
    /// overlap check needs m_baseBuildingDraggable, which is set here first.
    /// </summary>
    public GameObject CreateBase(BaseData baseData, bool isLocalBase)
    {
        GameObject prefab = Resources.Load("Buildings/Templates/BASE") as GameObject;
        Vector3 position = MapUtils.MapToWorldPos(baseData.GetBaseCoords());
        GameObject baseObject = UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity) as GameObject;
        baseObject.transform.parent = base.transform;
        m_base = baseObject.GetComponent<BaseMapObject>();
        m_base.Init(baseData);
        m_baseBuildingDraggable = baseObject.GetComponent<DraggableBuildingPlacer>();
        // Set before OrientateBuilding so it applies to the base's placement.
        m_baseBuildingDraggable.m_mustFaceForwards = true;
        OrientateBuilding(m_baseBuildingDraggable, position);
        BuildingInventory buildingInventory = baseData.GetBuildingInventory();
        // Read before the loops because CreateBuilding passes the scale to each building's Init.
        m_buildingScale = buildingInventory.GetModelScale();
        foreach (BuildingInstance instance in buildingInventory.m_buildings)
        {
            // Existing inventory items are created with the new-build flag false.
            CreateBuilding(instance, false);
        }
        foreach (ConstructionInstance construction in buildingInventory.m_constructions)
        {
            CreateConstruction(construction, false);
        }
        m_isLocalBaseBuilt = isLocalBase;
        // Only the local base listens for inventory changes; any other base stays as first built.
        if (m_isLocalBaseBuilt)
        {
            m_buildingInventory = buildingInventory;
            m_buildingInventory.startConstructionCallback += new BuildingInventory.StartConstructionDelegate(CreateNewConstruction);
            m_buildingInventory.finishConstructionCallback += new BuildingInventory.FinishConstructionDelegate(FinishConstruction);
        }
        return baseObject;
    }

    /// <summary>
    /// The POI is placed at the world origin with no overlap check, is not stored in m_base, and is
    /// parented under the singleton returned by Instance() rather than under this transform.
    /// </summary>
    public GameObject CreatePOIBase(MapPOI poi)
    {
        GameObject prefab = Resources.Load("Buildings/Templates/POI") as GameObject;
        GameObject poiObject = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
        poiObject.transform.parent = Instance().transform;
        PoiMapObject poiMapObject = poiObject.GetComponent<PoiMapObject>();
        poiMapObject.Init(poi);
        DraggableBuildingPlacer draggable = poiObject.GetComponent<DraggableBuildingPlacer>();
        draggable.m_mustFaceForwards = true;
        OrientateBuilding(draggable, Vector3.zero);
        return poiObject;
    }

    /// <summary>
    /// Unsubscribing with new delegates works because delegate equality compares target and method.
    /// m_base, m_baseBuildingDraggable and m_isLocalBaseBuilt are left as they are.
    /// </summary>
    public void DestroyAll()
    {
        if (m_isLocalBaseBuilt)
        {
            m_buildingInventory.startConstructionCallback -= new BuildingInventory.StartConstructionDelegate(CreateNewConstruction);
            m_buildingInventory.finishConstructionCallback -= new BuildingInventory.FinishConstructionDelegate(FinishConstruction);
        }
        foreach (Transform child in base.transform)
        {
            // Destroy is deferred to the end of the frame, so the children are still present in
            // the hierarchy until then.
            UnityEngine.Object.Destroy(child.gameObject);
        }
        m_buildings.Clear();
        m_constructions.Clear();
        m_battleTargets.Clear();
    }

    /// <summary>
    /// Linear search over the tracked buildings; returns the first match or null.
    /// </summary>
    public BuildingMapObject GetBuildingWithInstanceID(int id)
    {
        foreach (BuildingMapObject building in m_buildings)
        {
            if (building.GetBuildingInstance().ID == id)
            {
                return building;
            }
        }
        return null;
    }

    public ConstructionMapObject GetConstructionWithInstanceID(int id)
    {
        // List.Find returns null when no construction matches.
        return m_constructions.Find(a => a.GetConstructionInstance().m_instanceID == id);
    }

    /// <summary>
    /// Turns a building into a battle target by adding components. OnInitForBattle is sent after
    /// Health, BattleTargetHud and TeamObject are added, but before the team side and radius are
    /// set, so receivers see TeamObject with its defaults.
    /// </summary>
    public static void AddBattleComponents(GameObject go, int radius, int health)
    {
        BattleTarget battleTarget = go.AddComponent<BattleTarget>();
        // AddComponent creates a fresh BattleTarget, which is registered so it gets an index.
        if (!m_battleTargets.Contains(battleTarget))
        {
            m_battleTargets.Add(battleTarget);
        }
        Health healthComponent = go.AddComponent<Health>();
        healthComponent.SetIsBuilding(health);
        go.AddComponent<BattleTargetHud>();
        TeamObject team = go.AddComponent<TeamObject>();
        go.SendMessage("OnInitForBattle", SendMessageOptions.DontRequireReceiver);
        team.SetIsAttackerTeam(false);
        team.radius = radius;
        // If the building animates on click, the same animation is reused for taking damage.
        PlayAnimationOnClick click = go.GetComponent<PlayAnimationOnClick>();
        if (click != null)
        {
            PlayAnimationOnTakeDamage damage = go.AddComponent<PlayAnimationOnTakeDamage>();
            damage.m_animation = click.m_animation;
            damage.m_animationName = click.m_animationName;
        }
        go.AddComponent<CachePointsOnGraph>();
    }

    /// <summary>
    /// IndexOf returns -1 for an unregistered target; GetBattleTarget logs and returns null for
    /// that index or any other out-of-range index.
    /// </summary>
    public static int GetBattleTargetIndex(BattleTarget target)
    {
        return m_battleTargets.IndexOf(target);
    }

    public static BattleTarget GetBattleTarget(int index)
    {
        if ((index >= 0) && (index < m_battleTargets.Count))
        {
            return m_battleTargets[index];
        }
        Debug.LogError("ERROR: no such battle target: " + index);
        return null;
    }

    /// <summary>
    /// Called by the local inventory's finish callback; it only spawns the finished building as
    /// new, and m_constructions is not touched here.
    /// </summary>
    private void FinishConstruction(ConstructionInstance constructionInstance, BuildingInstance buildingInstance)
    {
        CreateBuilding(buildingInstance, true);
    }

    /// <summary>
    /// Called by the local inventory's start callback to spawn the construction as new.
    /// </summary>
    private void CreateNewConstruction(ConstructionInstance constructionInstance)
    {
        CreateConstruction(constructionInstance, true);
    }
}
