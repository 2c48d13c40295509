using UnityEngine;

// Taken from DraggableBuildingPlacer so we can use the same placement logic
// without having a mouse

public class AutoBuildingPlacer : System.IDisposable
{
	// positionWhenTooFarFromRoad is used in the editor to tell the level designer that a building will not spawn 
	// into battle. Levels need to be configured such that building locations are always within the max snapping
	// distance of the roads.
	private NavPointManager.Connection m_closestConnection;
	private bool positionWhenTooFarFromRoad = true;
	private float maxDistanceToSnapToRoad = 20.0f;

	private float distanceFromRoad = 10.0f;
	private bool snapToRoad = true;
	private float radiusRoads = 8.0f;
	private bool mustFaceForwards;
	private bool debugLogConnectionOverlaps;
	private bool allowInvalidPlacement;

	private float m_baseHalfWidth = 260.0f;
	private float m_baseHalfHeight = 260.0f;

	private Vector3 m_buildingLocation = Vector3.zero;
	private Vector3 m_lastGoodLocation = Vector3.zero;

	private float m_zoomScale = 1.0f;

	private GameObject m_go = new GameObject("helper");

	private DraggableBuildingPlacer.PlacementState m_placementState = DraggableBuildingPlacer.PlacementState.Unknown;
	private int m_mostSpawnsFound = 0;

	public AutoBuildingPlacer(Vector3 buildingLoc, float zoomScale)
	{
		m_buildingLocation = buildingLoc;
		m_lastGoodLocation = buildingLoc;
		m_zoomScale = zoomScale;

		// Snap the helper object to the building location
		m_go.transform.position = buildingLoc;
		m_go.transform.rotation = Quaternion.identity;
		m_go.transform.parent = MapObjectsContainer.Instance().transform;
		m_go.transform.localScale *= zoomScale;

		distanceFromRoad = Tweakables.Instance().buildingDistanceFromRoad;
		radiusRoads = Tweakables.Instance().buildingRoadCollisionRadius;
		maxDistanceToSnapToRoad = Tweakables.Instance().buildingMaxDistanceToSnapToRoad;

		// scale
		distanceFromRoad *= zoomScale;
		radiusRoads *= zoomScale;
		maxDistanceToSnapToRoad *= zoomScale;
		
		// directional building settings
		mustFaceForwards = true;
		snapToRoad = false;
	}

	public void Dispose()
	{
		Object.Destroy(m_go);
	}

	// Finds the best location to place the building near the original building location and
	// caches it to m_lastGoodLocation. 
	// Returns true if found 
	public bool GetBestLocation(int minSpawnPoints, out Vector3 position)
	{
		// Reset so that a failed search with no placeable cell reports Vector3.zero.
		m_lastGoodLocation = Vector3.zero;
		float singleUnitScale = 35.0f  * m_zoomScale;
		bool found = LookForGoodLocationNearOrigin(m_buildingLocation, singleUnitScale, 30, minSpawnPoints);
		position = m_lastGoodLocation;
		DebugUtils.LogKim("BEST SPAWN POINTS FOUND: " + m_mostSpawnsFound);
		return found;
	}

	private int GetNumSpawnPoints(Vector3 pos)
	{
		float scale = MapAiPathGenerator.Instance().transform.lossyScale.x;
		// Spawn points are counted inside a cube centred on the candidate, with the play-area edge
		// length scaled by the path generator's world x scale and the zoom.
		Bounds spawnArea = new Bounds(pos, Vector3.one * MapAiPathGenerator.Instance().playAreaBoundsLength * scale * m_zoomScale);
		return NavPointManager.Instance().CalcSpawnPointCount(spawnArea, MapAiPathGenerator.Instance().minAnglePreferred, MapAiPathGenerator.Instance().minAngleDefinite);
	}

	
	private bool LookForGoodLocationNearOrigin(Vector3 origin, float singleUnitScale, int numUnitsWidth, int minSpawnPoints)
	{
		m_mostSpawnsFound = 0;
		// Spirals out around the original building location, checking if it can place the building
		bool xChange = true;
		int direction = 1;
		int numTimes = 1;
		int offsetIndexX = 0;
		int offsetIndexZ = 0;
		// Walks a square spiral of numUnitsWidth squared cells. With 30 units of 35 * zoom, that
		// is up to 900 candidates within roughly 15 cells of the origin each way.
		for (int i = 0; i < numUnitsWidth * numUnitsWidth; i++)
		{
			if (TryToPlaceAtLocation(origin + new Vector3(offsetIndexX * singleUnitScale, 0, offsetIndexZ * singleUnitScale)))
			{
				// Returns true if it places at this position
				m_lastGoodLocation  = origin + new Vector3(offsetIndexX * singleUnitScale, 0, offsetIndexZ * singleUnitScale);
				// The last placeable cell is kept even when it has too few spawn points, so the
				// out position may be non-zero when this returns false.
				int spawnsFound = GetNumSpawnPoints(m_lastGoodLocation);
				m_mostSpawnsFound = Mathf.Max(spawnsFound, m_mostSpawnsFound);

				if (spawnsFound >= minSpawnPoints)
				{
					return true;
				}
			}

			if (xChange)
			{
				offsetIndexX += direction;
				if (offsetIndexX == numTimes)
				{
					xChange = !xChange;
				}
			}
			else
			{
				offsetIndexZ += direction;
				if (offsetIndexZ == numTimes)
				{
					xChange = !xChange;
					direction *= -1;
					numTimes *= -1;
					// The run length grows only after a full X-then-Z pair in the positive
					// direction, which produces the ring pattern 1, 1, -2, -2, 3, 3 and so on.
					if (direction == 1) numTimes++;
				}
			}
		}
		m_placementState = DraggableBuildingPlacer.PlacementState.Unknown;
		return false;
	}

