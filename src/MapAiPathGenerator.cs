using System;
using System.Collections.Generic;
using UnityEngine;

public class MapAiPathGenerator : MonoBehaviour
{
    public float visibleBoundsLength = 5.5f;
    public float playAreaBoundsLength = 3.5f;
    private Bounds m_visibleBox;
    private Bounds m_playAreaBox;
    public bool trimOrphanTrees = true;
    public bool includePaths;
    public bool capPointsOutsideBounds = true;
    public bool mergeNearNodes;
    public float mergeThreshold = 0.1f;
    public bool preventCloseSpawners;
    public int desiredSpawnpoints = 5;
    public float minAngleDefinite = 10f;
    public float minAnglePreferred = 30f;
    public bool createSpawnPointGameObjects = true;
    public GameObject spawnerPrefab;
    private Dictionary<int, NavPoint> pointDictionary = new Dictionary<int, NavPoint>();
    private List<NavPoint> pointList = new List<NavPoint>();
    private List<NavPoint> spawnPoints = new List<NavPoint>();
    private List<GameObject> spawnPointGameObjects = new List<GameObject>();
    private List<MapTileVectors> m_vectorTiles;
    private PoiVectors m_poiVectors;
    private MapBounds m_bounds;
    private Vector3 m_initialLocalPosition;
    public List<Vector3> m_waterAreas = new List<Vector3>();
    public List<Vector3> m_groundAreas = new List<Vector3>();
    public List<List<Vector3>> m_coastlines = new List<List<Vector3>>();
    public bool m_buildAstarPathfinding = true;
    public bool m_reconnectGraphAfterCreateSpawnpoints;
    private List<NavPoint> acceptedSpawnPoints = new List<NavPoint>();
    private List<NavPoint> rejectedSpawnPoints = new List<NavPoint>();
    private static MapAiPathGenerator g_instance;

    public static MapAiPathGenerator Instance()
    {
        return g_instance;
    }

    private void Awake()
    {
        // Whichever instance awakes last becomes the global instance.
        g_instance = this;
        this.m_initialLocalPosition = base.transform.localPosition;
    }

