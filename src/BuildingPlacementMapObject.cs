/*
 * Map object for a building that is still being placed, holding only its definition and a drag
 * placer. Awake adds a default collider and a forward-facing placer when missing. Init then
 * switches the placer into reposition mode: garrisons snap to roads using their own snap distance
 * and may face any way, and all other buildings keep the default settings.
 */
using UnityEngine;

public class BuildingPlacementMapObject : MonoBehaviour 
{
    void Awake() 
    {
        if (gameObject.collider == null)
        {
            BoxCollider c = gameObject.AddComponent<BoxCollider>();
            c.size = new Vector3(25.0f,25.0f,25.0f);
            // A 25-unit cube centred at y 12, so it sits roughly on the ground.
            c.center = new Vector3(0.0f,12.0f,0.0f);
        }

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
    }

    /// <summary>
    /// Expects the placer from Awake. Garrison settings are applied before reposition mode starts.
    /// </summary>
    public void Init(BuildingDefinition buildingDefinition)
    {
        m_buildingDefintion = buildingDefinition;
        DraggableBuildingPlacer placer = gameObject.GetComponent<DraggableBuildingPlacer>();

        if(buildingDefinition is GarrisonDefinition)
        {
            placer.m_snapToRoad = true;
            placer.m_mustFaceForwards = false;
            placer.SetRepositionMode(Tweakables.Instance().garrisonMaxDistanceToSnapToRoad);
        }
        else
        {
            placer.SetRepositionMode();
        }
    }

    public BuildingDefinition GetBuildingDefinition() 
    {
        return m_buildingDefintion;
    }

    private BuildingDefinition m_buildingDefintion;
}
