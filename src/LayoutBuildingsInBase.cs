/*
 * Lays out the base buildings automatically when m_run is set, for example from the inspector.
 * Update clears the flag and starts the Run coroutine once. Run parks the movable buildings far
 * away, places them from smallest to largest near the origin one per frame, and can submit each
 * new position to the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LayoutBuildingsInBase : MonoBehaviour {

    public bool m_run = false;
    public bool m_setOnServer = false;

    void Update()
    {
        if (!m_run)
            return;

        // Clearing the flag first means one request starts one coroutine.
        m_run = false;

        StartCoroutine(Run());
    }

    IEnumerator Run()
    {
        var buildings = new List<DraggableBuildingPlacer>(TrackedObject<DraggableBuildingPlacer>.GetInstances());
        // Objects that carry a BaseMapObject are left where they are.
        buildings.RemoveAll((a) => { return a.GetComponent<BaseMapObject>() != null; });

        foreach (var building in buildings)
        {
            // Parks each building at the same far point before the search, so each starts out of
            // the area near the origin.
            building.transform.position = new Vector3(1000.0f, 0.0f, 1000.0f);
        }

        // Sorted by radiusBuildings in ascending order, so smaller buildings are placed first.
        buildings.Sort((a, b) => { return a.radiusBuildings.CompareTo(b.radiusBuildings); });

        SetBuildingPositionLogic logic = null;

        foreach (var building in buildings)
        {
            building.SetRepositionMode();

            bool foundLocation  = building.LookForGoodLocationNearOrigin(Vector3.zero, 5.0f, 100);
            if (foundLocation)
            {
                if (m_setOnServer)
                {
                    // The submitted position is offset forward by a tenth of radiusRoads before it
                    // is converted to latitude and longitude.
                    var worldPos    = building.transform.position + (building.transform.forward * building.radiusRoads * 0.1f);
                    var coords      = MapUtils.WorldToMapPos(worldPos);

                    logic = new SetBuildingPositionLogic(building.GetComponent<BuildingMapObject>().GetBuildingInstance(), coords.Latitude, coords.Longitude);
                    logic.Submit(null);
                }
            }
            else
            { 
                Assert.Test( false, "Unable to place " + building.name, building );
            }

            // Runs whether or not a location was found, so an unplaced building still leaves
            // reposition mode.
            building.SetPlacedMode();

            yield return 0;
        }

        // Only the last submitted logic, if any, is shown in the busy dialog.
        if (logic != null)
        {
            BusyTransactionDialog.Show(logic, null);
        }
    }
}
