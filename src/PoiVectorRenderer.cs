/*
 * Turns one point of interest's vector data into map geometry on named child renderers: sea and
 * ground surfaces from coastline processing, road and path lines, and grass and water surfaces.
 * Callers hand over data with SetVectorData and set the area with UpdateBounds before calling
 * Build, which reads both. Build passes the vectors and bounds to VectorCleaner.CleanWays, draws
 * sea and ground, then sorts the ways and sends each way that overlaps the bounds to a line or
 * surface builder. Clear empties every renderer that was found. Awake stores the instance in a
 * static field that Instance returns.
 */
using System.Collections.Generic;
using UnityEngine;


public class PoiVectorRenderer : MonoBehaviour
{
	public Material		m_groundMaterialWorldUVs;
	public Material		m_groundMaterialModelUVs;

	private BatchLineRenderer	m_roadRenderer;
	private BatchLineRenderer	m_pathRenderer;
	private BatchLineRenderer	m_fakeRoadRenderer;
	private BatchLineRenderer	m_minorRoadRenderer;
	private SurfaceRenderer		m_grassRenderer;
	private SurfaceRenderer		m_waterRenderer;
	private SurfaceRenderer		m_seaRenderer;
	private SurfaceRenderer3d	m_groundRenderer;

	private PoiVectors	m_vectors;
	private MapBounds	m_bounds;

	private Vector3		m_initialLocalPosition;

	private bool m_worldSpaceGroundUVs = true;

	private float m_widthScale = 1f;
	
	/// <summary>
	/// Children are looked up by name, and any that are missing stay null and are skipped
	/// everywhere except SetWidthScale. The render queues layer the map from back to front, with
	/// lower values drawn first: sea 3, ground sides 4, ground top 5, water 6, grass 7, fake roads
	/// 10, paths 11, then main and minor roads both 12. The local position is captured here so
	/// Build can restore it.
	/// </summary>
	void Awake()
	{
		g_instance = this;
		m_roadRenderer		= GameObjectUtils.GetChildComponent<BatchLineRenderer>(transform, "Road"	   );
		m_pathRenderer		= GameObjectUtils.GetChildComponent<BatchLineRenderer>(transform, "Path"	   );
		m_fakeRoadRenderer	= GameObjectUtils.GetChildComponent<BatchLineRenderer>(transform, "FakeRoads"  );
		m_minorRoadRenderer = GameObjectUtils.GetChildComponent<BatchLineRenderer>(transform, "MinorRoad"  );
		m_grassRenderer		= GameObjectUtils.GetChildComponent<SurfaceRenderer>(transform, "Grass"		   );
		m_waterRenderer		= GameObjectUtils.GetChildComponent<SurfaceRenderer>(transform, "Water"		   );
		m_seaRenderer		= GameObjectUtils.GetChildComponent<SurfaceRenderer>(transform, "Sea"		   );
		m_groundRenderer	= GameObjectUtils.GetChildComponent<SurfaceRenderer3d>(transform, "Ground"	   );
		if (m_groundRenderer && m_groundRenderer.sideMaterial != null)
			m_groundRenderer.sideMaterial.renderQueue = 4;
		if (m_groundRenderer && m_groundRenderer.topMaterial != null)
			m_groundRenderer.topMaterial.renderQueue = 5;
		if (m_roadRenderer)
			m_roadRenderer.gameObject.renderer.material.renderQueue = 12;
		if (m_minorRoadRenderer)
			m_minorRoadRenderer.gameObject.renderer.material.renderQueue = 12;
		if (m_pathRenderer)
			m_pathRenderer.gameObject.renderer.material.renderQueue = 11;
		if (m_fakeRoadRenderer)
			m_fakeRoadRenderer.gameObject.renderer.material.renderQueue = 10;
		if (m_grassRenderer)
			m_grassRenderer.gameObject.renderer.material.renderQueue = 7;
		if (m_waterRenderer)
			m_waterRenderer.gameObject.renderer.material.renderQueue = 6;
		if (m_seaRenderer)
			m_seaRenderer.gameObject.renderer.material.renderQueue = 3;
		m_initialLocalPosition = transform.localPosition;
	}

