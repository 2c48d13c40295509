using UnityEngine;

//no instanced data - just static methods to do things with navpoints
public class NavPointUtils : MonoBehaviour {

	//a NavPoint has a direct connection with another NavPoint
	//this function determines what NavPoint is closest to the position and what the
	//closest NavPoint it is connected to and sets those points pointA and pointB
	//as well as the squared distance from the given position to pointA - pointB connection
	public static void FindClosestNavConnection(Vector3 worldPos, NavPoint[] navPoints, out NavPoint pointA, out NavPoint pointB, out float distanceSq){

		// pointA stays null until a connection is scored, so null doubles as "no best yet" and the
		// -1 start value is never compared against.
		pointA = null;
		pointB = null;
		distanceSq = -1; //init to -1 because it must be above 0 to win as a best distance

		foreach(NavPoint navPointCheck in navPoints){
		
			// Offset from pointA to the query point, reused for every connection that starts at
			// this point.
			Vector3 posDiff = worldPos - navPointCheck.m_transform.position;

			foreach(NavPoint connectingNavPoint in navPointCheck.connections){
			
				Vector3 connectionWorldVecA = connectingNavPoint.m_transform.position - navPointCheck.m_transform.position;
				// A zero-length connection normalizes to zero, which makes the projection 0 and
				// sends it to the middle branch.
				Vector3 connectionWorldDirA = connectionWorldVecA.normalized;

				//dot product of the posDiff with the direction gives you the unitless scalar projection of the posDiff vector
				//to the connection vector
				//see http://en.wikipedia.org/wiki/Vector_projection#Vector_projection for formula
				float scalarProjOfPosOnConnection = Vector3.Dot(posDiff, connectionWorldDirA);

				// Behind pointA, so pointA itself is the nearest spot on the segment.
				if (scalarProjOfPosOnConnection < 0f){
				// the direction from the connection point (pointA) to the check pos will point in the opposite direction
				// of the connectionDirection if the scalar projection is below zero

					float distSq = (navPointCheck.m_transform.position - worldPos).sqrMagnitude;

					// Each undirected road is met twice, once from each end, so pointA and pointB
					// may come back in either order.
					if ((pointA == null) || (distSq < distanceSq)){
						//this pair of nav points gives us a better distance
						pointA = navPointCheck;
						pointB = connectingNavPoint;
						distanceSq = distSq;
					}
				
				}else if (scalarProjOfPosOnConnection*scalarProjOfPosOnConnection >
				           connectionWorldVecA.sqrMagnitude){
					// if the distance the projected point is outside the bounds of the connection vector:
					// the closest point on the connection is pointB
					float distSq = (connectingNavPoint.m_transform.position - worldPos).sqrMagnitude;
					
					if ((pointA == null) || (distSq < distanceSq)){
						//this pair of nav points gives us a better distance
						pointA = navPointCheck;
						pointB = connectingNavPoint;
						distanceSq = distSq;
					}
			
				}else{
					//somewhere in the middle of the connection vector
					Vector3 perpendicularToConnection = posDiff - connectionWorldDirA*scalarProjOfPosOnConnection;
					float distSq = perpendicularToConnection.sqrMagnitude;
					
					if ((pointA == null) || (distSq < distanceSq)){
						//this pair of nav points gives us a better distance
						pointA = navPointCheck;
						pointB = connectingNavPoint;
						distanceSq = distSq;
					}
				}
			}
		}
	}

	/// <summary>
	/// Overload for callers that only want the connection and not its distance.
	/// </summary>
	public static void FindClosestNavConnection(Vector3 worldPos, NavPointManager.Connection[] connections,
	                                            out NavPointManager.Connection bestConnection){
		float useless;

		FindClosestNavConnection(worldPos, connections, out bestConnection, out useless);
	}

	public static void FindClosestNavConnection(Vector3 worldPos, NavPointManager.Connection[] connections,
	                                            out NavPointManager.Connection bestConnection, out float distanceSq){
		bestConnection = null;
		// Starting at infinity lets the first connection win; an empty array leaves bestConnection
		// null.
		distanceSq = float.PositiveInfinity;

		foreach (NavPointManager.Connection con in connections){

			float conDist = GetDistanceSqToConnection(worldPos, con);
			if (conDist < distanceSq){
				bestConnection = con;
				distanceSq = conDist;
			}
		}
	}

