/*
 * Places garrison buildings on a grid of survey squares covering min to max in x and z. Squares
 * inside the allowed ring around the world origin get weight 1. Garrisons are then placed
 * nearest-first through each building's DraggableBuildingPlacer, and squares closer than
 * minRadiusBetweenGarrisons to a placed garrison are dropped. GeneratePOIGarrisons drives a run
 * and returns the placed objects, while flags checked in Update trigger a rerun or a grid rebuild.
 */
using UnityEngine;
using System.Collections.Generic;

public class GenerateGarrisons : MonoBehaviour
{
    public bool generateGarrisons = false;
    public Vector3 min;
    public Vector3 max;
    public bool m_regenerateSquares;

    /// <summary>
    /// Grid indexed [x column][z row]; built in Awake and rebuilt only by GenerateSquares.
    /// </summary>
    SurveySquare[][] weighting;

    public int m_garrisonLevel = 0;
    /// <summary>
    /// Cell size used by GenerateSquares and the gizmos. GeneratePOIGarrisons copies
    /// unitWidthGarrisons into it without rebuilding the grid, so a new size takes effect at the
    /// next GenerateSquares.
    /// </summary>
    private float unitWidth = 10.0f;
    public float unitWidthGarrisons = 10.0f;
    public bool alt = true;
    public float buildingRadius = 5.0f;
    public float withinRoadRadius = 10.0f;
    public float minRadiusFromBase = 10.0f;
    public float maxRadiusFromBase = 100.0f;
    public float minRadiusBetweenGarrisons = 50.0f;
    public int numGarrisons = 5;
    /// <summary>
    /// The same list instance is returned by GeneratePOIGarrisons and cleared at the start of each
    /// run.
    /// </summary>
    private List<GameObject> garrisons = new List<GameObject>();
    public Vector3 gizmosOffset = Vector3.up * 20.0f;

    private void Awake()
    {
        GenerateSquares();
    }

    /// <summary>
    /// Cell counts truncate: min.x -100, max.x 105 and unitWidth 10 give 20 columns, centred at
    /// -95, -85 and so on.
    /// </summary>
    private void GenerateSquares()
    {
        Vector3 stepX = Vector3.right * unitWidth;
        Vector3 stepZ = Vector3.forward * unitWidth;

        weighting = new SurveySquare[(int)((max.x - min.x) / unitWidth)][];

        for (int i = 0; i < weighting.Length; i++)
        {
            weighting[i] = new SurveySquare[(int)((max.z - min.z) / unitWidth)];
            for (int j = 0; j < weighting[i].Length; j++)
            {
                weighting[i][j] = new SurveySquare();
                Vector3 pos = min + (i + 0.5f) * stepX + (j + 0.5f) * stepZ;
                weighting[i][j].bounds = new Bounds(pos, Vector3.one * unitWidth);
            }
        }
    }

    void Update()
    {
        if (generateGarrisons)
        {
            // Garrisons from the previous run are destroyed before regenerating, always at level
            // 0.
            generateGarrisons = false;
            foreach (GameObject garrison in garrisons)
            {
                Destroy(garrison);
            }
            GeneratePOIGarrisons(0);
        }

        if (m_regenerateSquares)
        {
            m_regenerateSquares = false;
            GenerateSquares();
        }
    }

    public List<GameObject> GeneratePOIGarrisons()
    {
        return GeneratePOIGarrisons(m_garrisonLevel);
    }
    /// <summary>
    /// Runs map weighting and placement for the given level, logs an error when nothing was placed
    /// and logs the elapsed real time.
    /// </summary>
    public List<GameObject> GeneratePOIGarrisons(int garrisonLevel)
    {
        float time = Time.realtimeSinceStartup;
        unitWidth = unitWidthGarrisons;
        garrisons.Clear();

        GenerateMap();

        MakeGarrisons(garrisonLevel);

        if (garrisons.Count == 0)
        {
            Debug.LogError("Failed to generate any garrisons");
        }

        Debug.Log("Generate Garrisons took " + (Time.realtimeSinceStartup - time));

        return garrisons;
    }