	private static PoiVectorRenderer g_instance = null;

	public void Clear()
	{
		if (m_groundRenderer) m_groundRenderer.Clear();
		if (m_roadRenderer) m_roadRenderer.Clear();
		if (m_minorRoadRenderer) m_minorRoadRenderer.Clear();
		if (m_pathRenderer)	m_pathRenderer.Clear();
		if (m_fakeRoadRenderer) m_fakeRoadRenderer.Clear();
		if (m_grassRenderer) m_grassRenderer.Clear();
		if (m_waterRenderer) m_waterRenderer.Clear();
		if (m_seaRenderer) m_seaRenderer.Clear();
	}

	/// <summary>
	/// The two span values are passed unchanged to MapBounds. Build, the culling test and the sea
	/// and ground rectangles all read m_bounds, so this must run before Build.
	/// </summary>
	public void UpdateBounds(MapCoord coord)
	{
		m_bounds = new MapBounds(coord, 0.0096f, 0.015f);
	}

	public void SetVectorData(PoiVectors vectors)
	{
		m_vectors = vectors;
	}

	public void Build()
	{
		if (m_vectors == null) return;

		// Restore local position
		transform.localPosition = m_initialLocalPosition;
		VectorCleaner.CleanWays(m_vectors, m_bounds);
		BuildSea(m_seaRenderer);
		BuildGround(m_groundRenderer);

		List<MapWay> waysList = new List<MapWay>(m_vectors.Ways.Values);
		
		// The resulting order puts closed ways first and open ways after them, in ascending node
		// count. For example, open ways of 5 and 3 nodes come out as 3 then 5. List.Sort is not
		// stable, so ways that compare equal, such as any two closed ways, can come out in any
		// order.
		waysList.Sort(delegate(MapWay a, MapWay b) 
		              {
			if(!b.IsClosed() && !a.IsClosed())
			{
				return a.nodes.Count.CompareTo(b.nodes.Count);
			}
			else
			{
				// When both ways are closed this returns 0, so closed ways compare as equal to each
				// other.
				return a.IsClosed() == b.IsClosed() ? 0 : (a.IsClosed() ? -1 : 1);
			}
		});

		foreach(MapWay way in waysList)
		{
			// This is a bounding-box overlap test between the way's min and max coordinates and
			// the map bounds, so a way that crosses the area is kept even when none of its nodes
			// lie inside it.
			if(way.minCoord.Latitude <= m_bounds.MaxCoord.Latitude &&
			   way.minCoord.Longitude <= m_bounds.MaxCoord.Longitude &&
			   way.maxCoord.Latitude >= m_bounds.MinCoord.Latitude &&
			   way.maxCoord.Longitude >= m_bounds.MinCoord.Longitude)
			{
				if(way.areaFlag == MapWay.eAreaFlag.NONE)
				{
					// Ways with no area flag are routed to a line renderer in this order: a way
					// that is not real goes to fake roads before the main-road and minor-road
					// flags are checked, and anything left goes to paths.
					BatchLineRenderer roadRenderer = null;
					if(!way.m_isReal)
					{
						roadRenderer = m_fakeRoadRenderer;
					}
					else if(way.isMainRoad)
					{
						roadRenderer = m_roadRenderer;
					}
					else if(way.isMinorRoad)
					{
						roadRenderer = m_minorRoadRenderer;
					}
					else
					{
						roadRenderer = m_pathRenderer;
					}
					BuildWay(way.nodes, way.wayId, roadRenderer);
				}
				else if(way.areaFlag == MapWay.eAreaFlag.GRASS)
				{
					BuildSurface(way.nodes, m_grassRenderer, false);
				}
				else if(way.areaFlag == MapWay.eAreaFlag.WATER)
				{
					BuildSurface(way.nodes, m_waterRenderer, false);
				}
			}
		}
	}