	//searches through given connections, and returns the location of the closest one that the segment intersects
	static public Vector3 FindClosestIntersection(Vector3 segmentStart, Vector3 segmentEndDelta,
	                                              NavPointManager.Connection[] connections, out float intersectionDistSq){
		// With no hit, the result stays Vector3.zero and intersectionDistSq stays float.MaxValue,
		// so callers must test the distance, not the point.
		intersectionDistSq = float.MaxValue;
		Vector3 result = Vector3.zero;

		foreach (NavPointManager.Connection c in connections){

			// 2D line-line intersection

			//connection vector
			Vector3 startPos = c.a.m_transform.position;
			Vector3 deltaPos = c.b.m_transform.position - startPos;

			//check for intersection ignoring Y
			// Solve for position of intersections on connection using x and z only
			float Uconnection = Vector3.Cross(segmentStart - startPos,segmentEndDelta).y/
				Vector3.Cross(deltaPos,segmentEndDelta).y;
			// Both parameters share a denominator that is zero for parallel roads; the division
			// then yields infinity or NaN and fails the range test below.
			float Usegment = Vector3.Cross(segmentStart - startPos,deltaPos).y/
				Vector3.Cross(deltaPos,segmentEndDelta).y;


			// The bounds exclude 0 and include 1, so a hit right at either start point is not
			// counted.
			if ((Uconnection > 0) && (Uconnection <= 1) && (Usegment > 0) && (Usegment <= 1)){
				Vector3 intersection = startPos + Uconnection*deltaPos;
				float distSq = (intersection - segmentStart).sqrMagnitude;

				if (distSq < intersectionDistSq){
					//this is a new best
					intersectionDistSq = distSq;
					result = intersection;
				}
			}
		}

		return result;
	}

	//searches through given array of connections, and returns the closest connection that
	//the given segment intersects with
	static public NavPointManager.Connection FindClosestIntersectingConnection(Vector3 segmentStart,
	                                                                           Vector3 segmentEndDelta,
	                                                                           NavPointManager.Connection[] connections){
		NavPointManager.Connection min = null;
		float minDistSq = float.MaxValue;

		foreach (NavPointManager.Connection c in connections){

			// 2D line-line intersection

			//connection vector
			Vector3 startPos = c.a.m_transform.position;
			Vector3 deltaPos = c.b.m_transform.position - startPos;

			//check for intersection ignoring Y
			// Solve for position of intersections on connection using x and z only
			float Uconnection = Vector3.Cross(segmentStart - startPos,segmentEndDelta).y/
				Vector3.Cross(deltaPos,segmentEndDelta).y;
			float Usegment = Vector3.Cross(segmentStart - startPos,deltaPos).y/
				Vector3.Cross(deltaPos,segmentEndDelta).y;

			// Hits are ranked by the fraction along the segment rather than a real distance, which
			// orders them the same way since the segment is shared.
			if ((Uconnection > 0) && (Uconnection <= 1) && (Usegment > 0) && (Usegment <= 1)){

				if (Usegment < minDistSq){
					//this is a new best
					minDistSq = Usegment;
					min = c;
				}
			}
		}

		return min;
	}

	//returns the squared distance from the given position to the nav connection
	public static float GetDistanceSqToConnection(Vector3 worldPos, NavPointManager.Connection connection){

		// Same three-way nearest-point split as FindClosestNavConnection, but for a single
		// connection.
		Vector3 connectionRelPosA = worldPos - connection.a.m_transform.position;

		//vector representing the direction and magnitude of the connection
		Vector3 connectionRelPosB = connection.b.m_transform.position - connection.a.m_transform.position;

		Vector3 connectionDir = connectionRelPosB.normalized;
		
		//dot product of the posDiff with the direction gives you the unitless scalar projection of the posDiff vector
		//to the connection vector
		//see http://en.wikipedia.org/wiki/Vector_projection#Vector_projection for formula
		float scalarProjOfPosOnConnection = Vector3.Dot(connectionRelPosA, connectionDir);
		
		// Comparing the squared projection with the squared length avoids a square root.
		if (scalarProjOfPosOnConnection < 0f){
			// the direction from the connection point (pointA) to the check pos will point in the opposite direction
			// of the connectionDirection if the scalar projection is below zero
			
			float distSq = (connection.a.m_transform.position - worldPos).sqrMagnitude;
			
			return distSq;
			
		}else if (scalarProjOfPosOnConnection*scalarProjOfPosOnConnection >
		          connectionRelPosB.sqrMagnitude){
			// if the distance the projected point is outside the bounds of the connection vector:
			// the closest point on the connection is pointB
			float distSq = (connection.b.m_transform.position - worldPos).sqrMagnitude;
			
			return distSq;
			
		}else{
			//somewhere in the middle of the connection vector
			Vector3 perpendicularToConnection = connectionRelPosA - connectionDir*scalarProjOfPosOnConnection;
			float distSq = perpendicularToConnection.sqrMagnitude;

			return distSq;
		}
	}