    public void Clear()
    {
        this.pointDictionary.Clear();
        this.pointList.Clear();
        this.spawnPoints.Clear();
        this.m_waterAreas.Clear();
        this.m_groundAreas.Clear();
        this.m_coastlines.Clear();
        foreach (GameObject go2 in this.spawnPointGameObjects)
        {
            // Uses DestroyImmediate, so clearing also works outside play mode.
            UnityEngine.Object.DestroyImmediate(go2);
        }
        this.spawnPointGameObjects.Clear();
        // Also resets the shared manager, so every NavPoint, not just the ones listed here, is
        // discarded.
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

    public void Build()
    {
        float realtimeSinceStartup = Time.realtimeSinceStartup;
        if (this.m_poiVectors == null)
        {
            return;
        }
        if (!this.m_poiVectors.m_cleaned)
        {
            VectorCleaner.CleanWays(this.m_poiVectors, this.m_bounds);
        }
        // Resets the position first so that the boxes below and TransformPoint in BuildWay use the
        // initial placement.
        base.transform.localPosition = this.m_initialLocalPosition;
        float num2 = base.transform.lossyScale.x;
        // Both boxes are centred on the world origin and scaled by the x component of lossy scale.
        // With length 5.5 and scale 2, each side is 11 units.
        this.m_visibleBox = new Bounds(Vector3.zero, Vector3.one * this.visibleBoundsLength * num2);
        this.m_playAreaBox = new Bounds(Vector3.zero, Vector3.one * this.playAreaBoundsLength * num2);
        foreach (KeyValuePair<int, MapWay> pair in this.m_poiVectors.Ways)
        {
            MapWay way = pair.Value;
            // Strict overlap test between the way's lat/long extent and the map bounds. A way that
            // only touches an edge is skipped.
            if ((way.minCoord.Latitude < this.m_bounds.MaxCoord.Latitude && way.minCoord.Longitude < this.m_bounds.MaxCoord.Longitude) && (way.maxCoord.Latitude > this.m_bounds.MinCoord.Latitude && way.maxCoord.Longitude > this.m_bounds.MinCoord.Longitude))
            {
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
                    bool flag = false;
                    // The last node is left out, on the assumption that a water way is a closed
                    // ring whose last node repeats the first.
                    Vector2[] points = new Vector2[way.nodes.Count - 1];
                    Vector3[] v = new Vector3[way.nodes.Count - 1];
                    for (int i = 0; i < (way.nodes.Count - 1); i++)
                    {
                        Vector3 nodePos = this.GetNodePos(way.nodes[i]);
                        // Triangulation runs on the local x/y positions, and the resulting indices
                        // are applied to the world positions in v. Both arrays must therefore stay
                        // index-aligned.
                        points[i] = new Vector2(nodePos.x, nodePos.y);
                        v[i] = MapUtils.MapToWorldPos(this.m_poiVectors.Nodes[way.nodes[i]]);
                        flag |= this.m_visibleBox.Contains(v[i]);
                    }
                    if (flag)
                    {
                        int[] numArray = PolygonTriangulator.Triangulate(points, 0);
                        int num4 = numArray.Length / 3;
                        for (int j = 0; j < num4; j++)
                        {
                            int num5 = j * 3;
                            Vector3 origin = v[numArray[num5]];
                            Vector3 lhs = v[numArray[num5 + 1]];
                            Vector3 vector5 = v[numArray[num5 + 2]];
                            // Skips degenerate triangles, where two corners coincide and the
                            // triangle has no area.
                            if (((origin != lhs) && (lhs != vector5)) && (vector5 != origin))
                            {
                                Vector3 direction = lhs - origin;
                                Vector3 vector7 = vector5 - lhs;
                                Vector3 vector8 = origin - vector5;
                                Ray ray = new Ray(origin, direction);
                                Ray ray2 = new Ray(lhs, vector7);
                                Ray ray3 = new Ray(vector5, vector8);
                                Vector3 p = ((origin + lhs) + vector5) / 3f;
                                float distance = 0f;
                                // A triangle is kept if any edge reaches the visible box within
                                // the edge's own length (the squared hit distance is compared with
                                // the squared edge length), or if its centroid is inside the box.
                                // The centroid test catches a triangle large enough to enclose the
                                // box with no edge touching it.
                                bool flag2 = (((this.m_visibleBox.IntersectRay(ray, out distance) && ((distance * distance) < direction.sqrMagnitude)) || (this.m_visibleBox.IntersectRay(ray2, out distance) && ((distance * distance) < vector7.sqrMagnitude))) || (this.m_visibleBox.IntersectRay(ray3, out distance) && ((distance * distance) < vector8.sqrMagnitude))) || this.m_visibleBox.Contains(p);
                                if (flag2)
                                {
                                    this.m_waterAreas.Add(origin);
                                    this.m_waterAreas.Add(lhs);
                                    this.m_waterAreas.Add(vector5);
                                }
                            }
                        }
                    }
                }
            }
        }
        // Runs after all ways are processed and before tidying. Its results go only into the
        // ground and coastline lists, not into the nav graph.
        this.BuildSeaSurface();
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
        // Reconnecting can leave parts of the graph disconnected, so orphans are trimmed again.
        if (this.m_reconnectGraphAfterCreateSpawnpoints)
        {
            NavPointManager.Instance().ReconnectGraph();
            this.TrimOrphanTrees();
        }
        // Uses the A* nearest-node distance as the split length.
        NavPointManager.Instance().SplitLongConnections(AstarPath.active.maxNearestNodeDistance);
        if (this.m_buildAstarPathfinding)
        {
            AstarPath.active.Scan();
        }
        DebugUtils.LogDan("Finished building AI " + (Time.realtimeSinceStartup - realtimeSinceStartup));
    }

