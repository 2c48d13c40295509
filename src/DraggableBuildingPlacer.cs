/*
 * Lets a building be dragged across the ground plane and decides whether each position is valid,
 * snapping it beside the nearest road connection and colouring it green or red. Press and drag
 * handlers raycast the pointer onto the y = 0 plane and pass the result to TryToPlaceAtLocation.
 * That method clamps to the base square, checks road distance, road overlap, other placers and an
 * optional callback, and records a PlacementState. SetRepositionMode must run before highlighting
 * is used, because it collects the renderers and creates the placement circle that
 * SetPlacementState updates. SetPlacedMode restores materials, relaxes the checks and reports
 * whether the footprint touches water.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DraggableBuildingPlacer : TrackedObject<DraggableBuildingPlacer>
{
	/// <summary>
	/// Raised by OnPress with this placer: start on press down, end on release.
	/// </summary>
	public delegate void DragDelegate(DraggableBuildingPlacer draggable);
	public event DragDelegate startDragEvent;
	public event DragDelegate endDragEvent;
	
	/// <summary>
	/// Result of the last placement attempt, and only Success counts as placed. Unknown is the
	/// initial value and is also set when the optional check fails or no spiral position works.
	/// </summary>
	public enum PlacementState
	{
		Success,
		TooFarFromRoad,
		OverlappingBuilding,
		OutsideBase,
		Unknown
	}

	/// <summary>
	/// Multiplier from radiusBuildings to the side length of the cube tested against water in
	/// SetPlacedMode; with radius 8 the cube is 28.8 units wide.
	/// </summary>
	private const float RADIUS_TO_WATER_BOUNDING_BOX_SCALE = 3.6f;

	/// <summary>
	/// When true, a position overlapping a road connection is kept instead of reverting to the
	/// previous transform.
	/// </summary>
	public bool allowInvalidPlacement = false;

	/// <summary>
	/// Materials captured in SetRepositionMode, index-matched to renderers and restored by
	/// SetPlacedMode.
	/// </summary>
	private Material[] m_previousMaterials;
	private Material m_redMaterial;
	private Material m_greenMaterial;
	/// <summary>
	/// One-shot request consumed by Update, which re-runs placement at the current position and
	/// clears the flag.
	/// </summary>
	public bool m_tryToPlaceAtCurrentLocation = false;
	/// <summary>
	/// When set, the building is turned after alignment so its forward axis stays within 45 degrees
	/// of world -Z.
	/// </summary>
	public bool m_mustFaceForwards = false;

	/// <summary>
	/// Placement circle created in SetRepositionMode; its state names are Good, Bad, GoodPressed
	/// and BadPressed.
	/// </summary>
	private GOStateMachine m_placementCircleState;

	private bool m_pressed = false;
	/// <summary>
	/// Offset from the pointer's ground hit to the building position, captured on press so dragging
	/// keeps the grab point under the pointer.
	/// </summary>
	private Vector3 m_groundPosOffset;

    public Transform m_transform;
    private Plane m_groundPlane;
    /// <summary>
    /// Nearest good connection from the last online placement attempt; exposed through
    /// GetClosestConnection and drawn as gizmos.
    /// </summary>
    private NavPointManager.Connection m_closestConnection = null;
    /// <summary>
    /// Last point of interest for gizmo drawing: the pointer hit, the requested position or the
    /// road-clearance check point.
    /// </summary>
    private Vector3 groundPos;

    /// <summary>
    /// Filled by SetRepositionMode and recoloured by SetPlacementState; until then it is empty and
    /// highlighting changes no materials.
    /// </summary>
    private List<Renderer> renderers = new List<Renderer>();
    private List<BatchableRenderer> m_batchableRenderers = new List<BatchableRenderer>();

    /// <summary>
    /// Passed to AlignTransformWithConnection and compared with radiusRoads to decide whether the
    /// road-clearance check point is pulled back.
    /// </summary>
    public float distanceFromRoad = 10f;

    /// <summary>
    /// radiusRoads is the clearance tested against road connections; radiusBuildings is the
    /// footprint radius used for base clamping and for spacing between buildings.
    /// </summary>
    public float radiusRoads = 8f;
    public float radiusBuildings = 8f;
    /// <summary>
    /// A drag farther than this from the nearest good connection is rejected as TooFarFromRoad;
    /// zero or less disables that check.
    /// </summary>
    public float maxDistanceToSnapToRoad = 20f;

	public bool highlightSuccessResult = true;
	public bool testForBuildingOverlap = true;
	/// <summary>
	/// When false, a too-far-from-road result leaves both the transform and the stored state
	/// untouched.
	/// </summary>
	public bool positionWhenTooFarFromRoad = true;

    /// <summary>
    /// Optional extra XZ clamp for drags, set only by SetMinMaxGroundPos.
    /// </summary>
    private bool m_hasGroundPosLimits = false;
    private Vector3 m_minGroundPos;
    private Vector3 m_maxGroundPos;
	
	public bool debugLogConnectionOverlaps = false;

	private PlacementState m_placementState = PlacementState.Unknown;
	public bool m_snapToRoad = true;
	/// <summary>
	/// Set to the other placer that caused an OverlappingBuilding result.
	/// </summary>
	private DraggableBuildingPlacer m_overlapBuilding = null;

	/// <summary>
	/// Half extents of the square base centred on the world origin; positions are kept
	/// radiusBuildings inside these edges.
	/// </summary>
	public float m_baseHalfWidth = 260.0f;
	public float m_baseHalfHeight = 260.0f;

	/// <summary>
	/// Optional extra condition checked last; returning false marks the attempt Unknown.
	/// </summary>
	public Func<bool> m_optionalSuccessCheck = null;

    /// <summary>
    /// Caches the transform, sets up the y = 0 plane used by pointer raycasts and loads both
    /// highlight materials.
    /// </summary>
    public override void Awake()
	{
		base.Awake();
        m_transform = base.transform;
		m_groundPlane = new Plane( Vector3.up, Vector3.zero );
		
		m_greenMaterial = Resources.Load("Materials/PlacementGood") as Material;
		m_redMaterial = Resources.Load("Materials/PlacementBad") as Material;

		BatchableRenderer[] batchableRenderers = gameObject.GetComponentsInChildren<BatchableRenderer>(true);
		if(batchableRenderers != null && batchableRenderers.Length > 0)
		{
			m_batchableRenderers.AddRange(batchableRenderers);
		}
	}

	/// <summary>
	/// Press handler: refreshes the circle and, on press down, re-validates the current position
	/// and records the grab offset before raising startDragEvent. Release raises endDragEvent. Does
	/// nothing while disabled, which is the state after SetPlacedMode.
	/// </summary>
	private void OnPress( bool down )
	{
		if(!enabled) return;

		m_pressed = down;
		UpdateCircleState();
		
		if( down ){
			// Placement runs first so the state and circle reflect the current position before the
			// drag starts.
			TryToPlaceAtLocation(m_transform.position);
			
			Vector3 actionPosition = FEScreenManagerInput.Instance().GetActionPosition();
			Ray groundRay = UnityEngine.Camera.main.ScreenPointToRay( actionPosition );
			float groundRayT = 0;
			m_groundPlane.Raycast( groundRay, out groundRayT );
			groundPos = groundRay.GetPoint( groundRayT );
			
			// Example: a building at (30,0,10) grabbed at ground point (28,0,6) gives offset
			// (2,0,4), which OnDrag adds back.
			m_groundPosOffset = m_transform.position - groundPos;

            if (startDragEvent != null)
            {
                startDragEvent(this);
            }
		}
        else
        {
            if (endDragEvent != null)
            {
                endDragEvent(this);
            }
        }
	}

	/// <summary>
	/// Picks one of four circle states from the press flag and the current result, and switches
	/// only when the target differs. Requires the circle created by SetRepositionMode.
	/// </summary>
	private void UpdateCircleState(){
		string state = string.Empty;
		if(m_pressed){
			state = IsSuccessfullyPlaced() ? "GoodPressed" : "BadPressed";
		}else{
			state = IsSuccessfullyPlaced() ? "Good" : "Bad";
		}
		
		if(!m_placementCircleState.IsTargetState(state)){
			m_placementCircleState.SetState(state);
		}
	}

    /// <summary>
    /// Enables the drag clamp used in OnDrag; only the x and z of min and max are used.
    /// </summary>
    public void SetMinMaxGroundPos(Vector3 min, Vector3 max)
    {
        m_hasGroundPosLimits = true;
        m_minGroundPos = min;
        m_maxGroundPos = max;
    }

    /// <summary>
    /// Drag handler: ignores delta and instead raycasts the current input position onto the ground
    /// plane, adds the grab offset, applies the optional clamp, then hands the point to
    /// TryToPlaceAtLocation.
    /// </summary>
    private void OnDrag( Vector2 delta ){
		if(!enabled) return;

		Vector3 actionPosition = FEScreenManagerInput.Instance().GetActionPosition();
        Ray groundRay = UnityEngine.Camera.main.ScreenPointToRay( actionPosition );
        float groundRayT = 0;
        m_groundPlane.Raycast( groundRay, out groundRayT );
		groundPos = groundRay.GetPoint( groundRayT );

        Vector3 newGroundPos = groundPos + m_groundPosOffset;

        if (m_hasGroundPosLimits)
        {
            newGroundPos.x = Mathf.Clamp(newGroundPos.x, m_minGroundPos.x, m_maxGroundPos.x);
            newGroundPos.z = Mathf.Clamp(newGroundPos.z, m_minGroundPos.z, m_maxGroundPos.z);
        }

		TryToPlaceAtLocation(newGroundPos);
    }

	private DraggableBuildingPlacer GetOverlapBuilding()
	{
		return m_overlapBuilding;
	}

    /// <summary>
    /// Moves the building toward worldPos and returns whether the result is Success. Online, it
    /// needs a good nav connection close enough, snaps alongside it, rejects positions outside the
    /// base, turns the building when required, and on overlap with good or orphan connections
    /// restores the previous transform and returns the previous result. Offline, the clamped
    /// position is used as is. Both paths then test spacing against other active placers and the
    /// optional callback.
    /// </summary>
    public bool TryToPlaceAtLocation(Vector3 worldPos)
    {
		// Clamp to base
		groundPos = worldPos;
		// Example: with half width 260 and radiusBuildings 8, x is clamped to [-252, 252] so the
		// footprint stays inside the base.
		worldPos.x = Mathf.Clamp(groundPos.x, radiusBuildings - m_baseHalfWidth, m_baseHalfWidth - radiusBuildings);
		worldPos.z = Mathf.Clamp(groundPos.z, radiusBuildings - m_baseHalfHeight, m_baseHalfHeight - radiusBuildings);
		// While the service reports down, road rules are skipped and only spacing and the optional
		// check apply.
		bool isOffline = PoiVectorCacher.Instance() != null && PoiVectorCacher.Instance().IsServiceDown();

        bool overlapsGoodConnection = false;

        // Saved so a road-overlap rejection can undo both the move and any rotation below.
        Vector3 originalPosition = m_transform.position;
        Quaternion originalRotation = m_transform.rotation;

        if (isOffline)
        {
            m_transform.position = worldPos;
        }
        else
        {
	        // Make sure we're near a road
	        float closestConnectionDistanceSqMag = 0.0f;
	        NavPointUtils.FindClosestNavConnection(worldPos, NavPointManager.Instance().GetGoodConnections(), out m_closestConnection, out closestConnectionDistanceSqMag);
	        // Having no good connection at all counts as too far from road.
	        if (m_closestConnection == null)
	        {
				if( positionWhenTooFarFromRoad )
				{
	            	m_transform.position = worldPos;
					SetPlacementState(PlacementState.TooFarFromRoad);
				}
	            return false;
	        }

	        // Compared squared: with maxDistanceToSnapToRoad 20 the limit is a squared distance of
	        // 400. Applied only while enabled, so a placed building being re-aligned is not
	        // rejected here.
	        bool isTooFarFromRoad = maxDistanceToSnapToRoad > 0 && 
	                                closestConnectionDistanceSqMag > maxDistanceToSnapToRoad * maxDistanceToSnapToRoad;
			if (enabled && isTooFarFromRoad)
			{
				if( positionWhenTooFarFromRoad )
				{
	            	m_transform.position = worldPos;
					SetPlacementState(PlacementState.TooFarFromRoad);
				}
				return false;
			}

	        // Place building
	        m_transform.position = worldPos;
	        float snapToConnectionMaxDistance;
	        // Snap limit is distanceFromRoad when snapping, the road snap distance once placed,
	        // and unlimited otherwise.
	        if (m_snapToRoad) 
	        {
	            snapToConnectionMaxDistance = distanceFromRoad;
	        }
			else if (!enabled) // If it's been placed, don't allow it to be moved to another road
			{
	            snapToConnectionMaxDistance = maxDistanceToSnapToRoad;
	        }
	        else
	        {
	            snapToConnectionMaxDistance = float.MaxValue;
	        }
	        
	        NavPointUtils.AlignTransformWithConnection(m_transform,
	                                                   m_closestConnection,
	                                                   distanceFromRoad,
	                                                   snapToConnectionMaxDistance,
	                                                   true);
			// Alignment can move the building past the clamp above, so the base bounds are checked
			// again on the aligned position.
			if( Mathf.Abs(m_transform.position.x) > m_baseHalfWidth - radiusBuildings || Mathf.Abs(m_transform.position.z) > m_baseHalfHeight - radiusBuildings )
			{
				SetPlacementState(PlacementState.OutsideBase);
				return false;
			}

	        // If we're too close to a road, adjust the position a bit so we don't overlap it
	        Vector3 roadCheckingPos = m_transform.position;
	        // When the building sits within radiusRoads of the road, clearance is tested from a
	        // point pulled back along -forward just past that radius. Example: distanceFromRoad 5
	        // and radiusRoads 8 move the point back 3.01 units; the defaults 10 and 8 cause no
	        // shift.
	        if (distanceFromRoad <= radiusRoads)
	        {
	            roadCheckingPos -= m_transform.forward * (radiusRoads - distanceFromRoad + 0.01f);
	        }
	        groundPos = roadCheckingPos;

	        // Angle of forward from world -Z in the XZ plane: forward (0,0,-1) gives 0, forward
	        // (1,0,0) gives pi/2.
	        float angleWithForward = Mathf.Atan2(m_transform.forward.x, -m_transform.forward.z);
 	       // Beyond 45 degrees either side, a building facing more than 135 degrees away is turned
 	       // 180 degrees, otherwise 90 degrees by the sign of the angle; forward (1,0,0) is turned
 	       // +90 about up and ends up facing -Z.
 	       if (m_mustFaceForwards && Mathf.Abs(angleWithForward) > Mathf.PI * 0.25f) // If the building is facing too far left or right
 	       {
				// If we're asking the building to face it's base, and it looking backwards, turn it around!
	            if (Mathf.Abs(angleWithForward) > Mathf.PI * 0.75f)
	            {
	                m_transform.Rotate(Vector3.up, 180.0f);
	            }
	            else
	            {
	                m_transform.Rotate(Vector3.up, 90 * Mathf.Sign(angleWithForward));
	            }
	        }

	        // Touching either the good or the orphan connection set within the clearance radius
	        // counts as road overlap.
	        overlapsGoodConnection = NavPointUtils.CheckIfOverlapsConnection( roadCheckingPos, radiusRoads,
	                                                                         NavPointManager.Instance().GetGoodConnections(),
	                                                                         debugLogConnectionOverlaps) ||
	            NavPointUtils.CheckIfOverlapsConnection( roadCheckingPos, radiusRoads,
	                                                     NavPointManager.Instance().GetOrphanConnections(),
	                                                     debugLogConnectionOverlaps);
		}
        if (overlapsGoodConnection && !allowInvalidPlacement)
        {
            // Overlaps connection, and invalid placement not allowed, so reset position
            m_transform.position = originalPosition;
            // The stored state is left as is, so the return value reflects the last accepted
            // position.
            m_transform.rotation = originalRotation;
            return IsSuccessfullyPlaced();
        }

		if( testForBuildingOverlap )
		{
			// Every other tracked placer whose GameObject is active counts, including placed ones
			// whose component is disabled.
			foreach( DraggableBuildingPlacer other in TrackedObject<DraggableBuildingPlacer>.GetInstances() )
			{
				if( other == this ){ continue; }
				if( !other.gameObject.activeSelf ) { continue; }

				// Two circles overlap when the squared centre distance is below the squared sum of
				// radii: radii 8 and 8 give 256, so centres 15 apart (225) overlap.
				float combinedRadiusSq = (radiusBuildings+other.radiusBuildings) * (radiusBuildings+other.radiusBuildings);
				Vector3 diff = m_transform.position - other.m_transform.position;
				if( diff.sqrMagnitude < combinedRadiusSq )
				{
					m_overlapBuilding = other;
					SetPlacementState( PlacementState.OverlappingBuilding ); // we overlap another building
					return false;
				}
			}
		}

		if( m_optionalSuccessCheck != null )
		{
			if( !m_optionalSuccessCheck() )
			{
				SetPlacementState( PlacementState.Unknown );
				return false;
			}
		}

		SetPlacementState( PlacementState.Success );
		return true;
    }

	/// <summary>
	/// Tests bounds against a flat triangle list read three points at a time; leftover points are
	/// ignored and an empty list gives false. A triangle counts if an edge passes through the
	/// bounds, the bounds contain its centroid, or the bounds centre lies on the same side of all
	/// three edges by the sign of the cross product's y.
	/// </summary>
	private bool DoesBoundsOverlapArea( List<Vector3> pointList, Bounds bounds )
	{
		int triangleCount = pointList.Count / 3;
		for( int triangleIndex = 0; triangleIndex < triangleCount; ++triangleIndex )
		{
			Vector3 t1 = pointList[ triangleIndex*3 + 0 ];
			Vector3 t2 = pointList[ triangleIndex*3 + 1 ];
			Vector3 t3 = pointList[ triangleIndex*3 + 2 ];

			Vector3 e1 = t2-t1;
			Vector3 e2 = t3-t2;
			Vector3 e3 = t1-t3;

			Ray r1 = new Ray( t1, e1 );
			Ray r2 = new Ray( t2, e2 );
			Ray r3 = new Ray( t3, e3 );

			Vector3 trianleCenter = (t1+t2+t3) / 3f;

			float e1SqrMagnitude = e1.sqrMagnitude;
			float e2SqrMagnitude = e2.sqrMagnitude;
			float e3SqrMagnitude = e3.sqrMagnitude;
			// Winding sign taken from the centroid; if the bounds centre matches it on all three
			// edges, the centre is inside the triangle.
			float trianleFacingSign = Mathf.Sign( Vector3.Cross( e1, trianleCenter-t1 ).y );
			bool withinTriangle = DoesXZIntersect( bounds, r1, e1SqrMagnitude ) || 
								  DoesXZIntersect( bounds, r2, e2SqrMagnitude ) || 
								  DoesXZIntersect( bounds, r3, e3SqrMagnitude ) || 
								  bounds.Contains( trianleCenter ) || 
								  ( trianleFacingSign == Mathf.Sign( Vector3.Cross( e1, bounds.center-t1 ).y ) && 
								    trianleFacingSign == Mathf.Sign( Vector3.Cross( e2, bounds.center-t2 ).y ) && 
								    trianleFacingSign == Mathf.Sign( Vector3.Cross( e3, bounds.center-t3 ).y ) );
			if( withinTriangle )
			{
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// Treats each coastline as an open polyline of consecutive points and reports whether any
	/// segment crosses the bounds; a line with fewer than two points contributes nothing.
	/// </summary>
	private bool DoesBoundsOverlapCoastline( List<List<Vector3>> coastlines, Bounds bounds )
	{
		foreach( List<Vector3> coastline in coastlines )
		{
			int segmentCount = coastline.Count;
			for( int segmentIndex = 1; segmentIndex < segmentCount; ++segmentIndex )
			{
				Vector3 start = coastline[segmentIndex-1];
				Vector3 end = coastline[segmentIndex];
				Vector3 segmentDir = end-start;
				Ray segmentRay = new Ray( start, segmentDir );
				float segmentSqrMagnitude = segmentDir.sqrMagnitude;
				if( DoesXZIntersect( bounds, segmentRay, segmentSqrMagnitude ) )
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Ray directions are normalised, so IntersectRay's distance is in world units; comparing its
	/// square with the segment's squared length keeps only hits before the segment end.
	/// </summary>
	private bool DoesXZIntersect( Bounds bounds, Ray ray, float maxSqDistance )
	{
		float distance;
		return bounds.IntersectRay( ray, out distance ) && 
			   distance*distance < maxSqDistance;
	}
	
	/// <summary>
	/// Stores the result. With highlighting on it also updates the circle, paints every collected
	/// renderer green for Success or red otherwise, and switches batching off.
	/// </summary>
	private void SetPlacementState( PlacementState placementState )
	{
		m_placementState = placementState;

		if( !highlightSuccessResult ){ return; }
		
		UpdateCircleState();

		if (IsSuccessfullyPlaced())
		{
			for (int i = 0; i < renderers.Count; i++)
			{
				renderers[i].material = m_greenMaterial;
			}
		}
		else
		{
			for (int i = 0; i < renderers.Count; i++)
			{
				renderers[i].material = m_redMaterial;
			}
		}
		
		SetBatchingEnabled( false );
	}

	private void OnDrawGizmos()
	{
	}

    /// <summary>
    /// Blue marks groundPos; red and green mark the two ends of the closest connection.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(groundPos, 10);
        if (m_closestConnection != null && m_closestConnection.a != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(m_closestConnection.a.transform.position, 10);
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(m_closestConnection.b.transform.position, 10);
        }
    }

	public bool IsSuccessfullyPlaced()
	{
		return m_placementState == PlacementState.Success;
	}

	public PlacementState GetPlacementState()
	{

		return m_placementState;
	}

    /// <summary>
    /// Tries positions on a spiral of grid offsets around origin, singleUnitScale apart, for
    /// numUnitsWidth squared attempts, and stops at the first success. With numUnitsWidth 3 the x,z
    /// offsets are (0,0), (1,0), (1,1), (0,1), (-1,1), (-1,0), (-1,-1), (0,-1), (1,-1). If none
    /// succeeds the state becomes Unknown and the transform stays where the last attempt left it.
    /// </summary>
    public bool LookForGoodLocationNearOrigin(Vector3 origin, float singleUnitScale, int numUnitsWidth)
    {
        bool goingRight = true;
        int negativeScale = 1;

        int numSquareChecks = 1;

        int numChecksRight = 0;
        int numChecksForward = 0;

        //Using this loop to spiral outwards from the origin
        for (int i = 0; i < numUnitsWidth * numUnitsWidth; i++)
        {
            if (TryToPlaceAtLocation(origin + new Vector3(numChecksRight * singleUnitScale, 0, numChecksForward * singleUnitScale)))
            {
                return true;
            }
            // Each leg walks until its counter reaches numSquareChecks; after a forward leg the
            // step and target flip sign, and each return to positive lengthens the legs by one.
            if (goingRight)
            {
                numChecksRight += negativeScale;
                if(numChecksRight == numSquareChecks)
                {
                    goingRight = !goingRight;
                }
            }
            else
            {
                numChecksForward += negativeScale;
                if (numChecksForward == numSquareChecks)
                {
                    goingRight = !goingRight;
                    negativeScale *= -1;
                    numSquareChecks *= -1;
                    if (negativeScale == 1)
                    {
                        numSquareChecks++;
                    }
                }
            }
        }
        SetPlacementState(PlacementState.Unknown);
        return false;
    }

    /// <summary>
    /// Sets the road snap limit before entering reposition mode.
    /// </summary>
    public void SetRepositionMode(float maxSnapDistance)
    {
        maxDistanceToSnapToRoad = maxSnapDistance;
        SetRepositionMode();
    }

    /// <summary>
    /// Enables dragging and re-validation: turns on overlap tests and highlighting, collects the
    /// mesh and skinned renderers of active children, saves their materials and creates the
    /// placement circle as a child scaled to radiusRoads.
    /// </summary>
    public void SetRepositionMode()
    {
        enabled = true;
        SendMessage("OnRepositionMode", SendMessageOptions.DontRequireReceiver);
        testForBuildingOverlap = true;
        allowInvalidPlacement = false;
        highlightSuccessResult = true;
        renderers.Clear();
        renderers.AddRange(GetComponentsInChildren<MeshRenderer>());
        renderers.AddRange(GetComponentsInChildren<SkinnedMeshRenderer>());
        m_previousMaterials = new Material[renderers.Count];
        for (int i = 0; i < renderers.Count; i++)
        {
            m_previousMaterials[i] = renderers[i].material;
        }

        GameObject stateMachineTemplate = Resources.Load("Buildings/Placement/PlacementCircle") as GameObject;
        GameObject circleTemplateInstance = GameObject.Instantiate(stateMachineTemplate, m_transform.position, m_transform.rotation) as GameObject;

        m_placementCircleState = circleTemplateInstance.GetComponent<GOStateMachine>();
        m_placementCircleState.transform.parent = m_transform;
        m_placementCircleState.transform.localScale = Vector3.one;
		
		circleTemplateInstance.GetComponentInChildren<UIForwardEvents>().target = gameObject;

        Transform goodState = GameObjectUtils.FindChildTransform(circleTemplateInstance.transform, "UI_Good");
        Transform badState = GameObjectUtils.FindChildTransform(circleTemplateInstance.transform, "UI_Bad");
        // Circle size scales with road clearance: radiusRoads 8 gives a scale of 0.32.
        goodState.transform.localScale = Vector3.one * (radiusRoads / 25f);
        badState.transform.localScale = Vector3.one * (radiusRoads / 25f);
        // Applies the current result to the new circle and materials.
        SetPlacementState(m_placementState);
    }

    /// <summary>
    /// Finalises the building: disables this component, restores saved materials and batching,
    /// turns off overlap checks and highlighting, and allows invalid placement. It then destroys
    /// the circle and reports through OnOverWater whether the footprint cube touches water, misses
    /// ground or crosses a coastline.
    /// </summary>
    public void SetPlacedMode()
    {
        enabled = false;
        SendMessage("OnPlacedMode", SendMessageOptions.DontRequireReceiver);
        if (m_previousMaterials != null)
        {
            for (int i = 0; i < renderers.Count; i++)
            {
                renderers[i].material = m_previousMaterials[i];
            }
            
            SetBatchingEnabled( true );
        }
        testForBuildingOverlap = false;
        allowInvalidPlacement = true;
        highlightSuccessResult = false;
        // Keeps the snap limit above road clearance; radiusRoads 8 makes it at least 9.
        maxDistanceToSnapToRoad = Mathf.Max(maxDistanceToSnapToRoad, radiusRoads + 1.0f);

        if (m_placementCircleState != null)
        {
            Destroy(m_placementCircleState.gameObject);
        }

		// Is the building overlapping any water?
		Bounds bounds = new Bounds( m_transform.position, Vector3.one * radiusBuildings * RADIUS_TO_WATER_BOUNDING_BOX_SCALE );
		bool overlapsWater = DoesBoundsOverlapArea( MapAiPathGenerator.Instance().m_waterAreas,  bounds );
		bool overlapsGround = DoesBoundsOverlapArea( MapAiPathGenerator.Instance().m_groundAreas,  bounds );
		bool overlapsCoast = DoesBoundsOverlapCoastline( MapAiPathGenerator.Instance().m_coastlines,  bounds );
		SendMessage("OnOverWater", overlapsWater || !overlapsGround || overlapsCoast, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Runs one placement at the current position on the frame after m_tryToPlaceAtCurrentLocation
	/// is set.
	/// </summary>
	private void Update(){
		if(m_tryToPlaceAtCurrentLocation) {
			m_tryToPlaceAtCurrentLocation = false;
			TryToPlaceAtLocation(m_transform.position);
		}
	}

    public NavPointManager.Connection GetClosestConnection()
    {
        return m_closestConnection;
    }

	/// <summary>
	/// Enables or disables every BatchableRenderer below this object, inactive ones included;
	/// disabling also turns off the renderer each one exposes, while enabling leaves that renderer
	/// unchanged.
	/// </summary>
	void SetBatchingEnabled( bool state )
	{
		BatchableRenderer[] batchables = gameObject.GetComponentsInChildren<BatchableRenderer>(true);
		foreach(BatchableRenderer batchable in batchables){
			batchable.enabled = state;
			if(!state){
				batchable.renderer.enabled = false;
			}
		}
	}
}