	public static void FindClosestNavPoint(Vector3 worldPos, NavPoint[] navPoints, out NavPoint closestPoint){
		float useless;

		FindClosestNavPoint(worldPos, navPoints, out closestPoint, out useless);
	}

	public static void FindClosestNavPoint(Vector3 worldPos, NavPoint[] navPoints, out NavPoint closestPoint, out float distanceSq){
		closestPoint = null;
		distanceSq = float.PositiveInfinity;

		foreach (NavPoint navPointCheck in navPoints){

			// Ties keep the earlier point because the test is strictly less than.
			Vector3 posDiff = navPointCheck.m_transform.position - worldPos;

			if (posDiff.sqrMagnitude < distanceSq){
				//we found a nearer nav point
				closestPoint = navPointCheck;
				distanceSq = posDiff.sqrMagnitude;
			}
		}
	}


	/// <summary>
	/// Returns on the first connection within radius; an empty array or no connections gives false.
	/// </summary>
	public static bool CheckIfOverlapsConnection(Vector3 worldPos, float radius, NavPoint[] navPoints){
	
		float radiusSquared = radius*radius;
	
		foreach(NavPoint navPointCheck in navPoints){
		
			foreach(NavPoint connectingNavPoint in navPointCheck.connections){

				Vector3 connectWorldVec = connectingNavPoint.m_transform.position - navPointCheck.m_transform.position;
				Vector3 posToConnectionStart = worldPos - navPointCheck.m_transform.position;

				//dot product of the posDiff with the direction gives you the unitless scalar projection of the posDiff vector
				//to the connection vector
				//see http://en.wikipedia.org/wiki/Vector_projection#Vector_projection for formula
				Vector3 connectionDir = connectWorldVec.normalized;
				float scalarProjOfPosOnConnection = Vector3.Dot(connectionDir, posToConnectionStart);
				
				if (scalarProjOfPosOnConnection < 0f){
					// the direction from the connection point (pointA) to the check pos will point in the opposite direction
					// of the connectionDirection if the scalar projection is below zero
					
					float startDistSq = posToConnectionStart.sqrMagnitude;
					
					if (startDistSq < radiusSquared){
						return true;
					}
					
				}else if (scalarProjOfPosOnConnection*scalarProjOfPosOnConnection >
				          connectWorldVec.sqrMagnitude){
					// if the distance the projected point is outside the bounds of the connection vector:
					// the closest point on the connection is pointB
					float endDistSq = (connectingNavPoint.m_transform.position - worldPos).sqrMagnitude;
					
					if (endDistSq < radiusSquared){
						return true;
					}
					
				}else{
					//somewhere in the middle of the connection vector

					Vector3 perpendicularDir = Vector3.Cross(posToConnectionStart, connectWorldVec);
					Vector3 perpendicularToConnection = Vector3.Cross(connectWorldVec, perpendicularDir);
					// If the point lies on the road line both crosses are zero and normalized
					// gives zero, so the distance is 0 and counts as an overlap.
					float perpendicularDist = Vector3.Dot(perpendicularToConnection.normalized,posToConnectionStart);

					if (perpendicularDist < radius){
						return true;
					}
				}
			}
		}

		return false;
	}