    private void BuildSeaSurface()
    {
        CoastlineProcessor processor = new CoastlineProcessor(this.m_poiVectors, CoastlineProcessor.eBuildMode.LAND);
        Vector3 rhs = this.m_bounds.WorldCentre - (this.m_bounds.WorldSize * 0.5f);
        Vector3 vector2 = this.m_bounds.WorldCentre + (this.m_bounds.WorldSize * 0.5f);
        Bounds2d processingBounds = new Bounds2d(rhs.x, rhs.y, vector2.x, vector2.y);
        processor.SetProcessingBounds(processingBounds);
        processor.Process();
        int num = 0;
        CoastlinesProcessed coastlinesProcessed = processor.CoastlinesProcessed;
        if (coastlinesProcessed.CoastlinesToRender.Count > 0)
        {
            for (int i = 0; i < coastlinesProcessed.CoastlinesToRender.Count; i++)
            {
                if (processingBounds.IsInside(coastlinesProcessed.CoastlinesToRender[i].Points))
                {
                    Vector2[] points = coastlinesProcessed.CoastlinesToRender[i].Points.ToArray();
                    int[] numArray = PolygonTriangulator.Triangulate(points, 0);
                    // Coastline vertices are converted through the TileManager transform, so they
                    // end up in world space.
                    List<Vector3> coastline = new List<Vector3>(points.Length);
                    for (int j = 0; j < points.Length; j++)
                    {
                        coastline.Add(TileManager.Instance().transform.TransformPoint(points[j]));
                    }
                    // A coastline is added once per qualifying polygon, while its ground triangles
                    // share the same vertex list.
                    this.m_coastlines.Add(coastline);
                    int num5 = numArray.Length / 3;
                    for (int k = 0; k < num5; k++)
                    {
                        int index = k * 3;
                        this.m_groundAreas.Add(coastline[numArray[index]]);
                        this.m_groundAreas.Add(coastline[numArray[index + 1]]);
                        this.m_groundAreas.Add(coastline[numArray[index + 2]]);
                    }
                    num++;
                }
            }
        }
        // When no coastline qualifies, the whole visible box counts as ground. This is stored as
        // two triangles (six vertices) at y = 0, matching the triple layout of m_groundAreas.
        if (num == 0)
        {
            this.m_groundAreas.Add(new Vector3(this.m_visibleBox.min.x, 0f, this.m_visibleBox.min.z));
            this.m_groundAreas.Add(new Vector3(this.m_visibleBox.min.x, 0f, this.m_visibleBox.max.z));
            this.m_groundAreas.Add(new Vector3(this.m_visibleBox.max.x, 0f, this.m_visibleBox.min.z));
            this.m_groundAreas.Add(new Vector3(this.m_visibleBox.max.x, 0f, this.m_visibleBox.max.z));
            this.m_groundAreas.Add(new Vector3(this.m_visibleBox.max.x, 0f, this.m_visibleBox.min.z));
            this.m_groundAreas.Add(new Vector3(this.m_visibleBox.min.x, 0f, this.m_visibleBox.max.z));
        }
    }

