/*
 * Fills a square area around this object with decoration prefabs laid out on a grid of survey
 * squares. BuildSquares creates the grid and groups of 6x6 squares, which let hit tests skip whole
 * regions at once. GenerateDecorationPositions marks each square as water, ground, road or near a
 * building, using the map's triangle lists, coastlines, navigation connections and placed
 * buildings. It then places decorations until a share of the free ground is covered. Each
 * placement takes the square with the largest free area anchored at it, picks a size list and
 * prefab, marks the footprint, and recomputes free sizes incrementally. BuildSquares runs in
 * Awake, so the grid exists before generation.
 */
using UnityEngine;
using System.Collections.Generic;

public class IncidentalDecorationGenerator : MonoBehaviour
{
    /// <summary>
    /// Side length in world units of one grid cell. The grid spacing, the precise test boxes and
    /// the placement offsets all scale with it.
    /// </summary>
    public float unitWidth = 10.0f;
    /// <summary>
    /// Side of a square's bounds box far from the middle of the grid. With unitWidth 10 this box is
    /// wider than the cell, so road tests catch roads passing near a cell and not only through it.
    /// </summary>
    public float unitBoundsWidthLow = 20.0f;
    /// <summary>
    /// Distance in cells from the middle column or row at which a square's box has shrunk from
    /// unitBoundsWidthHigh to unitBoundsWidthLow; see BuildSquares.
    /// </summary>
    public float unitBoundsVariableRange = 10.0f;
    /// <summary>
    /// Side of a square's bounds box at the middle of the grid.
    /// </summary>
    public float unitBoundsWidthHigh = 40.0f;

    /// <summary>
    /// Set by Awake, so Instance returns null until then; with several components, the last one to
    /// wake wins.
    /// </summary>
    static IncidentalDecorationGenerator g_instance;

    /// <summary>
    /// Grid extents relative to this object's position, spanning -boundsRange to +boundsRange in x
    /// and z.
    /// </summary>
    Vector3 boundsMin;
    Vector3 boundsMax;

    /// <summary>
    /// Half-width of the grid in world units; with boundsRange 100 and unitWidth 10 the grid is 20
    /// by 20 cells.
    /// </summary>
    public float boundsRange;
    /// <summary>
    /// Radius around the world origin inside which squares are marked as road, so nothing is placed
    /// there.
    /// </summary>
    public float noDecorationRange;

    /// <summary>
    /// Grid of squares indexed [x][y], with x along world right and y along world forward.
    /// </summary>
    SurveySquare[][] weighting;

    /// <summary>
    /// For each 6x6 block, the union of its squares' scaled bounds boxes. Road marking uses these,
    /// because it also tests against the scaled square boxes.
    /// </summary>
    Bounds[][] m_broadBounds;
    /// <summary>
    /// For each 6x6 block, a box of height 1 covering exactly its cells. The water, ground and
    /// coastline tests use these, because they work with cell-sized boxes.
    /// </summary>
    Bounds[][] m_unscaledBroadBounds;
    /// <summary>
    /// Exclusive end index of the cells in each block column. It is less than a full six for the
    /// last block when the grid width isn't a multiple of six.
    /// </summary>
    int[] m_maxBroadX;
    int[] m_maxBroadY;
    int m_broadBoundsAcross;
    int m_broadBoundsDown;
    /// <summary>
    /// Cells per side of one broad block.
    /// </summary>
    const int SQUARES_WIDTH_PER_IMPRECISE_BOUNDS = 6;

    List<IncidentalDecoration> m_placedObjects = new List<IncidentalDecoration>();
    /// <summary>
    /// Square with the largest free area found by the last weight calculation, or null when no
    /// square is free; AddDecoration places on it.
    /// </summary>
    SurveySquare m_bestSquare = null;

    public DecorationList[] decorations;
    public bool pickRandomDecorationSize = false;
    /// <summary>
    /// This many placement attempts run even if the ground cover target is already met, still
    /// capped by GetMaxDecorations.
    /// </summary>
    public int minDecorations = 10;
    public int maxDecorations = 10;
    /// <summary>
    /// Fraction of the free ground squares that placed footprints should cover; see the placement
    /// loop in GenerateDecorationPositions.
    /// </summary>
    public float desiredGroundCover = 0.4f;
    /// <summary>
    /// How many cells out from a footprint the road search in AddDecoration looks.
    /// </summary>
    public int roadAdjacencyDistance = 1;

    int m_numUnitsAcross;
    int m_numUnitsDown;

    float m_timeSpentLoadingPrefabs;
    float mTimeSpentCalcSquareWeights;

    public DebugOptions m_debugOptions;

    /// <summary>
    /// Buckets of free squares keyed by their last known maxSize. A key is an upper bound on the
    /// square's current free size, because added decorations can only shrink it.
    /// </summary>
    Dictionary<int, List<SurveySquare>> m_squaresPerMaxSize = new Dictionary<int, List<SurveySquare>>();

    DraggableBuildingPlacer m_currentDraggable = null;
    /// <summary>
    /// Count of footprint cells marked by AddDecoration since the last generation.
    /// </summary>
    int m_decorationSquaresCovered;

    /// <summary>
    /// Closest road cell found by the last AddDecoration that found one; the FaceRoad rotation
    /// reads it.
    /// </summary>
    int closestRoadX;
    int closestRoadY;

    int m_currentIteration = 0;