	/// <summary>
	/// Same test as above but over explicit connections, with optional logs pointing at both end
	/// points.
	/// </summary>
	public static bool CheckIfOverlapsConnection(Vector3 worldPos, float radius, NavPointManager.Connection[] connections, bool logOverlap){
		
		float radiusSquared = radius*radius;
		
		foreach(NavPointManager.Connection connection in connections){

			Vector3 connectWorldVec = connection.b.m_transform.position - connection.a.m_transform.position;
			Vector3 posToConnectionStart = worldPos - connection.a.m_transform.position;

			//dot product of the posDiff with the direction gives you the unitless scalar projection of the posDiff vector
			//to the connection vector
			//see http://en.wikipedia.org/wiki/Vector_projection#Vector_projection for formula
			Vector3 connectionDir = connectWorldVec.normalized;
			float scalarProjOfPosOnConnection = Vector3.Dot(connectionDir, posToConnectionStart);
			
			if (scalarProjOfPosOnConnection < 0f){
				// the direction from the connection point (pointA) to the check pos will point in the opposite direction
				// of the connectionDirection if the scalar projection is below zero
				
				float startDistSq = posToConnectionStart.sqrMagnitude;
				
				if (startDistSq < radiusSquared){

					if (logOverlap){
						Debug.Log("Before " + startDistSq, connection.a);
						Debug.Log("Before", connection.b);
					}

					return true;
				}
				
			}else if (scalarProjOfPosOnConnection*scalarProjOfPosOnConnection >
			          connectWorldVec.sqrMagnitude){
				// if the distance the projected point is outside the bounds of the connection vector:
				// the closest point on the connection is pointB
				float endDistSq = (connection.b.m_transform.position - worldPos).sqrMagnitude;
				
				if (endDistSq < radiusSquared){
					if (logOverlap){
						Debug.Log("After", connection.a);
						Debug.Log("After " + endDistSq, connection.b);
					}
					
					return true;
				}
				
			}else{
				//somewhere in the middle of the connection vector
				Vector3 perpendicularDir = Vector3.Cross(posToConnectionStart, connectWorldVec);
				Vector3 perpendicularToConnection = Vector3.Cross(connectWorldVec, perpendicularDir);
				float perpendicularDist = Vector3.Dot(perpendicularToConnection.normalized,posToConnectionStart);
				
				if (perpendicularDist < radius){

					if (logOverlap){
						Debug.Log("Intersect " + perpendicularDist, connection.a);
						Debug.Log("Intersect", connection.b);
					}

					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Answer is clamped to the segment: an end point when the projection falls outside it, else
	/// the foot of the perpendicular.
	/// </summary>
	public static Vector3 GetClosestPointOnConnection(Vector3 sourcePosition, NavPointManager.Connection connection){

		//do the same type of calculations as for 2 NavPoints, but with connection structure
		Vector3 startPos = sourcePosition - connection.a.m_transform.position;
		Vector3 endPos = connection.b.m_transform.position - connection.a.m_transform.position;

		// Length is taken before normalizing because the end test needs the original squared
		// length.
		float lengthSqrd = endPos.sqrMagnitude;
		endPos.Normalize();

		float scalarProjOfPosOnConnection = Vector3.Dot(startPos, endPos);
		
		if (scalarProjOfPosOnConnection < 0f){
			return connection.a.m_transform.position;
			
		}else if (scalarProjOfPosOnConnection*scalarProjOfPosOnConnection >
		          lengthSqrd){
			return connection.b.m_transform.position;

		}else{
			return connection.a.m_transform.position + endPos*scalarProjOfPosOnConnection;
		}

	}
	
	//calculates where a junction should be positioned (in position and rotation) to align
	//with the road that goes between 2 NavPoints
	public static void AlignTransformWithConnection(Transform targetTransform, NavPoint pointA,
	                                                NavPoint pointB, float distanceFromRoad, bool moveTowardsRoads,
	                                                bool moveAwayFromRoad){
		Vector3 targetOffset = targetTransform.position - pointA.m_transform.position;
		
		Vector3 connectionVec = pointB.m_transform.position - pointA.m_transform.position;
		float lengthSqrd = connectionVec.sqrMagnitude;
		connectionVec.Normalize();
		
		float scalarProjOfPosOnConnection = Vector3.Dot(targetOffset, connectionVec);

		Vector3 referenceUp = Vector3.up;

		//make connection vector right handed
		if (Vector3.Dot(Vector3.Cross(targetOffset, connectionVec), referenceUp) < 0f){
			connectionVec *= -1f;
		}

		//rotation of the junction is the right of the connection vector
		Vector3 rotation = Vector3.Cross(referenceUp, connectionVec);
		// LookRotation makes local forward point away from the road, so Translate(Vector3.back)
		// moves toward it.
		targetTransform.rotation = Quaternion.LookRotation(rotation, referenceUp);

		if (scalarProjOfPosOnConnection < 0f){
			targetTransform.position = pointA.m_transform.position;

			// Past an end the transform snaps onto that end point and then backs off along its new
			// facing.
			targetTransform.Translate(Vector3.back*distanceFromRoad);
		}else if (scalarProjOfPosOnConnection*scalarProjOfPosOnConnection >
		          lengthSqrd){
			targetTransform.position = pointB.m_transform.position;
			
			targetTransform.Translate(Vector3.back*distanceFromRoad);
		}else{
			//somewhere in the middle of the connection vector
			float distToRoad = (Vector3.Cross(connectionVec, targetOffset)).magnitude;

			//check conditions for moving up or down road
			if (((distToRoad < distanceFromRoad) && moveAwayFromRoad) ||
			    ((distToRoad > distanceFromRoad) && moveTowardsRoads)){
				//we are too close or too far
				//translate into position
				//distanceFromRoad - distToRoad gives the signed number of units to move
				//back to move the point to the required distance from the road
				targetTransform.Translate(Vector3.back*(distanceFromRoad - distToRoad));
			}

		}

	}

	//calculates where a junction should be positioned (in position and rotation) to align
	//with the road that is represented by the given point connection
	public static void AlignTransformWithConnection(Transform targetTransform, NavPointManager.Connection connection, 
	                                                float distanceFromRoad, float maxDistanceFromRoad, bool moveAwayFromRoad){

		Vector3 targetOffset = targetTransform.position - connection.a.m_transform.position;
		
		Vector3 connectionVec = connection.b.m_transform.position - connection.a.m_transform.position;
		float lengthSqrd = connectionVec.sqrMagnitude;
		connectionVec.Normalize();
		
		float scalarProjOfPosOnConnection = Vector3.Dot(targetOffset, connectionVec);
		
		Vector3 referenceUp = Vector3.up;

		// Past end a, the transform faces that end point and is kept between distanceFromRoad and
		// maxDistanceFromRoad from it.
		if (scalarProjOfPosOnConnection < 0f){
			
			Vector3 dirToA = connection.a.m_transform.position - targetTransform.position;
			float dist = dirToA.magnitude;

			// Dividing by dist is undefined when the transform sits exactly on the end point.
			targetTransform.rotation = Quaternion.LookRotation(dirToA/dist, referenceUp);

			if ((dist < distanceFromRoad) && moveAwayFromRoad){
				targetTransform.Translate(Vector3.back*(distanceFromRoad - dist));
			}else if (dist > maxDistanceFromRoad){
				// Here dist is above the max so the amount is negative and moves the transform
				// forward toward the point.
				targetTransform.Translate(Vector3.back*(maxDistanceFromRoad - dist));
			}

		}else if (scalarProjOfPosOnConnection*scalarProjOfPosOnConnection >
		          lengthSqrd){

			Vector3 dirToB = connection.b.m_transform.position - targetTransform.position;
			float dist = dirToB.magnitude;
			
			targetTransform.rotation = Quaternion.LookRotation(dirToB/dist, referenceUp);
			
			if ((dist < distanceFromRoad) && moveAwayFromRoad){
				targetTransform.Translate(Vector3.back*(distanceFromRoad - dist));
			}else if (dist > maxDistanceFromRoad){
				targetTransform.Translate(Vector3.back*(maxDistanceFromRoad - dist));
			}

		}else{
			//somewhere in the middle of the connection vector

			//make connection vector right handed
			if (Vector3.Dot(Vector3.Cross(targetOffset, connectionVec), referenceUp) < 0f){
				connectionVec *= -1f;
			}

			//rotation of the junction is the right of the connection vector
			Vector3 rotation = Vector3.Cross(referenceUp, connectionVec);
			targetTransform.rotation = Quaternion.LookRotation(rotation, referenceUp);

			float distToRoad = (Vector3.Cross(connectionVec, targetOffset)).magnitude;
			
			//distanceFromRoad - distToRoad gives the signed number of units to move
			//back to move the point to the required distance from the road
			if ((distToRoad < distanceFromRoad) && moveAwayFromRoad){
				targetTransform.Translate(Vector3.back*(distanceFromRoad - distToRoad));
			}else if (distToRoad > maxDistanceFromRoad){
				targetTransform.Translate(Vector3.back*(maxDistanceFromRoad - distToRoad));
			}
		}
		
	}

	//given an array of points returns the connection that joins given points regardless of orders
	//of points or order of connection within points array
	public static NavPointManager.Connection FindConnection(NavPointManager.Connection[] connections, NavPoint a,
	                                                        NavPoint b){
		// Array.Find returns null when no connection joins the two points.
		return System.Array.Find(connections, 
		                         (NavPointManager.Connection con) => (((con.a == a) && (con.b == b)) ||
		                                                              ((con.b == a) && (con.a == b))));
	}
}