    public void BuildWays(PoiVectors poiVectors, MapBounds bounds)
    {
        base.transform.localPosition = this.m_initialLocalPosition;
        float num = base.transform.lossyScale.x;
        this.m_visibleBox = new Bounds(Vector3.zero, Vector3.one * this.visibleBoundsLength * num);
        this.m_playAreaBox = new Bounds(Vector3.zero, Vector3.one * this.playAreaBoundsLength * num);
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
            // Capping to bounds can cut parts of the graph off, so orphans are trimmed again.
            if (this.trimOrphanTrees)
            {
                this.TrimOrphanTrees();
            }
        }
        this.CreateSpawnPoints();
        // Cleared so that later GetNodePos calls do not read this data.
        this.m_poiVectors = null;
        AstarPath.active.Scan();
    }

    public void BuildWays(List<MapTileVectors> vectorTiles, MapBounds bounds)
    {
        base.transform.localPosition = this.m_initialLocalPosition;
        float num = base.transform.lossyScale.x;
        this.m_visibleBox = new Bounds(Vector3.zero, Vector3.one * this.visibleBoundsLength * num);
        this.m_playAreaBox = new Bounds(Vector3.zero, Vector3.one * this.playAreaBoundsLength * num);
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
        // Cleared so that later GetNodePos calls fall back to the poi vectors or to zero.
        this.m_vectorTiles = null;
        AstarPath.active.Scan();
    }

    private void CreateSpawnPoints()
    {
        this.acceptedSpawnPoints.Clear();
        this.rejectedSpawnPoints.Clear();
        foreach (NavPoint point in this.spawnPoints)
        {
            // Converts radians to degrees (57.29578 ≈ 180/π). The angle is measured around this
            // transform's origin in the local x/y plane and runs from -180 to 180. For example, a
            // local position of (0, 1) gives 90.
            point.angle = 57.29578f * Mathf.Atan2(point.transform.localPosition.y, point.transform.localPosition.x);
        }
        // Sorts by ascending angle so that list neighbours are also neighbours around the centre.
        // The ring-wrapping loop below depends on this order.
        this.spawnPoints.Sort(delegate (NavPoint a, NavPoint b) {
            return (!(a.angle < b.angle)) ? 1 : -1;
        });
        int count = this.spawnPoints.Count;
        // The first and last entries are treated as neighbours, which closes the ring across the
        // -180/180 seam.
        for (int i = 0; i < count; i++)
        {
            NavPoint point2 = (i <= 0) ? this.spawnPoints[count - 1] : this.spawnPoints[i - 1];
            NavPoint point3 = this.spawnPoints[i];
            // angleToNext ends up as the sum of the gaps to both ring neighbours. For angles -170,
            // 10 and 100, the point at 10 gets 180 + 90 = 270. The point at -170 gets 90 (from
            // 100, across the seam) + 180 = 270.
            point3.angleToNext = Mathf.Abs(Mathf.DeltaAngle(point2.angle, point3.angle));
            NavPoint point4 = (i >= (count - 1)) ? this.spawnPoints[0] : this.spawnPoints[i + 1];
            point3.angleToNext += Mathf.Abs(Mathf.DeltaAngle(point3.angle, point4.angle));
        }
        // Sorts by descending angleToNext, so the most isolated points are tried first.
        this.spawnPoints.Sort(delegate (NavPoint a, NavPoint b) {
            return (!(a.angleToNext > b.angleToNext)) ? 1 : -1;
        });
        int num3 = 0;
        for (int j = 0; j < count; j++)
        {
            NavPoint potentialSpawnPoint = this.spawnPoints[j];
            // The first pass uses the wider preferred angle. Points refused here are recorded in
            // rejectedSpawnPoints by IsTooCloseToExistingSpawners.
            if (this.preventCloseSpawners && this.IsTooCloseToExistingSpawners(potentialSpawnPoint, this.minAnglePreferred))
            {
                continue;
            }
            this.CreateSpawnerAtNavPoint(potentialSpawnPoint);
            num3++;
            if (num3 == this.desiredSpawnpoints)
            {
                break;
            }
        }
        // The second pass runs only when the first pass fell short. It revisits the refused points
        // with the smaller minAngleDefinite. Points it accepts also become part of the spacing
        // check for later candidates.
        if ((num3 < this.desiredSpawnpoints) && this.preventCloseSpawners)
        {
            DebugUtils.LogDan(string.Format("{0} spawners placed upon preferred distance. Looking through rejected spawners", num3));
            int num4 = this.rejectedSpawnPoints.Count;
            for (int k = 0; k < num4; k++)
            {
                NavPoint item = this.rejectedSpawnPoints[k];
                if (this.IsTooCloseToExistingSpawners(item, this.minAngleDefinite))
                {
                    continue;
                }
                this.CreateSpawnerAtNavPoint(item);
                num3++;
                if (num3 == this.desiredSpawnpoints)
                {
                    break;
                }
            }
        }
        DebugUtils.LogDan(string.Format("{0} spawners placed", num3));
    }

    public bool WereEnoughSpawnPointsCreated()
    {
        // acceptedSpawnPoints holds the points accepted by both passes of the most recent
        // CreateSpawnPoints, which clears it at the start.
        return (this.acceptedSpawnPoints.Count >= this.desiredSpawnpoints);
    }

    private bool IsTooCloseToExistingSpawners(NavPoint potentialSpawnPoint, float minAngle)
    {
        // Compares only the angle around the centre and ignores distance, so two points on the
        // same bearing at different ranges count as too close.
        foreach (NavPoint point in this.acceptedSpawnPoints)
        {
            if (Mathf.Abs(Mathf.DeltaAngle(point.angle, potentialSpawnPoint.angle)) < minAngle)
            {
                // This side effect feeds the second pass in CreateSpawnPoints. A refused point is
                // added once per call that refuses it.
                this.rejectedSpawnPoints.Add(potentialSpawnPoint);
                return true;
            }
        }
        return false;
    }

    private void CreateSpawnerAtNavPoint(NavPoint potentialSpawnPoint)
    {
        this.acceptedSpawnPoints.Add(potentialSpawnPoint);
        if (this.createSpawnPointGameObjects)
        {
            GameObject obj2;
            if (this.spawnerPrefab)
            {
                obj2 = UnityEngine.Object.Instantiate(this.spawnerPrefab) as GameObject;
            }
            else
            {
                obj2 = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                // The sphere stands in for a missing prefab so placements remain visible.
                obj2.transform.localScale = Vector3.one * 0.2f;
                obj2.GetComponent<Renderer>().material.color = Color.red;
            }
            obj2.transform.parent = potentialSpawnPoint.transform;
            // The spawner is placed at its NavPoint's origin, with its forward axis pointing along
            // the local up axis.
            obj2.transform.localRotation = Quaternion.LookRotation(Vector3.up, Vector3.back);
            obj2.transform.localPosition = Vector3.zero;
            this.spawnPointGameObjects.Add(obj2);
        }
    }

    private void CapPointsToBounds()
    {
        // spawnPoints is replaced by whatever the capping returns, and those points are also added
        // to pointList. Destroyed Unity objects compare equal to null, so RemoveAll drops them as
        // well.
        this.spawnPoints = NavPointManager.Instance().CapPointsToBounds(this.m_playAreaBox);
        this.pointList.AddRange(this.spawnPoints);
        this.pointList.RemoveAll(point => point == null);
    }

    private void MergeNearNodes()
    {
        Debug.LogError("MergeNearNodes is broken. Needs to be moved to NavPointManager");
        float num = this.mergeThreshold * this.mergeThreshold;
        foreach (NavPoint point in this.pointList)
        {
            if (!(point == null))
            {
                for (int i = 0; i < point.connections.Length; i++)
                {
                    NavPoint point2 = point.connections[i];
                    Vector3 b = point2.transform.position - point.transform.position;
                    if ((b == Vector3.zero) || (b.sqrMagnitude < num))
                    {
                        DebugUtils.LogDan(string.Concat(new object[] { "0 length connection between ", point.gameObject.name, " and ", point2.gameObject.name }));
                        point2.RemoveConnection(point);
                        point.RemoveConnection(point2);
                        for (int j = 0; j < point2.connections.Length; j++)
                        {
                            NavPoint point3 = point2.connections[j];
                            string streetName = point3.GetStreetName(point2);
                            point3.RemoveConnection(point2);
                            if (!point.IsConnectedTo(point3))
                            {
                                point.AddConnection(point3, streetName);
                                point3.AddConnection(point, streetName);
                            }
                        }
                        UnityEngine.Object.DestroyImmediate(point2.gameObject);
                        i--;
                    }
                }
            }
        }
    }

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

    private NavPoint GetOrMakePointForNode(int node)
    {
        // Cached by node id, so ways that share a node reuse one NavPoint. This is what joins
        // separate roads into one graph.
        if (this.pointDictionary.ContainsKey(node))
        {
            return this.pointDictionary[node];
        }
        Vector3 nodePos = this.GetNodePos(node);
        bool flag = (this.m_poiVectors != null) ? this.m_poiVectors.IsNodeInsidePlayArea(node) : this.m_playAreaBox.Contains(base.transform.TransformPoint(nodePos));
        NavPoint item = NavPointManager.Instance().CreateNavPoint(node.ToString());
        item.transform.parent = base.transform;
        item.transform.localRotation = Quaternion.identity;
        item.transform.localPosition = nodePos;
        item.transform.localScale = Vector3.one;
        item.m_inPlayArea = flag;
        this.pointDictionary.Add(node, item);
        this.pointList.Add(item);
        return item;
    }

    private void BuildWay(List<int> nodes, string streetName)
    {
        for (int i = 0; i < (nodes.Count - 1); i++)
        {
            Vector3 nodePos = this.GetNodePos(nodes[i]);
            Vector3 vector2 = this.GetNodePos(nodes[i + 1]);
            nodePos = base.transform.TransformPoint(nodePos);
            vector2 = base.transform.TransformPoint(vector2);
            // Both ends are tested in world space. A segment is kept if either end lies inside the
            // visible box, so segments that cross the boundary survive.
            if (this.m_visibleBox.Contains(nodePos) || this.m_visibleBox.Contains(vector2))
            {
                NavPoint orMakePointForNode = this.GetOrMakePointForNode(nodes[i]);
                NavPoint point2 = this.GetOrMakePointForNode(nodes[i + 1]);
                // Prevents a duplicate connection when two ways share a segment.
                if (!orMakePointForNode.IsConnectedTo(point2))
                {
                    NavPointManager.Connection connection = NavPointManager.Instance().Connect(orMakePointForNode, point2, streetName);
                    // Zero-length segments are still connected but flagged. TidyUpBadConnections
                    // in the callers handles them later.
                    if (nodePos == vector2)
                    {
                        NavPointManager.Instance().FlagBadConnection(connection);
                    }
                }
            }
        }
    }

    private Vector3 GetNodePos(int nodeID)
    {
        // Vector tiles take precedence over poi vectors. The first tile holding the id wins, and
        // an id that is found nowhere gives Vector3.zero.
        if (this.m_vectorTiles != null)
        {
            foreach (MapTileVectors vectors in this.m_vectorTiles)
            {
                if (vectors.Nodes.ContainsKey(nodeID))
                {
                    MapCoord nodePosMapCoord = vectors.Nodes[nodeID];
                    return MapUtils.MapToLocalPos(nodePosMapCoord);
                }
            }
        }
        else if (this.m_poiVectors != null)
        {
            return MapUtils.MapToLocalPos(this.m_poiVectors.Nodes[nodeID]);
        }
        return Vector3.zero;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Vector3 size = this.m_visibleBox.size;
        // Flattens the box to a thin slab for drawing.
        size.y = 0.05f;
        Gizmos.DrawWireCube(this.m_visibleBox.center, size);
        Gizmos.color = Color.cyan;
        // The water and ground lists store triangles as consecutive triples, and any leftover
        // vertices are ignored.
        int num = this.m_waterAreas.Count / 3;
        for (int i = 0; i < num; i++)
        {
            int num3 = i * 3;
            Gizmos.DrawLine(this.m_waterAreas[num3], this.m_waterAreas[num3 + 1]);
            Gizmos.DrawLine(this.m_waterAreas[num3 + 1], this.m_waterAreas[num3 + 2]);
            Gizmos.DrawLine(this.m_waterAreas[num3 + 2], this.m_waterAreas[num3]);
        }
        Gizmos.color = Color.green;
        int num4 = this.m_groundAreas.Count / 3;
        for (int j = 0; j < num4; j++)
        {
            int num6 = j * 3;
            Gizmos.DrawLine(this.m_groundAreas[num6], this.m_groundAreas[num6 + 1]);
            Gizmos.DrawLine(this.m_groundAreas[num6 + 1], this.m_groundAreas[num6 + 2]);
            Gizmos.DrawLine(this.m_groundAreas[num6 + 2], this.m_groundAreas[num6]);
        }
    }
}