    /// <summary>
    /// Clears the per-run flags, marks squares outside the ring between minRadiusFromBase and
    /// maxRadiusFromBase from the origin, and gives weight 0 to excluded or on-road squares and 1
    /// to the rest.
    /// </summary>
    private void GenerateMap()
    {
        //Reset values
        for (int i = 0; i < weighting.Length; i++)
        {
            for (int j = 0; j < weighting[i].Length; j++)
            {
                SurveySquare curr = weighting[i][j];
                curr.onRoad = false;
                curr.nearRoad = false;
                curr.tooCloseToOtherGarrison = false;
                curr.selected = false;
            }
        }

        //Calculate distances from base
        Vector3 basePosition = Vector3.zero;
        float sqMinRadiusFromBase = minRadiusFromBase * minRadiusFromBase;
        float sqMaxRadiusFromBase = maxRadiusFromBase * maxRadiusFromBase;

        for (int i = 0; i < weighting.Length; i++)
        {
            for (int j = 0; j < weighting[i].Length; j++)
            {
                SurveySquare currSquare = weighting[i][j];
                // Distance is 3D from the origin, so the grid's y contributes. Example: with a
                // ring of 10 to 100, centre (50,0,50) gives 5000, which lies between 100 and
                // 10000, so the square stays eligible.
                float sqDist = (basePosition - currSquare.bounds.center).sqrMagnitude;
                if (sqDist < sqMinRadiusFromBase)
                {
                    // These two flags are set only here and are not cleared by the reset above;
                    // only a fresh grid from GenerateSquares clears them.
                    currSquare.tooCloseToBase = true;
                }
                else if (sqDist > sqMaxRadiusFromBase)
                {
                    currSquare.tooFarFromBase = true;
                }
            }
        }

        for (int i = 0; i < weighting.Length; i++)
        {
            for (int j = 0; j < weighting[i].Length; j++)
            {
                SurveySquare currSquare = weighting[i][j];
                if (currSquare.onRoad)
                {
                    currSquare.weight = 0;
                }
                else if (currSquare.tooCloseToBase || currSquare.tooFarFromBase)
                {
                    currSquare.weight = 0;
                }
                else if (currSquare.nearRoad)
                {
                    currSquare.weight = 1;
                }
                else
                {
                    currSquare.weight = 1;
                }
            }
        }
    }

    /// <summary>
    /// Collects weight-1 squares, then repeatedly creates a garrison and tries squares nearest the
    /// origin first until one placement succeeds. A garrison that fails is destroyed, and the loop
    /// ends because the list is then empty.
    /// </summary>
    private void MakeGarrisons(int garrisonLevel)
    {
        List<SurveySquare> legalBuildingLocations = new List<SurveySquare>();

        for (int i = 0; i < weighting.Length; i++)
        {
            for (int j = 0; j < weighting[i].Length; j++)
            {
                SurveySquare currSquare = weighting[i][j];
                if (currSquare.weight == 1)
                {
                    legalBuildingLocations.Add(currSquare);
                }
            }
        }

        GameObject template = Resources.Load("Buildings/Templates/GARRISON") as GameObject;

        Vector3 baseLocation = Vector3.zero;

        int numGarrisonsRemaining = numGarrisons;

        while (legalBuildingLocations.Count > 0 && numGarrisonsRemaining > 0)
        {
            // Re-sorted on each pass by squared distance to the origin.
            legalBuildingLocations.Sort(delegate(SurveySquare a, SurveySquare b)
                                        {
                                            float aDistToBase = (a.bounds.center - baseLocation).sqrMagnitude;
                                            float bDistToBase = (b.bounds.center - baseLocation).sqrMagnitude;
                                            return aDistToBase.CompareTo(bDistToBase);
                                        });

            Vector3 garrisonPos;
            
            GameObject garrison = CreateGarrisonGameObject(template, garrisonLevel);

            DraggableBuildingPlacer placer = garrison.GetComponent<DraggableBuildingPlacer>();
            // Road snap limit is one unit past withinRoadRadius (10 gives 11). Spacing is enforced
            // by this class instead of the placer's overlap test, and highlighting is off because
            // no placement circle exists.
            placer.maxDistanceToSnapToRoad = withinRoadRadius + 1;
            placer.testForBuildingOverlap = false;
            placer.highlightSuccessResult = false;

            bool successFullPlacement = false;
            do
            {
                // Each tried square is used up whether or not placement works there.
                SurveySquare curr = legalBuildingLocations[0];
                legalBuildingLocations.RemoveAt(0);

                curr.selected = true;
                garrisonPos = curr.bounds.center;
                garrison.transform.position = garrisonPos;
                // Placement may move the garrison off the square centre to snap to a road;
                // garrisonPos stays the centre and is what the spacing check uses.
                placer.TryToPlaceAtLocation(garrisonPos);
                successFullPlacement = placer.IsSuccessfullyPlaced();
            } while(!successFullPlacement && legalBuildingLocations.Count > 0);

            if (successFullPlacement)
            {
                garrisons.Add(garrison);
                numGarrisonsRemaining--;

                if (numGarrisonsRemaining > 0)
                {
                    float minDistSq = minRadiusBetweenGarrisons * minRadiusBetweenGarrisons;
                    // Drops squares within minRadiusBetweenGarrisons of this centre (50 gives a
                    // squared limit of 2500) and records the flag for gizmos; squares that are
                    // kept have it reset to false.
                    legalBuildingLocations.RemoveAll(delegate(SurveySquare square)
                    {
                        bool tooClose = (garrisonPos - square.bounds.center).sqrMagnitude < minDistSq;
                        square.tooCloseToOtherGarrison = tooClose;
                        return tooClose;
                    });
                }
            }
            else
            {
                Object.Destroy(garrison);
            }
        }
    }