	#region Linear Buildings

	bool IsNodeVisible(int nodeID)
	{
		return m_bounds.Contains(m_vectors.Nodes[nodeID]);
	}

	Vector3 GetNodePos(int nodeID)
	{
		return MapUtils.MapToLocalPos(m_vectors.Nodes[nodeID]);
	}

	/// <summary>
	/// Looks for a neighbour of nodeID along other ways that continues the line in the direction
	/// bestDir. It collects the node before and after nodeID in every other way that contains it,
	/// then keeps the one with the largest dot product. With findNextNode true it scores sibling
	/// minus node, which favours nodes ahead; otherwise it scores node minus sibling, which favours
	/// nodes behind. The dot product is not normalised, so longer offsets score higher. Example:
	/// node at (0,0), bestDir (1,0), forward search, siblings at (2,1) and (-1,0) score 2 and -1,
	/// so (2,1) wins.
	/// </summary>
	int GetSiblingWayNode(int wayID, int nodeID, Vector2 bestDir, bool findNextNode)
	{
		Vector3 nodePos = GetNodePos(nodeID);
		int siblingStart = -1;
		float siblingDot = -1f;

		List<int> nodeSiblings = new List<int>();
		foreach(KeyValuePair<int, MapWay> w in m_vectors.Ways)
		{
			// Don't consider the same way
			int nodeIndex = w.Value.nodes.IndexOf(nodeID);
			if(w.Key != wayID && nodeIndex >= 0)
			{
				if(nodeIndex > 0)
					nodeSiblings.Add(w.Value.nodes[nodeIndex - 1]);
				
				if(nodeIndex < w.Value.nodes.Count - 1) 
					nodeSiblings.Add(w.Value.nodes[nodeIndex + 1]);
			}
		}

		foreach(int node in nodeSiblings)
		{
			Vector3 siblingPos = GetNodePos(node);
			float sDot = 0f;
			if(findNextNode)
			{
				sDot = Vector3.Dot(bestDir, siblingPos - nodePos);
			}
			else
			{
				sDot = Vector3.Dot(nodePos - siblingPos, bestDir);
			}

			if(sDot > siblingDot)
			{
				siblingDot = sDot;
				siblingStart = node;
			}
		}

		// No siblings
		if(siblingDot < 0f) return nodeID;

		return siblingStart;
	}

	void BuildWay(List<int> nodes, int wayID, BatchLineRenderer lineRenderer)
	{
		if(lineRenderer == null) return;
		// Each segment gets its neighbouring points as prevPos and afterNextPos, which the line
		// renderer can use to join segments; at open ends they fall back to the segment's own
		// endpoints.
		for(int i = 0; i < nodes.Count - 1; ++i)
		{
			// A segment is drawn when either endpoint lies inside the bounds, so segments that
			// leave the area are not cut off at its edge.
			if(IsNodeVisible(nodes[i]) || IsNodeVisible(nodes[i + 1]))
			{
				Vector3 currPos = GetNodePos(nodes[i]);
				Vector3 nextPos = GetNodePos(nodes[i + 1]);
				Vector3 prevPos = currPos;
				Vector3 afterNextPos = nextPos;

				if (i > 0)
				{
					prevPos = GetNodePos(nodes[i-1]);
				}
				else
				{
					if (nodes[i] == nodes[nodes.Count-1])
					{
						// We are a closed loop, so prev node is the second last one
						prevPos = GetNodePos(nodes[nodes.Count-2]);
					}
					else
					{
						// Find a node connected to this way
						Vector2 bestDir = (Vector2)(nextPos - currPos);
						int node = GetSiblingWayNode(wayID, nodes[i], bestDir, false);
						// If the search returns the next node itself, it would double back along
						// this segment, so that result is ignored and prevPos stays at currPos.
						if(node >= 0 && node != nodes[i + 1])
						{
							prevPos = GetNodePos(node);
						}
					}
				}
	
				if (i < nodes.Count-2)
				{
					afterNextPos = GetNodePos(nodes[i+2]);
				}
				else
				{
					if (nodes[i+1] == nodes[0])
					{
						// We are a closed loop, so the next nextnode is the second node
						afterNextPos = GetNodePos(nodes[1]);
					}
					else 
					{
						// Find a node connected to next way node
						Vector2 bestDir = (Vector2)(nextPos - currPos);
						int node = GetSiblingWayNode(wayID, nodes[i + 1], bestDir, true);
						if(node >= 0 && node != nodes[i])
						{
							afterNextPos = GetNodePos(node);
						}
					}
				}

				lineRenderer.AddLine(currPos, nextPos, prevPos, afterNextPos);
			}
		}
	}

