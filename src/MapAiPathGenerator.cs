/*
 * Builds an AI navigation graph from map way data, chooses spawn points on it and then runs an A*
 * scan. Build, or one of the two BuildWays overloads, walks the ways whose coordinate box overlaps
 * the map bounds. It makes one NavPoint per node through GetOrMakePointForNode and connects
 * consecutive nodes wherever a segment end lies in the visible box. Build also collects water and
 * ground triangles for gizmo drawing. Flag-driven cleanup steps then edit the shared
 * pointDictionary, pointList and spawnPoints state before CreateSpawnPoints spreads spawners by
 * angle around the origin. Build needs SetVectorData and UpdateBounds called first and does not
 * call Clear itself; the BuildWays overloads do.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapAiPathGenerator : MonoBehaviour
{
    /// <summary>
    /// Edge length of the origin-centred cube, scaled by lossyScale.x, that decides which way
    /// segments become nav points and which water triangles are kept. Example: 5.5 at scale 2 gives
    /// a box from -5.5 to 5.5 on each axis.
    /// </summary>
    public float visibleBoundsLength = 5.5f;
    /// <summary>
    /// Edge length of the smaller cube, scaled the same way, used for play-area tests and passed to
    /// NavPointManager's CapPointsToBounds.
    /// </summary>
    public float playAreaBoundsLength = 3.5f;
    private Bounds m_visibleBox;
    private Bounds m_playAreaBox;
    public bool trimOrphanTrees = true;
    public bool includePaths;
    public bool capPointsOutsideBounds = true;
    public bool mergeNearNodes;
    /// <summary>
    /// Distance under which MergeNearNodes collapses a connection; it is compared squared, so 0.1
    /// becomes 0.01.
    /// </summary>
    public float mergeThreshold = 0.1f;
    public bool preventCloseSpawners;
    /// <summary>
    /// Target number of spawners; both placement passes stop as soon as the placed count equals it.
    /// </summary>
    public int desiredSpawnpoints = 5;
    /// <summary>
    /// Degrees; the smaller spacing accepted only on the second pass over points rejected in the
    /// first.
    /// </summary>
    public float minAngleDefinite = 10f;
    /// <summary>
    /// Degrees; the spacing required between spawners on the first pass when preventCloseSpawners
    /// is on.
    /// </summary>
    public float minAnglePreferred = 30f;
    public bool createSpawnPointGameObjects = true;
    public GameObject spawnerPrefab;
    /// <summary>
    /// Node id to NavPoint, so a node shared by several ways becomes a single point with several
    /// connections.
    /// </summary>
    private Dictionary<int, NavPoint> pointDictionary = new Dictionary<int, NavPoint>();
    private List<NavPoint> pointList = new List<NavPoint>();
    /// <summary>
    /// Candidate spawn points. In this class it is only filled from CapPointsToBounds' result, so
    /// with capping off it stays as Clear left it.
    /// </summary>
    private List<NavPoint> spawnPoints = new List<NavPoint>();
    private List<GameObject> spawnPointGameObjects = new List<GameObject>();
    /// <summary>
    /// Set only during the tile overload of BuildWays; GetNodePos checks it before m_poiVectors.
    /// </summary>
    private List<MapTileVectors> m_vectorTiles;
    private PoiVectors m_poiVectors;
    private MapBounds m_bounds;
    private Vector3 m_initialLocalPosition;
    /// <summary>
    /// Flat list in world space; each run of three entries is one triangle.
    /// </summary>
    public List<Vector3> m_waterAreas = new List<Vector3>();
    public List<Vector3> m_groundAreas = new List<Vector3>();
    public List<List<Vector3>> m_coastlines = new List<List<Vector3>>();
    public bool m_buildAstarPathfinding = true;
    public bool m_reconnectGraphAfterCreateSpawnpoints;
    /// <summary>
    /// Spawn points placed by the current CreateSpawnPoints call; WereEnoughSpawnPointsCreated
    /// counts these.
    /// </summary>
    private List<NavPoint> acceptedSpawnPoints = new List<NavPoint>();
    /// <summary>
    /// Points refused by the first-pass spacing check. The second pass retries them with the
    /// smaller angle.
    /// </summary>
    private List<NavPoint> rejectedSpawnPoints = new List<NavPoint>();
    /// <summary>
    /// Set in Awake, so the most recently awakened instance is returned.
    /// </summary>
    private static MapAiPathGenerator g_instance;

    public static MapAiPathGenerator Instance()
    {
        return g_instance;
    }

    private void Awake()
    {
        g_instance = this;
        // Each build restores this position before sizing the boxes, so node world positions are
        // measured from the same origin every time.
        this.m_initialLocalPosition = base.transform.localPosition;
    }

    /// <summary>
    /// Empties all graph and area state and destroys the spawner objects. acceptedSpawnPoints and
    /// rejectedSpawnPoints are left alone; CreateSpawnPoints resets those itself.
    /// </summary>
    public void Clear()
    {
        this.pointDictionary.Clear();
        this.pointList.Clear();
        this.spawnPoints.Clear();
        this.m_waterAreas.Clear();
        this.m_groundAreas.Clear();
        this.m_coastlines.Clear();
        foreach (GameObject spawnPointObject in this.spawnPointGameObjects)
        {
            // DestroyImmediate removes the objects at once, so a rebuild in the same frame does
            // not see them.
            UnityEngine.Object.DestroyImmediate(spawnPointObject);
        }
        this.spawnPointGameObjects.Clear();
        NavPointManager.Instance().Clear();
    }

    public void UpdateBounds(MapBounds bounds)
    {
        this.m_bounds = bounds;
    }

    public void SetVectorData(PoiVectors vectors)
    {
        this.m_poiVectors = vectors;
    }

    /// <summary>
    /// Full build from the vector data set by SetVectorData: roads and paths become nav points,
    /// water polygons and coastlines become triangles, and then cleanup, spawn selection,
    /// connection splitting and an optional scan follow. Old points are not cleared here.
    /// </summary>
    public void Build()
    {
        float startTime = Time.realtimeSinceStartup;
        // Without vector data nothing is built and no scan runs.
        if (this.m_poiVectors == null)
        {
            return;
        }
        if (!this.m_poiVectors.m_cleaned)
        {
            VectorCleaner.CleanWays(this.m_poiVectors, this.m_bounds);
        }
        base.transform.localPosition = this.m_initialLocalPosition;
        // Only the x component of the scale is used, so the boxes stay cubes even under
        // non-uniform scale.
        float scale = base.transform.lossyScale.x;
        this.m_visibleBox = new Bounds(Vector3.zero, Vector3.one * this.visibleBoundsLength * scale);
        this.m_playAreaBox = new Bounds(Vector3.zero, Vector3.one * this.playAreaBoundsLength * scale);
        foreach (KeyValuePair<int, MapWay> pair in this.m_poiVectors.Ways)
        {
            MapWay way = pair.Value;
            // Keeps a way only if its lat/long box overlaps the map bounds. The comparisons are
            // strict, so a way that only touches a bounds edge is skipped.
            if ((way.minCoord.Latitude < this.m_bounds.MaxCoord.Latitude && way.minCoord.Longitude < this.m_bounds.MaxCoord.Longitude) && (way.maxCoord.Latitude > this.m_bounds.MinCoord.Latitude && way.maxCoord.Longitude > this.m_bounds.MinCoord.Longitude))
            {
                // NONE marks a line way. The four road types are always built; any other line type
                // is built only when includePaths is set. The continue statements skip the area
                // handling below.
                if (way.areaFlag == MapWay.eAreaFlag.NONE)
                {
                    switch (way.layeredType)
                    {
                    case MapWay.eLayeredType.MAIN_ROAD:
                    case MapWay.eLayeredType.TRUNK:
                    case MapWay.eLayeredType.TRUNK_LINK:
                    case MapWay.eLayeredType.MINOR_ROAD:
                        this.BuildWay(way.nodes, way.name);
                        continue;
                    }
                    if (this.includePaths)
                    {
                        this.BuildWay(way.nodes, way.name);
                    }
                    continue;
                }
                if (way.areaFlag == MapWay.eAreaFlag.WATER)
                {
                    bool anyNodeVisible = false;
                    // Both arrays stop one short, so the way's last node is never part of the
                    // polygon.
                    Vector2[] points = new Vector2[way.nodes.Count - 1];
                    Vector3[] worldPoints = new Vector3[way.nodes.Count - 1];
                    for (int i = 0; i < (way.nodes.Count - 1); i++)
                    {
                        Vector3 nodePos = this.GetNodePos(way.nodes[i]);
                        // Triangulation runs on the local x/y positions, and the resulting indices
                        // are applied to the world positions in worldPoints. Both arrays must therefore stay
                        // index-aligned.
                        points[i] = new Vector2(nodePos.x, nodePos.y);
                        worldPoints[i] = MapUtils.MapToWorldPos(this.m_poiVectors.Nodes[way.nodes[i]]);
                        // The polygon is triangulated only if at least one of its vertices lies in
                        // the visible box.
                        anyNodeVisible |= this.m_visibleBox.Contains(worldPoints[i]);
                    }
                    if (anyNodeVisible)
                    {
                        // Returns a flat array of index triples into points.
                        int[] triangleIndices = PolygonTriangulator.Triangulate(points, 0);
                        int triangleCount = triangleIndices.Length / 3;
                        for (int j = 0; j < triangleCount; j++)
                        {
                            int firstIndex = j * 3;
                            Vector3 corner1 = worldPoints[triangleIndices[firstIndex]];
                            Vector3 corner2 = worldPoints[triangleIndices[firstIndex + 1]];
                            Vector3 corner3 = worldPoints[triangleIndices[firstIndex + 2]];
                            // Triangles with two identical corners are skipped.
                            if (((corner1 != corner2) && (corner2 != corner3)) && (corner3 != corner1))
                            {
                                Vector3 edge1 = corner2 - corner1;
                                Vector3 edge2 = corner3 - corner2;
                                Vector3 edge3 = corner1 - corner3;
                                Ray ray = new Ray(corner1, edge1);
                                Ray ray2 = new Ray(corner2, edge2);
                                Ray ray3 = new Ray(corner3, edge3);
                                Vector3 centroid = ((corner1 + corner2) + corner3) / 3f;
                                float distance = 0f;
                                // A triangle is kept if an edge ray hits the box within that
                                // edge's length, or if its centroid is inside. Example: an edge
                                // from x=-10 to x=10 meets the 5.5 box at distance 4.5; 4.5² =
                                // 20.25 < 20² = 400, so it counts.
                                bool touchesVisibleBox = (((this.m_visibleBox.IntersectRay(ray, out distance) && ((distance * distance) < edge1.sqrMagnitude)) || (this.m_visibleBox.IntersectRay(ray2, out distance) && ((distance * distance) < edge2.sqrMagnitude))) || (this.m_visibleBox.IntersectRay(ray3, out distance) && ((distance * distance) < edge3.sqrMagnitude))) || this.m_visibleBox.Contains(centroid);
                                if (touchesVisibleBox)
                                {
                                    this.m_waterAreas.Add(corner1);
                                    this.m_waterAreas.Add(corner2);
                                    this.m_waterAreas.Add(corner3);
                                }
                            }
                        }
                    }
                }
            }
        }
        // Coastline ground triangles are added after all ways are processed.
        this.BuildSeaSurface();
        // Tidy-up runs after every BuildWay call has had the chance to flag zero-length
        // connections. In this method merge and cap run before the first trim; BuildWays trims
        // first and again after capping.
        NavPointManager.Instance().TidyUpBadConnections();
        if (this.mergeNearNodes)
        {
            this.MergeNearNodes();
        }
        if (this.capPointsOutsideBounds)
        {
            this.CapPointsToBounds();
        }
        if (this.trimOrphanTrees)
        {
            this.TrimOrphanTrees();
        }
        this.CreateSpawnPoints();
        // With this flag set, the graph is reconnected after spawners are chosen and orphans are
        // trimmed again, so the spawner choice does not see the reconnected graph.
        if (this.m_reconnectGraphAfterCreateSpawnpoints)
        {
            NavPointManager.Instance().ReconnectGraph();
            this.TrimOrphanTrees();
        }
        // Uses AstarPath.active's maxNearestNodeDistance as the split length. This runs even when
        // the scan below is switched off, so AstarPath.active must exist.
        NavPointManager.Instance().SplitLongConnections(AstarPath.active.maxNearestNodeDistance);
        if (this.m_buildAstarPathfinding)
        {
            AstarPath.active.Scan();
        }
        // realtimeSinceStartup is in seconds, so this logs the build time in seconds.
        DebugUtils.LogDan("Finished building AI " + (Time.realtimeSinceStartup - startTime));
    }

    /// <summary>
    /// Runs the coastline processor in LAND mode over the map's world rectangle. Each accepted
    /// coastline polygon is triangulated, moved into world space by TileManager's transform, stored
    /// as a ring in m_coastlines and as triangles in m_groundAreas.
    /// </summary>
    private void BuildSeaSurface()
    {
        CoastlineProcessor processor = new CoastlineProcessor(this.m_poiVectors, CoastlineProcessor.eBuildMode.LAND);
        // Centre plus or minus half the size; only x and y go into the 2D bounds.
        Vector3 worldMin = this.m_bounds.WorldCentre - (this.m_bounds.WorldSize * 0.5f);
        Vector3 worldMax = this.m_bounds.WorldCentre + (this.m_bounds.WorldSize * 0.5f);
        Bounds2d processingBounds = new Bounds2d(worldMin.x, worldMin.y, worldMax.x, worldMax.y);
        processor.SetProcessingBounds(processingBounds);
        processor.Process();
        int coastlineCount = 0;
        CoastlinesProcessed coastlinesProcessed = processor.CoastlinesProcessed;
        if (coastlinesProcessed.CoastlinesToRender.Count > 0)
        {
            for (int i = 0; i < coastlinesProcessed.CoastlinesToRender.Count; i++)
            {
                // Only coastlines that processingBounds.IsInside accepts for their whole point
                // list are used.
                if (processingBounds.IsInside(coastlinesProcessed.CoastlinesToRender[i].Points))
                {
                    Vector2[] points = coastlinesProcessed.CoastlinesToRender[i].Points.ToArray();
                    int[] triangleIndices = PolygonTriangulator.Triangulate(points, 0);
                    // coastline is filled in the same order as points, so the triangle indices
                    // computed on points select the matching world positions.
                    List<Vector3> coastline = new List<Vector3>(points.Length);
                    for (int j = 0; j < points.Length; j++)
                    {
                        coastline.Add(TileManager.Instance().transform.TransformPoint(points[j]));
                    }
                    this.m_coastlines.Add(coastline);
                    int triangleCount = triangleIndices.Length / 3;
                    for (int k = 0; k < triangleCount; k++)
                    {
                        int index = k * 3;
                        this.m_groundAreas.Add(coastline[triangleIndices[index]]);
                        this.m_groundAreas.Add(coastline[triangleIndices[index + 1]]);
                        this.m_groundAreas.Add(coastline[triangleIndices[index + 2]]);
                    }
                    coastlineCount++;
                }
            }
        }
        // With no coastline, two triangles covering the visible box's x/z footprint at y=0 stand
        // in as ground: (min,min)-(min,max)-(max,min) and (max,max)-(max,min)-(min,max).
        if (coastlineCount == 0)
        {
            this.m_groundAreas.Add(new Vector3(this.m_visibleBox.min.x, 0f, this.m_visibleBox.min.z));
            this.m_groundAreas.Add(new Vector3(this.m_visibleBox.min.x, 0f, this.m_visibleBox.max.z));
            this.m_groundAreas.Add(new Vector3(this.m_visibleBox.max.x, 0f, this.m_visibleBox.min.z));
            this.m_groundAreas.Add(new Vector3(this.m_visibleBox.max.x, 0f, this.m_visibleBox.max.z));
            this.m_groundAreas.Add(new Vector3(this.m_visibleBox.max.x, 0f, this.m_visibleBox.min.z));
            this.m_groundAreas.Add(new Vector3(this.m_visibleBox.min.x, 0f, this.m_visibleBox.max.z));
        }
    }

    /// <summary>
    /// Builds only line ways from one vector set, with no water or coastline areas, then cleans up,
    /// picks spawners and always scans.
    /// </summary>
    public void BuildWays(PoiVectors poiVectors, MapBounds bounds)
    {
        base.transform.localPosition = this.m_initialLocalPosition;
        float scale = base.transform.lossyScale.x;
        this.m_visibleBox = new Bounds(Vector3.zero, Vector3.one * this.visibleBoundsLength * scale);
        this.m_playAreaBox = new Bounds(Vector3.zero, Vector3.one * this.playAreaBoundsLength * scale);
        // Clear runs after the boxes are sized, and it also empties NavPointManager, so the graph
        // starts empty.
        this.Clear();
        this.m_poiVectors = poiVectors;
        foreach (KeyValuePair<int, MapWay> pair in this.m_poiVectors.Ways)
        {
            MapWay way = pair.Value;
            if (((way.minCoord.Latitude < bounds.MaxCoord.Latitude) && (way.minCoord.Longitude < bounds.MaxCoord.Longitude)) && ((way.maxCoord.Latitude > bounds.MinCoord.Latitude) && (way.maxCoord.Longitude > bounds.MinCoord.Longitude)) && (way.areaFlag == MapWay.eAreaFlag.NONE))
            {
                switch (way.layeredType)
                {
                    case MapWay.eLayeredType.MAIN_ROAD:
                    case MapWay.eLayeredType.TRUNK:
                    case MapWay.eLayeredType.TRUNK_LINK:
                    case MapWay.eLayeredType.MINOR_ROAD:
                        this.BuildWay(way.nodes, way.name);
                        break;

                    default:
                        if (this.includePaths)
                        {
                            this.BuildWay(way.nodes, way.name);
                        }
                        break;
                }
            }
        }
        // Trim runs again after capping because CapPointsToBounds replaces spawnPoints; the second
        // trim filters that new list too.
        NavPointManager.Instance().TidyUpBadConnections();
        if (this.trimOrphanTrees)
        {
            this.TrimOrphanTrees();
        }
        if (this.mergeNearNodes)
        {
            this.MergeNearNodes();
        }
        if (this.capPointsOutsideBounds)
        {
            this.CapPointsToBounds();
            if (this.trimOrphanTrees)
            {
                this.TrimOrphanTrees();
            }
        }
        this.CreateSpawnPoints();
        // Resetting this means a later Build returns early until SetVectorData is called again.
        this.m_poiVectors = null;
        // This scan ignores m_buildAstarPathfinding, and no connections are split first.
        AstarPath.active.Scan();
    }

    /// <summary>
    /// Same steps as the overload above, but over several tiles. GetNodePos searches the tiles in
    /// order, while GetOrMakePointForNode still uses m_poiVectors for its play-area test if one is
    /// set.
    /// </summary>
    public void BuildWays(List<MapTileVectors> vectorTiles, MapBounds bounds)
    {
        base.transform.localPosition = this.m_initialLocalPosition;
        float scale = base.transform.lossyScale.x;
        this.m_visibleBox = new Bounds(Vector3.zero, Vector3.one * this.visibleBoundsLength * scale);
        this.m_playAreaBox = new Bounds(Vector3.zero, Vector3.one * this.playAreaBoundsLength * scale);
        this.Clear();
        this.m_vectorTiles = vectorTiles;
        foreach (MapTileVectors vectors in this.m_vectorTiles)
        {
            foreach (KeyValuePair<int, MapWay> pair in vectors.Ways)
            {
                if (((pair.Value.minCoord.Latitude < bounds.MaxCoord.Latitude) && (pair.Value.minCoord.Longitude < bounds.MaxCoord.Longitude)) && ((pair.Value.maxCoord.Latitude > bounds.MinCoord.Latitude) && (pair.Value.maxCoord.Longitude > bounds.MinCoord.Longitude)) && (pair.Value.areaFlag == MapWay.eAreaFlag.NONE))
                {
                    switch (pair.Value.layeredType)
                    {
                        case MapWay.eLayeredType.MAIN_ROAD:
                        case MapWay.eLayeredType.TRUNK:
                        case MapWay.eLayeredType.TRUNK_LINK:
                        case MapWay.eLayeredType.MINOR_ROAD:
                            this.BuildWay(pair.Value.nodes, pair.Value.name);
                            break;

                        default:
                            if (this.includePaths)
                            {
                                this.BuildWay(pair.Value.nodes, pair.Value.name);
                            }
                            break;
                    }
                }
            }
        }
        NavPointManager.Instance().TidyUpBadConnections();
        if (this.trimOrphanTrees)
        {
            this.TrimOrphanTrees();
        }
        if (this.mergeNearNodes)
        {
            this.MergeNearNodes();
        }
        if (this.capPointsOutsideBounds)
        {
            this.CapPointsToBounds();
            if (this.trimOrphanTrees)
            {
                this.TrimOrphanTrees();
            }
        }
        this.CreateSpawnPoints();
        // With the tiles cleared, GetNodePos falls back to m_poiVectors.
        this.m_vectorTiles = null;
        AstarPath.active.Scan();
    }

    /// <summary>
    /// Picks spawners by angular spread around the local origin. It sorts candidates by angle,
    /// scores each by the gaps to its two neighbours, tries the most isolated first with
    /// minAnglePreferred, and then, if short, retries rejects with minAngleDefinite.
    /// </summary>
    private void CreateSpawnPoints()
    {
        this.acceptedSpawnPoints.Clear();
        this.rejectedSpawnPoints.Clear();
        foreach (NavPoint point in this.spawnPoints)
        {
            // Converts atan2 of local x/y from radians to degrees, giving a range of -180 to 180.
            point.angle = 57.29578f * Mathf.Atan2(point.transform.localPosition.y, point.transform.localPosition.x);
        }
        this.spawnPoints.Sort(delegate (NavPoint a, NavPoint b) {
            return (!(a.angle < b.angle)) ? 1 : -1;
        });
        int count = this.spawnPoints.Count;
        // angleToNext is the sum of the gaps to the previous and next points, wrapping around the
        // circle. Example: for angles -170, 0 and 90, the point at 0 scores 170+90 = 260 and the
        // point at 90 scores 90+100 = 190. A single point scores 0 because it is its own
        // neighbour.
        for (int i = 0; i < count; i++)
        {
            NavPoint previous = (i <= 0) ? this.spawnPoints[count - 1] : this.spawnPoints[i - 1];
            NavPoint spawnPoint = this.spawnPoints[i];
            spawnPoint.angleToNext = Mathf.Abs(Mathf.DeltaAngle(previous.angle, spawnPoint.angle));
            NavPoint next = (i >= (count - 1)) ? this.spawnPoints[0] : this.spawnPoints[i + 1];
            spawnPoint.angleToNext += Mathf.Abs(Mathf.DeltaAngle(spawnPoint.angle, next.angle));
        }
        // Descending order, so the most isolated candidates are tried first.
        this.spawnPoints.Sort(delegate (NavPoint a, NavPoint b) {
            return (!(a.angleToNext > b.angleToNext)) ? 1 : -1;
        });
        int placedCount = 0;
        for (int j = 0; j < count; j++)
        {
            NavPoint potentialSpawnPoint = this.spawnPoints[j];
            if (this.preventCloseSpawners && this.IsTooCloseToExistingSpawners(potentialSpawnPoint, this.minAnglePreferred))
            {
                continue;
            }
            this.CreateSpawnerAtNavPoint(potentialSpawnPoint);
            placedCount++;
            // If desiredSpawnpoints is zero or less, the equality never holds and every candidate
            // that passes the check is placed.
            if (placedCount == this.desiredSpawnpoints)
            {
                break;
            }
        }
        if ((placedCount < this.desiredSpawnpoints) && this.preventCloseSpawners)
        {
            DebugUtils.LogDan(string.Format("{0} spawners placed upon preferred distance. Looking through rejected spawners", placedCount));
            // The count is read before the loop, so points re-added to the list by failed checks
            // during this pass are not visited again.
            int rejectedCount = this.rejectedSpawnPoints.Count;
            for (int k = 0; k < rejectedCount; k++)
            {
                NavPoint rejectedPoint = this.rejectedSpawnPoints[k];
                if (this.IsTooCloseToExistingSpawners(rejectedPoint, this.minAngleDefinite))
                {
                    continue;
                }
                this.CreateSpawnerAtNavPoint(rejectedPoint);
                placedCount++;
                if (placedCount == this.desiredSpawnpoints)
                {
                    break;
                }
            }
        }
        DebugUtils.LogDan(string.Format("{0} spawners placed", placedCount));
    }

    public bool WereEnoughSpawnPointsCreated()
    {
        // Only points accepted by the latest CreateSpawnPoints call are counted.
        return (this.acceptedSpawnPoints.Count >= this.desiredSpawnpoints);
    }

    /// <summary>
    /// Returns true when any accepted spawner lies within minAngle on the circle, and records the
    /// candidate as rejected in that case. Example: angles 175 and -178 differ by 7 through
    /// DeltaAngle, so they are too close for a 10-degree limit.
    /// </summary>
    private bool IsTooCloseToExistingSpawners(NavPoint potentialSpawnPoint, float minAngle)
    {
        foreach (NavPoint point in this.acceptedSpawnPoints)
        {
            if (Mathf.Abs(Mathf.DeltaAngle(point.angle, potentialSpawnPoint.angle)) < minAngle)
            {
                this.rejectedSpawnPoints.Add(potentialSpawnPoint);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The point is accepted even when no object is created. Created objects are tracked so Clear
    /// can destroy them.
    /// </summary>
    private void CreateSpawnerAtNavPoint(NavPoint potentialSpawnPoint)
    {
        this.acceptedSpawnPoints.Add(potentialSpawnPoint);
        if (this.createSpawnPointGameObjects)
        {
            GameObject spawner;
            if (this.spawnerPrefab)
            {
                spawner = UnityEngine.Object.Instantiate(this.spawnerPrefab) as GameObject;
            }
            else
            {
                spawner = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                spawner.transform.localScale = Vector3.one * 0.2f;
                spawner.GetComponent<Renderer>().material.color = Color.red;
            }
            // The spawner sits at the nav point's origin; LookRotation(up, back) turns its local
            // forward to the parent's up axis.
            spawner.transform.parent = potentialSpawnPoint.transform;
            spawner.transform.localRotation = Quaternion.LookRotation(Vector3.up, Vector3.back);
            spawner.transform.localPosition = Vector3.zero;
            this.spawnPointGameObjects.Add(spawner);
        }
    }

    /// <summary>
    /// The points NavPointManager keeps inside the play area become the spawn candidates and are
    /// appended to pointList. RemoveAll then drops null entries, which under Unity's equality also
    /// include destroyed objects.
    /// </summary>
    private void CapPointsToBounds()
    {
        this.spawnPoints = NavPointManager.Instance().CapPointsToBounds(this.m_playAreaBox);
        this.pointList.AddRange(this.spawnPoints);
        this.pointList.RemoveAll(point => point == null);
    }

    /// <summary>
    /// For each connection shorter than mergeThreshold, the neighbour is detached. Its other links
    /// are moved onto this point with their street names, unless already connected, and then the
    /// neighbour is destroyed. Example: a 0.05 offset has squared length 0.0025 &lt; 0.01, so it
    /// merges.
    /// </summary>
    private void MergeNearNodes()
    {
        Debug.LogError("MergeNearNodes is broken. Needs to be moved to NavPointManager");
        float mergeThresholdSq = this.mergeThreshold * this.mergeThreshold;
        foreach (NavPoint point in this.pointList)
        {
            if (!(point == null))
            {
                for (int i = 0; i < point.connections.Length; i++)
                {
                    NavPoint neighbour = point.connections[i];
                    Vector3 offset = neighbour.transform.position - point.transform.position;
                    if ((offset == Vector3.zero) || (offset.sqrMagnitude < mergeThresholdSq))
                    {
                        DebugUtils.LogDan(string.Concat(new object[] { "0 length connection between ", point.gameObject.name, " and ", neighbour.gameObject.name }));
                        neighbour.RemoveConnection(point);
                        point.RemoveConnection(neighbour);
                        for (int j = 0; j < neighbour.connections.Length; j++)
                        {
                            NavPoint farNeighbour = neighbour.connections[j];
                            string streetName = farNeighbour.GetStreetName(neighbour);
                            farNeighbour.RemoveConnection(neighbour);
                            if (!point.IsConnectedTo(farNeighbour))
                            {
                                point.AddConnection(farNeighbour, streetName);
                                farNeighbour.AddConnection(point, streetName);
                            }
                        }
                        UnityEngine.Object.DestroyImmediate(neighbour.gameObject);
                        // Steps back so the same index is checked again after the connection that
                        // was there has been removed.
                        i--;
                    }
                }
            }
        }
    }

    /// <summary>
    /// NavPointManager finds the orphans, and they are dropped from pointList and spawnPoints.
    /// pointDictionary keeps them, so a later BuildWay for the same node id reuses the orphan
    /// point.
    /// </summary>
    private void TrimOrphanTrees()
    {
        NavPointManager.Instance().IdentifyOrphans();
        NavPoint[] orphanPoints = NavPointManager.Instance().GetOrphanPoints();
        foreach (NavPoint point in orphanPoints)
        {
            this.pointList.Remove(point);
            this.spawnPoints.Remove(point);
        }
    }

    /// <summary>
    /// Returns the cached point for a node, or creates one named after the node id, placed at its
    /// local map position under this transform and marked with its play-area status.
    /// </summary>
    private NavPoint GetOrMakePointForNode(int node)
    {
        if (this.pointDictionary.ContainsKey(node))
        {
            return this.pointDictionary[node];
        }
        Vector3 nodePos = this.GetNodePos(node);
        // Uses the vector data's own play-area test when present; otherwise the box test runs on
        // the world position from TransformPoint.
        bool inPlayArea = (this.m_poiVectors != null) ? this.m_poiVectors.IsNodeInsidePlayArea(node) : this.m_playAreaBox.Contains(base.transform.TransformPoint(nodePos));
        NavPoint point = NavPointManager.Instance().CreateNavPoint(node.ToString());
        point.transform.parent = base.transform;
        point.transform.localRotation = Quaternion.identity;
        point.transform.localPosition = nodePos;
        point.transform.localScale = Vector3.one;
        point.m_inPlayArea = inPlayArea;
        this.pointDictionary.Add(node, point);
        this.pointList.Add(point);
        return point;
    }

    /// <summary>
    /// Connects each consecutive node pair when either end lies in the visible box in world space;
    /// a segment that crosses the box with both ends outside is skipped. IsConnectedTo keeps a
    /// segment shared by two ways from being linked twice, so the first street name stays. Ways
    /// with fewer than two nodes add nothing.
    /// </summary>
    private void BuildWay(List<int> nodes, string streetName)
    {
        for (int i = 0; i < (nodes.Count - 1); i++)
        {
            Vector3 startPos = this.GetNodePos(nodes[i]);
            Vector3 endPos = this.GetNodePos(nodes[i + 1]);
            startPos = base.transform.TransformPoint(startPos);
            endPos = base.transform.TransformPoint(endPos);
            if (this.m_visibleBox.Contains(startPos) || this.m_visibleBox.Contains(endPos))
            {
                NavPoint startPoint = this.GetOrMakePointForNode(nodes[i]);
                NavPoint endPoint = this.GetOrMakePointForNode(nodes[i + 1]);
                if (!startPoint.IsConnectedTo(endPoint))
                {
                    NavPointManager.Connection connection = NavPointManager.Instance().Connect(startPoint, endPoint, streetName);
                    // Two nodes at the same position give a zero-length link, flagged so that
                    // TidyUpBadConnections, called after the ways are built, can deal with it.
                    if (startPos == endPos)
                    {
                        NavPointManager.Instance().FlagBadConnection(connection);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Looks up a node's local position: the first tile that holds the id wins, otherwise
    /// m_poiVectors is used. If neither source is set, or no tile holds the id, it returns the
    /// origin.
    /// </summary>
    private Vector3 GetNodePos(int nodeID)
    {
        if (this.m_vectorTiles != null)
        {
            foreach (MapTileVectors vectors in this.m_vectorTiles)
            {
                if (vectors.Nodes.ContainsKey(nodeID))
                {
                    return MapUtils.MapToLocalPos(vectors.Nodes[nodeID]);
                }
            }
        }
        else if (this.m_poiVectors != null)
        {
            return MapUtils.MapToLocalPos(this.m_poiVectors.Nodes[nodeID]);
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Draws the visible box as a flat red outline 0.05 high, water triangles in cyan and ground
    /// triangles in green. Integer division ignores any leftover entries that do not form a full
    /// triangle.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Vector3 size = this.m_visibleBox.size;
        size.y = 0.05f;
        Gizmos.DrawWireCube(this.m_visibleBox.center, size);
        Gizmos.color = Color.cyan;
        int waterTriangleCount = this.m_waterAreas.Count / 3;
        for (int i = 0; i < waterTriangleCount; i++)
        {
            int firstIndex = i * 3;
            Gizmos.DrawLine(this.m_waterAreas[firstIndex], this.m_waterAreas[firstIndex + 1]);
            Gizmos.DrawLine(this.m_waterAreas[firstIndex + 1], this.m_waterAreas[firstIndex + 2]);
            Gizmos.DrawLine(this.m_waterAreas[firstIndex + 2], this.m_waterAreas[firstIndex]);
        }
        Gizmos.color = Color.green;
        int groundTriangleCount = this.m_groundAreas.Count / 3;
        for (int j = 0; j < groundTriangleCount; j++)
        {
            int firstIndex = j * 3;
            Gizmos.DrawLine(this.m_groundAreas[firstIndex], this.m_groundAreas[firstIndex + 1]);
            Gizmos.DrawLine(this.m_groundAreas[firstIndex + 1], this.m_groundAreas[firstIndex + 2]);
            Gizmos.DrawLine(this.m_groundAreas[firstIndex + 2], this.m_groundAreas[firstIndex]);
        }
    }
}