	public bool TryToPlaceAtLocation(Vector3 worldPos)
	{
		// The base spans ±260 on x and z around the world origin, and this range is not scaled by
		// zoom.
		if (Mathf.Abs(worldPos.x) > m_baseHalfWidth  || Mathf.Abs(worldPos.z) > m_baseHalfHeight)
		{
			m_go.transform.position = worldPos;
			m_placementState = DraggableBuildingPlacer.PlacementState.OutsideBase;
			return false;
		}

		// With the service down, the road snapping and overlap tests are skipped and any in-base
		// position is accepted.
		bool isServiceDown = (PoiVectorCacher.Instance() != null && PoiVectorCacher.Instance().IsServiceDown());
		bool overlaps = false;

		// record current transform position
		Vector3 oldPos = m_go.transform.position;
		Quaternion oldQuat = m_go.transform.rotation;

		if (isServiceDown)
		{
			m_go.transform.position = worldPos;
		}
		else
		{
			// find the closest connection based on raw position
			float distSqr;
			NavPointUtils.FindClosestNavConnection(worldPos, NavPointManager.Instance().GetGoodConnections(),
				out m_closestConnection, out distSqr);
			if (m_closestConnection == null)
			{
				// if no anchor point is < maxDistanceToSnapToRoad then we CAN NOT SPAWN HERE (m_placementState = TooFarFromRoad)
				if (positionWhenTooFarFromRoad)
				{
					// - show object where they touched
					m_go.transform.position = worldPos;
					m_placementState = DraggableBuildingPlacer.PlacementState.TooFarFromRoad;
				}
				return false;
			}
			else if (maxDistanceToSnapToRoad > 0 && distSqr > maxDistanceToSnapToRoad * maxDistanceToSnapToRoad)
			{
				// - show object where they touched
				if (positionWhenTooFarFromRoad)
				{
					m_go.transform.position = worldPos;
					m_placementState = DraggableBuildingPlacer.PlacementState.TooFarFromRoad;
				}
				return false;
			}
			// move the object onto the closest nav connection
			m_go.transform.position = worldPos;
			NavPointUtils.AlignTransformWithConnection(m_go.transform, m_closestConnection,
				distanceFromRoad, snapToRoad ? distanceFromRoad : float.MaxValue, true);

			// Snapping can push the building out of the base, so the bounds are checked again
			// after alignment.
			if (Mathf.Abs(m_go.transform.position.x) > m_baseHalfWidth || Mathf.Abs(m_go.transform.position.z) > m_baseHalfHeight)
			{
				m_placementState = DraggableBuildingPlacer.PlacementState.OutsideBase;
				return false;
			}

			Vector3 testPos = m_go.transform.position;

			// Now move it forward a bit so it's less likely to overlap
			if (distanceFromRoad <= radiusRoads)
			{
				testPos -= m_go.transform.forward * (radiusRoads - distanceFromRoad + 0.01f);
			}

			// Rotate to be within +/- 45 degrees of facing the new offset direction on the road
			float testAngle = Mathf.Atan2(m_go.transform.forward.x, -m_go.transform.forward.z);
			// The angle is measured from -Z. Beyond 135 degrees the building turns 180 degrees,
			// and between 45 and 135 degrees it turns 90 degrees toward the sign, so it ends
			// within 45 degrees.
			if (mustFaceForwards && Mathf.Abs(testAngle) > Mathf.PI * 0.25f)
			{
				if (Mathf.Abs(testAngle) > Mathf.PI * 0.75f)
				{
					m_go.transform.Rotate(Vector3.up, 180.0f);
				}
				else
				{
					m_go.transform.Rotate(Vector3.up, 90 * Mathf.Sign(testAngle));
				}
			}

			// check for overlap with either original connection position or new one
			overlaps = NavPointUtils.CheckIfOverlapsConnection(testPos, radiusRoads, NavPointManager.Instance().GetGoodConnections(), debugLogConnectionOverlaps) ||
					   NavPointUtils.CheckIfOverlapsConnection(testPos, radiusRoads, NavPointManager.Instance().GetOrphanConnections(), debugLogConnectionOverlaps);
		}

		// if we are trying to place in an illegal spot, then put the object back and bail
		if (overlaps && !allowInvalidPlacement)
		{
			m_go.transform.position = oldPos;
			m_go.transform.rotation = oldQuat;

			// On overlap the transform is restored and the previous state is left as it
			// stands, but the location is never reported as placeable.
			return false;
		}

		m_placementState = DraggableBuildingPlacer.PlacementState.Success;
		return true;
	}
}