	/// <summary>
	/// The last node is left out of both the visibility test and the point list, which drops the
	/// repeated closing node of a way whose last node equals its first. The surface is added whole
	/// if any remaining node is inside the bounds.
	/// </summary>
	void BuildSurface(List<int> nodes, SurfaceRenderer surfaceRenderer, bool debug = false)
	{
		if(surfaceRenderer == null) return;
		
		bool show = false;
		for(int i = 0; i < nodes.Count - 1 && !show; ++i)
		{
			show |= IsNodeVisible(nodes[i]);
		}
		
		if(show == false) return;
		
		List<Vector3> nodePositions = new List<Vector3>();
		for(int i = 0; i < nodes.Count - 1; ++i)
		{
			nodePositions.Add(GetNodePos(nodes[i]));
		}
		
		surfaceRenderer.AddPointsXY(nodePositions);
	}

	#endregion

	/// <summary>
	/// The sea renderer is only fed when the processor returns at least one coastline. Points are
	/// placed at the ground renderer's surface depth, so this step reads m_groundRenderer.
	/// </summary>
	void BuildSea(SurfaceRenderer surfaceRenderer)
	{
		if(surfaceRenderer == null) return;

		CoastlineProcessor processor = new CoastlineProcessor(m_vectors, CoastlineProcessor.eBuildMode.SEA);

		Vector3 boundsMin = m_bounds.WorldCentre - (m_bounds.WorldSize * 0.5f);
		Vector3 boundsMax = m_bounds.WorldCentre + (m_bounds.WorldSize * 0.5f);

		Bounds2d bounds = new Bounds2d(boundsMin.x, boundsMin.y, boundsMax.x, boundsMax.y);
		processor.SetProcessingBounds(bounds);
		processor.Process();

		List<Vector3> seaPoints = new List<Vector3>();

		CoastlinesProcessed cp = processor.CoastlinesProcessed;
		if(cp.CoastlinesToRender.Count > 0)
		{
			int polyCount = 0;
			for(int i = 0; i < cp.CoastlinesToRender.Count; ++i)
			{
				// Only coastlines that can form a polygon and lie inside the bounds are used, and
				// the point list is cleared after each one so every coastline becomes its own
				// polygon.
				if(cp.CoastlinesToRender[i].CanMakePolygon && bounds.IsInside(cp.CoastlinesToRender[i].Points))
				{
					foreach(Vector2 p in cp.CoastlinesToRender[i].Points)
					{
						seaPoints.Add(new Vector3(p.x, p.y, m_groundRenderer.m_surfaceDepth));
					}

					surfaceRenderer.AddPointsXY(seaPoints);
					seaPoints.Clear();
					++polyCount;
				}
			}

			// When coastlines exist but none of them was usable, the whole bounds rectangle is
			// filled as sea.
			if(polyCount == 0)
			{
				seaPoints.Add(new Vector3(boundsMin.x, boundsMin.y, m_groundRenderer.m_surfaceDepth));
				seaPoints.Add(new Vector3(boundsMax.x, boundsMin.y, m_groundRenderer.m_surfaceDepth));
				seaPoints.Add(new Vector3(boundsMax.x, boundsMax.y, m_groundRenderer.m_surfaceDepth));
				seaPoints.Add(new Vector3(boundsMin.x, boundsMax.y, m_groundRenderer.m_surfaceDepth));
				surfaceRenderer.AddPointsXY(seaPoints);
			}
		}
	}