    public static IncidentalDecorationGenerator Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        // Registers the singleton and builds the grid, so a later GenerateDecorationPositions call
        // has squares to mark.
        g_instance = this;
        BuildSquares();
    }

    public void StartDrag(DraggableBuildingPlacer draggable)
    {
        // Stores the building whose overlaps Update rechecks each frame.
        m_currentDraggable = draggable;
    }

    public void EndDrag(DraggableBuildingPlacer draggable)
    {
        // Clears the current draggable whatever argument is passed.
        m_currentDraggable = null;
    }

    public void CalculateBuildingOverlapStatus()
    {
        // Re-tests every placed decoration against all tracked buildings and jumps each to its
        // final state, the same as after generation.
        foreach(IncidentalDecoration decoration in m_placedObjects)
        {
            decoration.CheckIfOverlaps(TrackedObject<DraggableBuildingPlacer>.GetInstances());
            decoration.SkipToEndState();
        }
    }

    void Update()
    {
        // Debug flags act once and reset themselves. generateNow rebuilds the grid from scratch,
        // so changed inspector values take effect.
        if(m_debugOptions.generateNow)
        {
            m_debugOptions.generateNow = false;

            Clear();
            BuildSquares();
            GenerateDecorationPositions(m_debugOptions.generateNowOptionPreventBuildings);
        }

        if(m_debugOptions.iterate)
        {
            m_debugOptions.iterate = false;
            // Places one more decoration using the best square left by the last weight
            // calculation.
            AddDecoration();
        }

        // While a building is being dragged, every decoration is re-tested against it each frame.
        if(m_currentDraggable != null)
        {
            foreach(IncidentalDecoration decoration in m_placedObjects)
            {
                decoration.CheckIfOverlaps(m_currentDraggable);
            }
        }
    }

    [System.Serializable]
    public class DebugOptions
    {
        public bool checkBuildings = true;

        public bool iterate;
        public bool generateNow;
        public bool generateNowOptionPreventBuildings;
        /// <summary>
        /// Places the footprint at a random offset inside the free area instead of centring it.
        /// </summary>
        public bool randomPositionWithinAvailableArea;
        /// <summary>
        /// Seeds Random from the map latitude of the world origin before generating.
        /// </summary>
        public bool seedWithWorldCoords = true;
    }

    public void Clear()
    {
        // Destroys the placed objects only. Square flags are reset by the next
        // GenerateDecorationPositions.
        foreach(IncidentalDecoration decoration in m_placedObjects)
        {
            MonoBehaviour.Destroy(decoration.gameObject);
        }
        m_placedObjects.Clear();
    }

    public void GenerateDecorationPositions()
    {
        GenerateDecorationPositions(false);
    }

    bool DoesXZIntersect(Bounds bounds, Ray ray, float maxSqDistance)
    {
        // Unity normalises ray directions, so the hit distance is in world units. Comparing its
        // square with maxSqDistance keeps only hits within the segment: for an edge of length 5,
        // maxSqDistance is 25, so a hit at 4 passes and one at 6 fails.
        float distanceNearFace;
        if(bounds.IntersectRay(ray, out distanceNearFace))
        {
            return distanceNearFace*distanceNearFace < maxSqDistance;
        }
        return false;
    }

    /// <summary>
    /// The check returns true to skip a square; the operation marks it.
    /// </summary>
    delegate bool SurveySquareShouldSkipCheck(SurveySquare square);
    delegate void SurveySquareOperation(SurveySquare square);

    void ProcessTriList(List<Vector3> pointList, SurveySquareShouldSkipCheck check, SurveySquareOperation overlapOperation)
    {
        // Treats pointList as separate triangles of three points each and ignores any remainder.
        // This box is a tenth of a cell wide at each square centre, so a square counts only when
        // the triangle reaches near its centre, not just a corner.
        Bounds preciseBounds = new Bounds(Vector3.zero, new Vector3(unitWidth * 0.1f, 1, unitWidth * 0.1f));

        int triCount = pointList.Count / 3;
        for(int j = 0; j < triCount; j++)
        {
            Vector3 p1 = pointList[j * 3];
            Vector3 p2 = pointList[j * 3 + 1];
            Vector3 p3 = pointList[j * 3 + 2];

            // Edges run p1 to p2, p2 to p3 and p3 to p1, so each ray together with its squared
            // length stands for one edge segment.
            Vector3 p1Top = p2 - p1;
            Vector3 p2Top = p3 - p2;
            Vector3 p3Top = p1 - p3;

            Ray ray1 = new Ray(p1, p1Top);
            Ray ray2 = new Ray(p2, p2Top);
            Ray ray3 = new Ray(p3, p3Top);

            Vector3 center = (p1 + p2 + p3) / 3.0f;
            float sqMag12 = p1Top.sqrMagnitude;
            float sqMag23 = p2Top.sqrMagnitude;
            float sqMag31 = p3Top.sqrMagnitude;

            // Side of edge p1-p2 on which the centroid lies. A point is inside when it lies on
            // this same side of all three edges, whatever the winding order of the points.
            float sign = Mathf.Sign(Vector3.Cross(p1Top, center - p1).y);

            for(int x = 0; x < m_broadBoundsAcross; x++)
            {
                for(int y = 0; y < m_broadBoundsDown; y++)
                {
                    Bounds broadBounds = m_unscaledBroadBounds[x][y];
                    // Whole blocks are tested first with their cell-sized box, so blocks away from
                    // the triangle are skipped without visiting their 36 squares. When no edge
                    // crosses the block and the centroid isn't in it, the block is kept only if
                    // its centre is inside the triangle, which covers blocks lying wholly inside a
                    // large triangle.
                    if(!DoesXZIntersect(broadBounds, ray1, sqMag12) && !DoesXZIntersect(broadBounds, ray2, sqMag23) && !DoesXZIntersect(broadBounds, ray3, sqMag31) && !broadBounds.Contains(center))
                    {
                        //check if the square should be partially included or excluded (narrowly outside the triangle)
                        if(Mathf.Sign(Vector3.Cross(p1Top, broadBounds.center - p1).y) != sign)
                            continue;

                        if(Mathf.Sign(Vector3.Cross(p2Top, broadBounds.center - p2).y) != sign)
                            continue;

                        if(Mathf.Sign(Vector3.Cross(p3Top, broadBounds.center - p3).y) != sign)
                            continue;
                    }

                    // Visits the block's cells; m_maxBroadX and m_maxBroadY clamp the last blocks
                    // to the grid.
                    for(int ix = x*SQUARES_WIDTH_PER_IMPRECISE_BOUNDS; ix < m_maxBroadX[x]; ix++)
                    {
                        for(int iy = y*SQUARES_WIDTH_PER_IMPRECISE_BOUNDS; iy < m_maxBroadY[y]; iy++)
                        {
                            SurveySquare square = weighting[ix][iy];
                            // Skips squares that are already claimed, which also stops
                            // overlapOperation from counting a square twice when triangles share
                            // it.
                            if(check(square))
                                continue;

                            Vector3 bCentre = square.bounds.center;

                            preciseBounds.center = square.bounds.center;
                            // The same test as for blocks, at square scale: an edge crosses the
                            // small centre box, the box holds the centroid, or the centre lies
                            // inside the triangle.
                            if(!DoesXZIntersect(preciseBounds, ray1, sqMag12) && !DoesXZIntersect(preciseBounds, ray2, sqMag23) && !DoesXZIntersect(preciseBounds, ray3, sqMag31) && !preciseBounds.Contains(center))
                            {
                                //check if the square should be partially included or excluded (narrowly outside the triangle)
                                if(Mathf.Sign(Vector3.Cross(p1Top, bCentre - p1).y) != sign)
                                    continue;

                                if(Mathf.Sign(Vector3.Cross(p2Top, bCentre - p2).y) != sign)
                                    continue;

                                if(Mathf.Sign(Vector3.Cross(p3Top, bCentre - p3).y) != sign)
                                    continue;
                            }

                            overlapOperation(square);
                        }
                    }
                }
            }
        }
    }

    bool DoesBoundsOverlapCoastline(List<List<Vector3>> coastlines, SurveySquareShouldSkipCheck check, SurveySquareOperation overlapOperation)
    {
        // Walks each coastline as a polyline of consecutive points; a coastline with fewer than
        // two points has no segments. The box here is cell-sized, larger than in ProcessTriList,
        // so a coastline marks every cell it passes through. The result is always false, so
        // callers use only the marking.
        Bounds preciseBounds = new Bounds(Vector3.zero, new Vector3(unitWidth, 1, unitWidth));

        foreach(List<Vector3> coast in coastlines)
        {
            for(int j = 1; j < coast.Count; j++)
            {
                Vector3 p1 = coast[j-1];
                Vector3 p2 = coast[j];

                Vector3 p1Top = p2 - p1;

                Ray ray1 = new Ray(p1, p1Top);
                float sqMag12 = p1Top.sqrMagnitude;

                for(int x = 0; x < m_broadBoundsAcross; x++)
                {
                    for(int y = 0; y < m_broadBoundsDown; y++)
                    {
                        Bounds broadBounds = m_unscaledBroadBounds[x][y];
                        // Only squares in blocks that the segment crosses within its length are
                        // visited.
                        if(DoesXZIntersect(broadBounds, ray1, sqMag12))
                        {
                            for(int ix = x*SQUARES_WIDTH_PER_IMPRECISE_BOUNDS; ix < m_maxBroadX[x]; ix++)
                            {
                                for(int iy = y*SQUARES_WIDTH_PER_IMPRECISE_BOUNDS; iy < m_maxBroadY[y]; iy++)
                                {
                                    SurveySquare square = weighting[ix][iy];
                                    if(check(square))
                                        continue;

                                    preciseBounds.center = square.bounds.center;
                                    if(DoesXZIntersect(preciseBounds, ray1, sqMag12))
                                    {
                                        overlapOperation(square);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    void BuildSquares()
    {
        // Creates the grid and the broad blocks, discarding any previous squares and their flags.
        Vector3 across = Vector3.right * unitWidth;
        Vector3 down = Vector3.forward * unitWidth;

        {
            boundsMax = new Vector3(boundsRange, 0, boundsRange);
            boundsMin = new Vector3(-boundsRange, 0, -boundsRange);

            // Truncating division: boundsRange 95 with unitWidth 10 gives 19 cells, leaving part
            // of the range uncovered.
            m_numUnitsAcross = (int)((boundsMax.x - boundsMin.x)/unitWidth);
            m_numUnitsDown = (int)((boundsMax.z - boundsMin.z)/unitWidth);

            weighting = new SurveySquare[m_numUnitsAcross][];

            for(int x = 0; x < m_numUnitsAcross; x++)
            {
                weighting[x] = new SurveySquare[m_numUnitsDown];

                for(int y = 0; y < m_numUnitsDown; y++)
                {
                    SurveySquare square = new SurveySquare();
                    weighting[x][y] = square;

                    square.x = x;
                    square.y = y;

                    // Cell centres are offset from this object's position, so the grid follows the
                    // object.
                    Vector3 centre = transform.position + boundsMin +  (x + 0.5f)*across + (y + 0.5f)*down;
                    // The offset from the middle uses integer division by 2 before the float
                    // divide, and Lerp clamps to 0..1. With 20 cells and a range of 10, cell 15
                    // gives 0.5 and a box of 30 for widths 40 and 20; cells 10 or more from the
                    // middle get the low width.
                    float xProportion = Mathf.Abs((x-m_numUnitsAcross/2)/unitBoundsVariableRange);
                    float yProportion = Mathf.Abs((y-m_numUnitsDown/2)/unitBoundsVariableRange);
                    float width = Mathf.Lerp(unitBoundsWidthHigh, unitBoundsWidthLow, Mathf.Max(xProportion, yProportion));
                    // Each box is a cube of that width centred on the cell, so neighbouring boxes
                    // overlap whenever the width exceeds unitWidth.
                    square.bounds = new Bounds(centre, Vector3.one*width);
                }
            }

            //create our broad bounds to count incorrectly cut out squares
            m_broadBoundsAcross = Mathf.CeilToInt(m_numUnitsAcross/(float)SQUARES_WIDTH_PER_IMPRECISE_BOUNDS);
            // Rounded up so the last block holds the leftover cells: 20 cells give 4 blocks, and
            // the last covers cells 18 and 19.
            m_broadBoundsDown = Mathf.CeilToInt(m_numUnitsDown/(float)SQUARES_WIDTH_PER_IMPRECISE_BOUNDS);
            m_broadBounds = new Bounds[m_broadBoundsAcross][];
            m_unscaledBroadBounds = new Bounds[m_broadBoundsAcross][];
            m_maxBroadX = new int[m_broadBoundsAcross];
            m_maxBroadY = new int[m_broadBoundsDown];

            for(int y = 0; y < m_broadBoundsDown; y++)
            {
                m_maxBroadY[y] = Mathf.Min((y+1)*SQUARES_WIDTH_PER_IMPRECISE_BOUNDS, m_numUnitsDown);
            }
            for(int x = 0; x < m_broadBoundsAcross; x++)
            {
                m_broadBounds[x] = new Bounds[m_broadBoundsDown];
                m_unscaledBroadBounds[x] = new Bounds[m_broadBoundsDown];
                m_maxBroadX[x] = Mathf.Min((x+1)*SQUARES_WIDTH_PER_IMPRECISE_BOUNDS, m_numUnitsAcross);

                for(int y = 0; y < m_broadBoundsDown; y++)
                {
                    // Starts from the block's first square and grows to take in every square's
                    // scaled box.
                    Bounds next = weighting[x*SQUARES_WIDTH_PER_IMPRECISE_BOUNDS][y*SQUARES_WIDTH_PER_IMPRECISE_BOUNDS].bounds;
                    m_broadBounds[x][y] = new Bounds(next.center, next.size);
                    for(int ix = x*SQUARES_WIDTH_PER_IMPRECISE_BOUNDS; ix < m_maxBroadX[x]; ix++)
                    {
                        for(int iy = y*SQUARES_WIDTH_PER_IMPRECISE_BOUNDS; iy < m_maxBroadY[y]; iy++)
                        {
                            Bounds bounds = weighting[ix][iy].bounds;
                            m_broadBounds[x][y].Encapsulate(bounds);
                        }
                    }

                    // The block's corner squares give the centre and size of its exact cell box; a
                    // full block is 6 cells wide, which is 60 world units at unitWidth 10.
                    SurveySquare first = weighting[x*SQUARES_WIDTH_PER_IMPRECISE_BOUNDS][y*SQUARES_WIDTH_PER_IMPRECISE_BOUNDS];
                    SurveySquare last = weighting[m_maxBroadX[x]-1][m_maxBroadY[y]-1];

                    m_unscaledBroadBounds[x][y] = new Bounds((first.bounds.center + last.bounds.center)*0.5f,
                        new Vector3(unitWidth*(last.x-first.x+1), 1.0f, unitWidth*(last.y-first.y+1)));
                }
            }
        }
    }

    public void GenerateDecorationPositions(bool preventBuildingOverlap)
    {
        // The order of steps matters. The origin radius is marked first, then water before ground,
        // so ground marking skips water and the free count excludes it. Roads and buildings come
        // after that and take squares off the free count only if they are still free. Weights are
        // computed before AddDecoration, which reads m_bestSquare.
        m_timeSpentLoadingPrefabs = 0;
        mTimeSpentCalcSquareWeights = 0;

        if(m_debugOptions.seedWithWorldCoords)
        {
            MapCoord coord = MapUtils.WorldToMapPos(Vector3.zero);
            // Latitude -90..90 is mapped to 0..1 and scaled to the int range, so the same map
            // location always gives the same layout; latitude 0 gives about half of int.MaxValue.
            Random.seed = (int)(((coord.Latitude+90)/180.0f) * int.MaxValue);
        }

        for(int i = 0; i < decorations.Length; i++)
        {
            // A count of 0 is treated as 99. On a low device heading to the enemy base, a maxCount
            // of 3 becomes 0 through integer division in GetMaxCount, and so becomes 99.
            decorations[i].remainingCount = (decorations[i].GetMaxCount() == 0) ? 99 : decorations[i].GetMaxCount();
        }

        m_decorationSquaresCovered = 0;
        int freeSquaresAvailable = 0;

        //do middle square if possible since radius around there makes things less interesting
        float middleSqRadius = noDecorationRange*noDecorationRange;
        // Squares whose centre lies within noDecorationRange of the world origin are marked as
        // road. The test uses world position, not the offset from this object.
        for(int x = 0; x < m_numUnitsAcross; x++)
        {
            for (int y = 0; y < m_numUnitsDown; y++)
            {
                weighting[x][y].onRoad = false;
                weighting[x][y].onDecoration = false;
                weighting[x][y].selected = false;
                weighting[x][y].onWater = false;
                weighting[x][y].onGround = false;

                if(weighting[x][y].bounds.center.sqrMagnitude < middleSqRadius)
                {
                    weighting[x][y].onRoad = true;
                }
            }
        }

        // Water triangles and then coastline segments set onWater, skipping road squares. Ground
        // triangles set onGround and count each newly marked square as free, skipping road and
        // water squares so those are never counted.
        ProcessTriList(MapAiPathGenerator.Instance().m_waterAreas, delegate(SurveySquare square) { return square.onRoad || square.onWater; }, delegate(SurveySquare square) { square.onWater = true; });
        DoesBoundsOverlapCoastline(MapAiPathGenerator.Instance().m_coastlines, delegate(SurveySquare square) { return square.onRoad || square.onWater; }, delegate(SurveySquare square) { square.onWater = true; });
        ProcessTriList(MapAiPathGenerator.Instance().m_groundAreas, delegate(SurveySquare square) { return square.onRoad || square.onWater || square.onGround; }, delegate(SurveySquare square) { square.onGround = true; freeSquaresAvailable++; });

        // Every kind of connection is treated as road.
        List<NavPointManager.Connection> allConnections = new List<NavPointManager.Connection>();
        allConnections.AddRange(NavPointManager.Instance().GetGoodConnections());
        allConnections.AddRange(NavPointManager.Instance().GetOrphanConnections());
        allConnections.AddRange(NavPointManager.Instance().GetOutsideConnections());

        foreach(NavPointManager.Connection connection in allConnections)
        {
            Vector3 p = connection.b.transform.position - connection.a.transform.position;

            // A zero-length connection has no ray direction and is skipped.
            if(p == Vector3.zero)
                continue;

            Ray ray = new Ray(connection.a.transform.position, p);
            float sqMag = p.sqrMagnitude;

            //mark road areas
            for(int ax = 0; ax < m_broadBoundsAcross; ax++)
            {
                for(int ay = 0; ay < m_broadBoundsDown; ay++)
                {
                    float distanceNear;
                    Bounds broadBounds = m_broadBounds[ax][ay];
                    // Uses the scaled block bounds, so a road near a block's edge still reaches
                    // squares whose enlarged boxes extend past it. A block that holds the
                    // connection's start is searched as well.
                    if((broadBounds.IntersectRay(ray, out distanceNear) && distanceNear*distanceNear < sqMag) || broadBounds.Contains(connection.a.transform.position))
                    {
                        for(int x = ax*SQUARES_WIDTH_PER_IMPRECISE_BOUNDS; x < m_maxBroadX[ax]; x++)
                        {
                            for(int y = ay*SQUARES_WIDTH_PER_IMPRECISE_BOUNDS; y < m_maxBroadY[ay]; y++)
                            {
                                SurveySquare square = weighting[x][y];

                                // Only squares that are still free are marked and taken off the
                                // free count; blocked and non-ground squares are left as they are.
                                if(square.IsBlocked())
                                    continue;

                                // Tests the square's scaled box, so a road marks a band wider than
                                // one cell, up to unitBoundsWidthHigh across near the middle of
                                // the grid.
                                if(square.bounds.IntersectRay(ray, out distanceNear) && distanceNear*distanceNear < sqMag)
                                {
                                    square.onRoad = true;
                                    freeSquaresAvailable--;
                                }
                            }
                        }
                    }
                }
            }
        }

        // For each column, walks from the far end back towards y 0. A square is marked ahead of
        // road when any square further along +y in that column is road; the last row has nothing
        // ahead of it.
        for(int x = 0; x < m_numUnitsAcross; x++)
        {
            SurveySquare last = weighting[x][m_numUnitsDown-1];
            last.aheadOfRoad = false;
            for(int y = m_numUnitsDown - 2; y >= 0; y--)
            {
                SurveySquare square = weighting[x][y];
                SurveySquare next = weighting[x][y+1];
                square.aheadOfRoad = next.aheadOfRoad || next.onRoad;
            }
        }

        // Squares whose centre is within a building's radiusBuildings are blocked as road and
        // leave the free count; one building hit is enough.
        if(preventBuildingOverlap)
        {
            for(int x = 0; x < weighting.Length; x++)
            {
                for(int y = 0; y < weighting[x].Length; y++)
                {
                    if(weighting[x][y].IsBlocked())
                        continue;

                    foreach(DraggableBuildingPlacer building in TrackedObject<DraggableBuildingPlacer>.GetInstances()) 
                    {
                        Vector3 diffFromBldg = weighting[x][y].bounds.center - building.transform.position;
                        if(diffFromBldg.sqrMagnitude < building.radiusBuildings*building.radiusBuildings)
                        {
                            weighting[x][y].onRoad = true;
                            freeSquaresAvailable--;
                            break;
                        }
                    }
                }
            }
        }

        CalcInitialSquareWeights();

        int maxDecos = GetMaxDecorations();
        // Runs until footprints cover desiredGroundCover of the free squares and at least
        // minDecorations attempts have run, but never more than GetMaxDecorations attempts. With
        // 200 free squares and 0.4, it stops once 80 cells are covered, provided 10 attempts have
        // run. Attempts that place nothing still count.
        for(int itCount = 0; (m_decorationSquaresCovered < desiredGroundCover * freeSquaresAvailable || itCount < minDecorations) && itCount < maxDecos; itCount++)
        {
            AddDecoration();
        }

        // Checks decorations that overlap a building and sets each to its final state.
        if(m_debugOptions.checkBuildings)
        {
            foreach(IncidentalDecoration decoration in m_placedObjects)
            {
                decoration.CheckIfOverlaps(TrackedObject<DraggableBuildingPlacer>.GetInstances());
                decoration.SkipToEndState();
            }
        }
    }

    void AddDecoration()
    {
        int decoSizeIndex = -1;
        List<int> fittingIndices = new List<int>();
        // Places on m_bestSquare and does nothing when no free square is left. Afterwards the
        // square is marked selected and weights are recomputed, even when no size list fits.
        SurveySquare square = m_bestSquare;
        if(square == null)
            return;

        // This counts the size lists that fit and records their indices. It assumes the
        // decorations array is sorted by ascending width, so the last recorded index is the
        // largest entry that fits.
        for(int i = 0; i < decorations.Length; i++)
        {
            if(square.maxSize >= decorations[i].width && decorations[i].remainingCount > 0)
            {
                decoSizeIndex++;
                fittingIndices.Add(i);
            }
        }

        // When no size list fits or has count left, nothing is placed, but the square is still
        // marked selected below.
        if(decoSizeIndex > -1)
        {
            List<DecorationPrefab> possiblePrefabs = new List<DecorationPrefab>();

            // With pickRandomDecorationSize set, half the time a random fitting size is taken;
            // otherwise the largest.
            int decorationIndex = fittingIndices[(pickRandomDecorationSize && Random.value < 0.5f) ? Random.Range(0, decoSizeIndex+1): decoSizeIndex];
            decorations[decorationIndex].remainingCount--;
            DecorationPrefab[] prefabs = decorations[decorationIndex].prefabs;

            //center in unit with a bit of random placement
            float extraWidth = square.maxSize*0.5f - decorations[decorationIndex].width*0.5f;
            // Centres the footprint in the free area, rounding down. maxSize 5 and width 2 give
            // 1.5, so the footprint covers cells x+1 and x+2 of the free range x..x+4.
            int minX = Mathf.FloorToInt(square.x + extraWidth);
            int minY = Mathf.FloorToInt(square.y + extraWidth);

            //option: random placement in unit with a little room
            if(m_debugOptions.randomPositionWithinAvailableArea)
            {
                // An offset of 0..maxSize-width inclusive keeps the footprint inside the free
                // area; maxSize 5 and width 2 give 0 to 3.
                int maxLeftOver = square.maxSize - decorations[decorationIndex].width;
                minX = square.x + Random.Range(0, maxLeftOver+1);
                minY = square.y + Random.Range(0, maxLeftOver+1);
            }

            int maxX = minX + decorations[decorationIndex].width - 1;
            int maxY = minY + decorations[decorationIndex].width - 1;

            // Footprint centre in cell units, halfway between the first and last cell; cells 3 and
            // 4 give 3.5.
            float decorationUnitX = (minX + maxX)*0.5f;
            float decorationUnitY = (minY + maxY)*0.5f;

            {
                //generate decoration
                bool isAheadOfRoad = false;

                // Only the first row needs checking, because aheadOfRoad there already covers
                // every road further along +y in that column.
                for(int x = minX; x <= maxX; x++)
                {
                    if(weighting[x][minY].aheadOfRoad)
                    {
                        isAheadOfRoad = true;
                        break;
                    }
                }

                //find closest road unit
                bool containsClosestRoad = false;

                // The search ring is clamped to the grid. A side clamped onto the footprint itself
                // is skipped by the minX > checkMinX tests and their like below.
                int checkMinX = Mathf.Max(0, minX-roadAdjacencyDistance);
                int checkMaxX = Mathf.Min(m_numUnitsAcross-1, maxX + roadAdjacencyDistance);
                int checkMinY = Mathf.Max(0, minY-roadAdjacencyDistance);
                int checkMaxY = Mathf.Min(m_numUnitsDown-1, maxY + roadAdjacencyDistance);

                // Larger than any Manhattan distance on the grid, so the first road found always
                // replaces it.
                float roadSqDist = m_numUnitsAcross + m_numUnitsDown;

                // Only the ring's outer columns and rows are checked, not the cells between them
                // and the footprint. With roadAdjacencyDistance 1, that ring is exactly the cells
                // touching the footprint.
                for(int y = checkMinY; y <= checkMaxY; y++)
                {
                    if(minX > checkMinX && weighting[checkMinX][y].onRoad)
                    {
                        // Distance is Manhattan, in cells, from the footprint centre.
                        float squareSqDist = Mathf.Abs(checkMinX-decorationUnitX) + Mathf.Abs(y-decorationUnitY);
                        if(squareSqDist < roadSqDist)
                        {
                            roadSqDist = squareSqDist;
                            closestRoadX = checkMinX;
                            closestRoadY = y;
                        }
                        containsClosestRoad = true;
                    }

                    if(maxX < checkMaxX && weighting[checkMaxX][y].onRoad)
                    {
                        float squareSqDist = Mathf.Abs(checkMaxX-decorationUnitX) + Mathf.Abs(y-decorationUnitY);
                        if(squareSqDist < roadSqDist)
                        {
                            roadSqDist = squareSqDist;
                            closestRoadX = checkMaxX;
                            closestRoadY = y;
                        }
                        containsClosestRoad = true;
                    }
                }
                for(int x = checkMinX; x <= checkMaxX; x++)
                {
                    if(minY > checkMinY && weighting[x][checkMinY].onRoad)
                    {
                        float squareSqDist = Mathf.Abs(x-decorationUnitX) + Mathf.Abs(checkMinY-decorationUnitY);
                        if(squareSqDist < roadSqDist)
                        {
                            roadSqDist = squareSqDist;
                            closestRoadX = x;
                            closestRoadY = checkMinY;
                        }
                        containsClosestRoad = true;
                    }

                    if(maxY < checkMaxY && weighting[x][checkMaxY].onRoad)
                    {
                        float squareSqDist = Mathf.Abs(x-decorationUnitX) + Mathf.Abs(checkMaxY-decorationUnitY);
                        if(squareSqDist < roadSqDist)
                        {
                            roadSqDist = squareSqDist;
                            closestRoadX = x;
                            closestRoadY = checkMaxY;
                        }
                        containsClosestRoad = true;
                    }
                }

                // Drops prefab entries with no name, entries that must not hide roads when a road
                // lies ahead, and entries whose road-adjacency rule doesn't match the search
                // result.
                for(int j = 0; j < prefabs.Length; j++)
                {
                    if(prefabs[j].prefabName == string.Empty)
                        continue;

                    if(isAheadOfRoad && prefabs[j].mustNotHideRoads)
                        continue;

                    if(containsClosestRoad)
                    {
                        if(prefabs[j].roadAdjacency == IncidentalDecorationGenerator.RoadAdjacency.MustBeAwayFromRoad)
                            continue;
                    }
                    else if(prefabs[j].roadAdjacency == IncidentalDecorationGenerator.RoadAdjacency.MustBeNextToRoad)
                        continue;

                    possiblePrefabs.Add(prefabs[j]);
                }

                if(possiblePrefabs.Count > 0)
                {
                    DecorationPrefab prefab = possiblePrefabs[Random.Range(0, possiblePrefabs.Count)];

                    // Prefabs are loaded from Resources on first use and cached on the shared
                    // entry, so later placements skip the load. The load time is added to
                    // m_timeSpentLoadingPrefabs.
                    if(prefab.prefab == null)
                    {
                        float startTime = Time.realtimeSinceStartup;
                        prefab.prefab = Resources.Load("Filler_Objects/" + prefab.prefabName) as GameObject;
                        m_timeSpentLoadingPrefabs += Time.realtimeSinceStartup - startTime;
                    }

                    GameObject decorationObject = Object.Instantiate(prefab.prefab) as GameObject;
                    // Moves from the square's centre by the footprint centre's offset in cells;
                    // the next lines set the height to 0.
                    Vector3 displacment = square.bounds.center + Vector3.right * unitWidth* (decorationUnitX - square.x) + Vector3.forward * unitWidth * (decorationUnitY - square.y);
                    decorationObject.transform.parent = DecorationsContainer.Instance().transform;
                    decorationObject.transform.position = new Vector3(displacment.x, 0, displacment.z);

                    switch(prefab.rotation)
                    {
                    case Rotation.RandomRightAngles:
                        decorationObject.transform.rotation = Quaternion.AngleAxis(90*Random.Range(0, 4), Vector3.up);
                        break;
                    case Rotation.Random:
                        decorationObject.transform.rotation = Quaternion.AngleAxis(Random.Range(0, 360), Vector3.up);
                        break;
                    case Rotation.FaceRoad:
                        // Faces from the footprint centre towards the cell at closestRoadX and
                        // closestRoadY.
                        decorationObject.transform.rotation = Quaternion.LookRotation(new Vector3(closestRoadX-decorationUnitX, 0, closestRoadY-decorationUnitY));
                        break;
                    }

                    IncidentalDecoration decoration = decorationObject.AddComponent<IncidentalDecoration>();
                    // width / 2 is integer division before scaling: width 3 with unitWidth 10
                    // gives a radius of 10, and width 4 gives 20.
                    decoration.m_radius = decorations[decorationIndex].width / 2 * unitWidth;
                    m_placedObjects.Add(decoration);
                }

                // Footprint cells become onDecoration and count toward ground cover whether or not
                // an object was made, so that area stays empty.
                for(int x = minX; x <= maxX; x++)
                {
                    for(int y = minY; y <= maxY; y++)
                    {
                        SurveySquare footprintSquare = weighting[x][y];
                        m_decorationSquaresCovered++;
                        footprintSquare.onDecoration = true;
                    }
                }
            }
        }

        square.selected = true;

        // Must follow the marking, so the new footprint shrinks the neighbouring free areas before
        // the next pick.
        CalcSquareWeights();
    }

    void CalcInitialSquareWeights()
    {
        // For each free square, maxSize is the side of the largest all-free square of cells that
        // has it as its lowest x and y corner. Squares are bucketed by that size, and the first
        // square of the largest bucket becomes m_bestSquare. Blocked squares get 0 and join no
        // bucket.
        m_currentIteration = 0;
        m_squaresPerMaxSize.Clear();
        float startTime = Time.realtimeSinceStartup;
        m_bestSquare = null;

        for(int x = 0; x < m_numUnitsAcross; x++)
        {
            for(int y = 0; y < m_numUnitsDown; y++)
            {
                SurveySquare square = weighting[x][y];
                if(square.IsBlocked())
                {
                    square.maxSize = 0;
                    continue;
                }

                //grow the free area diagonally until it touches a blocked square
                bool blocked = false;
                // Keeps the grown area inside the grid.
                int sizeLimit = Mathf.Min(m_numUnitsAcross - x, m_numUnitsDown - y);
                square.maxSize = 1;
                while(square.maxSize < sizeLimit)
                {
                    // Each step tests the new row at edgeY, the new column at edgeX and their
                    // corner. For a square at (0,0) with (2,0) blocked: size 1 tests (0,1), (1,0)
                    // and (1,1) and, if they are free, grows to 2; size 2 tests column 2, hits
                    // (2,0) and stops at 2.
                    int edgeX = x + square.maxSize;
                    int edgeY = y + square.maxSize;

                    for(int ix = x; ix < edgeX; ix++)
                        blocked |= weighting[ix][edgeY].IsBlocked();

                    for(int iy = y; iy < edgeY; iy++)
                        blocked |= weighting[edgeX][iy].IsBlocked();

                    blocked |= weighting[edgeX][edgeY].IsBlocked();

                    if(blocked)
                        break;

                    square.maxSize++;
                }

                square.recalcIteration = 0;

                // Creating a list for a size also creates lists for every smaller size, so
                // CalcSquareWeights can always move a shrunk square into a bucket that exists.
                if(!m_squaresPerMaxSize.ContainsKey(square.maxSize))
                {
                    m_squaresPerMaxSize[square.maxSize] = new List<SurveySquare>();
                    for(int size = square.maxSize - 1; size > 0; size--)
                    {
                        if(!m_squaresPerMaxSize.ContainsKey(size))
                            m_squaresPerMaxSize[size] = new List<SurveySquare>();
                    }
                }
                m_squaresPerMaxSize[square.maxSize].Add(square);
            }
        }

        List<int> sizes = new List<int>(m_squaresPerMaxSize.Keys);
        // Descending order, so sizes[0] is the largest free area.
        sizes.Sort(delegate(int a, int b) { return b.CompareTo(a); });

        if(sizes.Count > 0)
        {
            int largest = sizes[0];
            m_bestSquare = m_squaresPerMaxSize[largest][0];
        }

        mTimeSpentCalcSquareWeights += Time.realtimeSinceStartup - startTime;
    }

    void CalcSquareWeights()
    {
        // Recomputes maxSize after a placement, scanning buckets from largest down. Only
        // onDecoration is tested, because the other blocking flags don't change between
        // placements. Growth is capped at the bucket size, because free areas only shrink.
        m_currentIteration++;
        float startTime = Time.realtimeSinceStartup;
        m_bestSquare = null;

        List<int> sizes = new List<int>(m_squaresPerMaxSize.Keys);
        sizes.Sort(delegate(int a, int b) { return b.CompareTo(a); });

        List<SurveySquare> changedSquares = new List<SurveySquare>(128);
        for(int k = 0; k < sizes.Count; k++)
        {
            int size = sizes[k];
            // Size of the next smaller bucket, or 0 after the last one.
            int nextSize = (k < sizes.Count - 1) ? sizes[k+1] : 0;
            List<SurveySquare> squares = m_squaresPerMaxSize[size];

            foreach(SurveySquare square in squares)
            {
                // Covered squares drop to 0 and leave the buckets for good.
                if(square.onDecoration)
                {
                    square.maxSize = 0;
                    changedSquares.Add(square);
                    continue;
                }

                int x = square.x;
                int y = square.y;
                square.maxSize = 1;
                while(square.maxSize < size)
                {
                    int edgeX = x + square.maxSize;
                    int edgeY = y + square.maxSize;
                    bool hitDecoration = false;

                    for(int ix = x; ix < edgeX && !hitDecoration; ix++)
                        hitDecoration = weighting[ix][edgeY].onDecoration;

                    for(int iy = y; iy < edgeY && !hitDecoration; iy++)
                        hitDecoration = weighting[edgeX][iy].onDecoration;

                    if(hitDecoration || weighting[edgeX][edgeY].onDecoration)
                        break;

                    square.maxSize++;
                }

                // Changed squares are moved after the loop, because the list can't change while it
                // is being enumerated.
                if(square.maxSize != size)
                    changedSquares.Add(square);

                // The first square with the largest size wins ties. Finding one that keeps the
                // full bucket size ends the bucket early, since none there can be larger. Squares
                // not yet visited keep their older size, which stays an upper bound and is
                // rechecked in a later call.
                if(m_bestSquare == null || m_bestSquare.maxSize < square.maxSize)
                {
                    m_bestSquare = square;
                    if(m_bestSquare.maxSize == size)
                        break;
                }
            }

            foreach(SurveySquare changed in changedSquares)
            {
                squares.Remove(changed);
                // Moves the square to the bucket of its new size, which exists because smaller
                // keys were created in CalcInitialSquareWeights.
                if(changed.maxSize > 0)
                    m_squaresPerMaxSize[changed.maxSize].Add(changed);
            }
            changedSquares.Clear();

            // Stops once the best square is at least the next bucket's key, since no square in
            // smaller buckets can exceed its key. Otherwise squares that were just moved down are
            // rechecked in the next bucket.
            if(m_bestSquare != null && m_bestSquare.maxSize >= nextSize)
                break;
        }

        mTimeSpentCalcSquareWeights += Time.realtimeSinceStartup - startTime;
    }

    public enum RoadAdjacency
    {
        Either,
        MustBeNextToRoad,
        MustBeAwayFromRoad,
    }

    public enum Rotation
    {
        Fixed,
        RandomRightAngles,
        Random,
        FaceRoad,
    }

    [System.Serializable]
    public class DecorationPrefab
    {
        public GameObject prefab;
        public string prefabName;
        public bool mustNotHideRoads;
        public RoadAdjacency roadAdjacency;
        public Rotation rotation = Rotation.RandomRightAngles;
    }

    [System.Serializable]
    public class DecorationList
    {
        public int width;
        public int maxCount;
        [HideInInspector]
        public int remainingCount;
        public DecorationPrefab[] prefabs;

        public int GetMaxCount()
        {
            // On slow or low-quality devices the count is cut to a quarter when heading to the
            // enemy base and to a half otherwise, using integer division: maxCount 10 gives 2 or
            // 5.
            if(DeviceTweaks.IsSlowDevice() || DeviceTweaks.GetGfxLevel() == DeviceTweaks.eGfxLevel.LOW)
            {
                return GameStateController.Instance().GetTargetState() == GameStateController.eState.EnemyBase ? maxCount / 4 : maxCount / 2;
            }

            return maxCount;
        }
    }

    //A square that surveys a part of the world
    public class SurveySquare
    {
        public SurveySquare()
        {
        }

        public int x, y;
        public Bounds bounds;
        public bool onRoad;
        public bool onDecoration;
        public bool onWater;
        public bool onGround;
        /// <summary>
        /// Set in GenerateDecorationPositions when a road lies further along +y in the same column.
        /// </summary>
        public bool aheadOfRoad;
        public int temporaryExclusion;

        /// <summary>
        /// Side in cells of the largest free square anchored at this square, or 0 when it is
        /// blocked or covered.
        /// </summary>
        public int maxSize;
        public bool selected;

        public bool IsBlocked()
        {
            // A square not marked as ground counts as blocked, so only ground squares can hold
            // decorations.
            return onRoad || onDecoration || onWater || onGround == false || temporaryExclusion > 0;
        }

        public int recalcIteration;
    }

    void OnDrawGizmosSelected()
    {
        // Draws each square as a flat cube in the editor, positioned from boundsMin alone.
        Vector3 offset = Vector3.up;
        Vector3 across = Vector3.right * unitWidth;
        Vector3 down = Vector3.forward * unitWidth;



        Vector3 upSize = Vector3.one * unitWidth * 0.95f;
        upSize.y = 0.01f;

        if(weighting == null)
            return;

        for(int x = 0; x < weighting.Length; x++)
        {
            for(int y = 0; y < weighting[x].Length; y++)
            {
                Vector3 centre = boundsMin + (x + 0.5f)*across + (y + 0.5f)*down;

                SurveySquare square = weighting[x][y];

                // Grey brightens with free size and reaches 0.48 at maxSize 4. Later assignments
                // override earlier ones, so the best square shows magenta over road red, water
                // blue, decoration green and selected yellow.
                float col = 0.2f + 0.07f * square.maxSize;
                Gizmos.color = square.selected ? Color.yellow : new Color(col, col, col, 0.7f);
                if(square.onDecoration)
                    Gizmos.color = Color.green;
                if(square.onWater)
                    Gizmos.color = Color.blue;
                if(square.onRoad)
                    Gizmos.color = Color.red;
                if(square == m_bestSquare)
                    Gizmos.color = Color.magenta;

                Gizmos.DrawCube(centre + offset, upSize);
            }
        }

        Gizmos.color = Color.white;

        // Only whole 6x6 blocks are outlined, because integer division drops a partial last block.
        for(int x = 0; x < weighting.Length/6; x++)
        {
            for(int y = 0; y < weighting[x].Length/6; y++)
            {
                Vector3 centre = boundsMin + (x + 0.5f)*6*across + (y + 0.5f)*6*down;
                Gizmos.DrawWireCube(centre + offset, upSize*6);
            }
        }

        Gizmos.color = Color.white;
    }

    int GetMaxDecorations()
    {
        // Uses the same device scaling as GetMaxCount: maxDecorations 10 gives 2 when heading to
        // the enemy base on a low device, and 5 otherwise.
        if(DeviceTweaks.IsSlowDevice() || DeviceTweaks.GetGfxLevel() == DeviceTweaks.eGfxLevel.LOW)
        {
            if(GameStateController.Instance().GetTargetState() == GameStateController.eState.EnemyBase)
                return maxDecorations / 4;
            else
                return maxDecorations / 2;
        }

        return maxDecorations;
    }
}