    /// <summary>
    /// Instantiates the prefab under BuildingsController and initialises it with a GarrisonInstance
    /// whose definition ID is GARRISON_LV plus the level (level 2 gives GARRISON_LV2). Battle
    /// components are then added using that definition's health.
    /// </summary>
    private static GameObject CreateGarrisonGameObject(GameObject buildingPrefab, int garrisonLevel)
    {
        GameObject garrison = Instantiate(buildingPrefab) as GameObject;
        Vector3 scale = garrison.transform.localScale;

        garrison.transform.parent = BuildingsController.Instance().transform;
        // Reparenting keeps the world scale, so the prefab's local scale is written back.
        garrison.transform.localScale = scale;

        GarrisonInstance instance = new GarrisonInstance(false);
        instance.m_defID = "GARRISON_LV" + garrisonLevel;
        garrison.GetComponent<BuildingMapObject>().Init(instance, false, 1f);
        BuildingDefinition garrisonBuildingDef = BuildingStore.Instance().FindBuilding(instance.m_defID);
        BuildingsController.AddBattleComponents(garrison, 12, garrisonBuildingDef.m_health);

        return garrison;
    }

    /// <summary>
    /// Draws each square as a flat cube raised by gizmosOffset: white for weight 1, red for weight
    /// 0, green once tried, and blue when dropped for spacing, with blue taking precedence.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Vector3 stepX = Vector3.right * unitWidth;
        Vector3 stepZ = Vector3.forward * unitWidth;

        Vector3 size = Vector3.one * unitWidth;
        size.y = 0.01f;

        if (weighting != null)
        {
            for (int i = 0; i < weighting.Length; i++)
            {
                for (int j = 0; j < weighting[i].Length; j++)
                {
                    Vector3 pos = gizmosOffset + min + (i + 0.5f) * stepX + (j + 0.5f) * stepZ;

                    SurveySquare square = weighting[i][j];

                    float weight = square.weight;
                    Gizmos.color = new Color(1, weight, weight, 0.7f);

                    if (square.selected)
                    {
                        Gizmos.color = Color.green;
                    }

                    if (square.tooCloseToOtherGarrison)
                    {
                        Gizmos.color = Color.blue;
                    }

                    Gizmos.DrawCube(pos, size);
                }
            }
        }
    }

    /// <summary>
    /// Per-cell survey data: the cell's bounds, its weight and the flags that decide it.
    /// </summary>
    class SurveySquare
    {
        public float weight;
        public Bounds bounds;
        public bool onRoad = false;
        public bool nearRoad = false;
        public bool tooCloseToBase = false;
        public bool tooFarFromBase = false;
        public bool tooCloseToOtherGarrison = false;
        public bool selected = false;
    }

}