	/// <summary>
	/// Land polygons come from the same coastline processing as the sea, but in LAND mode and
	/// without the polygon check. When none lands inside the bounds, a grid covering the bounds is
	/// added instead.
	/// </summary>
	void BuildGround(SurfaceRenderer3d surfaceRenderer)
	{
		if(surfaceRenderer == null) return;

		CoastlineProcessor processor = new CoastlineProcessor(m_vectors, CoastlineProcessor.eBuildMode.LAND);

		Vector3 boundsMin = m_bounds.WorldCentre - (m_bounds.WorldSize * 0.5f);
		Vector3 boundsMax = m_bounds.WorldCentre + (m_bounds.WorldSize * 0.5f);

		Bounds2d bounds = new Bounds2d(boundsMin.x, boundsMin.y, boundsMax.x, boundsMax.y);
		processor.SetProcessingBounds(bounds);
		processor.Process();
		
		List<Vector3> landPoints = new List<Vector3>();

		int polyCount = 0;
		CoastlinesProcessed cp = processor.CoastlinesProcessed;
		if(cp.CoastlinesToRender.Count > 0)
		{
			for(int i = 0; i < cp.CoastlinesToRender.Count; ++i)
			{
				if(bounds.IsInside(cp.CoastlinesToRender[i].Points))
				{
					foreach(Vector2 p in cp.CoastlinesToRender[i].Points)
					{
						landPoints.Add(p);
					}
					
					surfaceRenderer.AddPointsXY(landPoints, true);
					landPoints.Clear();
					++polyCount;
				}
			}

		}

		// No real land, use a fake surface
		if(polyCount == 0)
		{
			surfaceRenderer.AddGridXY(boundsMin, boundsMax, 7);
		}

		// Assign material AFTER AddPointsXY calls that clear the previous attached materials
		Material populatedRectMat = new Material(m_worldSpaceGroundUVs ? m_groundMaterialWorldUVs : m_groundMaterialModelUVs);
		populatedRectMat.renderQueue = 5;
		surfaceRenderer.topMaterial = populatedRectMat;
	}

	/// <summary>
	/// The value only takes effect on the next Build, through BuildGround.
	/// </summary>
	public bool WorldSpaceGroundUVs
	{
		set
		{
			m_worldSpaceGroundUVs = value;
		}
	}

	/// <summary>
	/// Returns null until some instance has run Awake, and afterwards returns whichever instance
	/// ran it most recently.
	/// </summary>
	public static PoiVectorRenderer Instance()
	{
		return g_instance;
	}

	/// <summary>
	/// Widths are scaled by the ratio of the new scale to the previous one, so each width always
	/// equals its starting value times the current scale. For example, width 2 at scale 1 becomes 3
	/// at 1.5, then 6 at 3. A scale of 0 leaves nothing to divide by on the next call.
	/// </summary>
	public void SetWidthScale(float widthScale)
	{
		m_roadRenderer.m_lineWidth		 *= widthScale / m_widthScale;
		m_pathRenderer.m_lineWidth		 *= widthScale / m_widthScale;
		m_fakeRoadRenderer.m_lineWidth	 *= widthScale / m_widthScale;
		m_minorRoadRenderer.m_lineWidth  *= widthScale / m_widthScale;

		m_widthScale = widthScale;
	}
}
