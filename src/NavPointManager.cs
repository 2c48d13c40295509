/*
 * Keeps a road navigation graph of NavPoint objects and sorts the links between them into good,
 * named, orphan, outside and bad lists, so passes can set parts of the graph aside and later
 * restore them. Points hold their links directly through AddConnection and RemoveConnection. The
 * Connection records in these lists mirror those links, and Connect and Disconnect update both
 * sides together. IdentifyOrphans and CapPointsToBounds move detached trees and out-of-area parts
 * into side lists. ReconnectGraph consumes the m_reconnectData that CapPointsToBounds fills, so it
 * has to run after it. TidyUpBadConnections merges flagged pairs, SplitLongConnections subdivides
 * links, and CalcSpawnPointCount counts spread-out entry points on a bounds edge.
 */
using System.Collections.Generic;
using UnityEngine;


public class NavPointManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so Instance returns null until a NavPointManager has woken, and the last one
	/// to wake replaces any earlier one.
	/// </summary>
	private static NavPointManager g_instance;


	public static NavPointManager Instance()
	{
		return g_instance;
	}

	/// <summary>
	/// An unordered pair whose ends are reassigned in place by CapPointsToBounds and
	/// TidyUpBadConnections. It does not override equality, so list lookups and dictionary keys
	/// match by reference, and two records for the same pair count as different.
	/// </summary>
	[System.Serializable]
	public class Connection
	{
		public NavPoint	a;
		public NavPoint	b;

		public Connection(NavPoint _a, NavPoint _b)
		{
			a = _a;
			b = _b;
		}
	}


	/// <summary>
	/// Points in the working graph; points moved to the orphan or outside lists are removed from
	/// here until ReconnectGraph adds them back.
	/// </summary>
	private List<NavPoint>			m_points				= new List<NavPoint>();
	private List<NavPoint>			m_orphanPoints			= new List<NavPoint>();
	private List<NavPoint>			m_outsidePoints			= new List<NavPoint>();
	/// <summary>
	/// Every record made by Connect, orphaned ones included; outside records built directly in
	/// CapPointsToBounds are not added here.
	/// </summary>
	private List<Connection>		m_allConnections		= new List<Connection>();
	private List<Connection>		m_goodConnections		= new List<Connection>();
	private List<Connection>		m_namedConnections		= new List<Connection>();
	private List<Connection>		m_orphanConnections		= new List<Connection>();
	private List<Connection>		m_outsideConnections	= new List<Connection>();
	private List<Connection>		m_badConnections		= new List<Connection>();
	/// <summary>
	/// Each key names a pair that ReconnectGraph links again, and the value is the capping point it
	/// destroys first.
	/// </summary>
	private Dictionary<Connection, NavPoint> m_reconnectData	= new Dictionary<Connection, NavPoint>();


	private void Awake()
	{
		g_instance = this;
	}

	/// <summary>
	/// Destroys the GameObjects of every point in the three point lists, then empties all
	/// bookkeeping, including any pending reconnect data.
	/// </summary>
	public void Clear()
	{
		foreach ( NavPoint point in m_points )
		{
			DestroyImmediate(point.gameObject);
		}
		m_points.Clear();

		foreach ( NavPoint point in m_orphanPoints )
		{
			DestroyImmediate(point.gameObject);
		}
		m_orphanPoints.Clear();

		foreach ( NavPoint point in m_outsidePoints )
		{
			DestroyImmediate(point.gameObject);
		}
		m_outsidePoints.Clear();

		m_allConnections.Clear();
		m_goodConnections.Clear();
		m_namedConnections.Clear();
		m_orphanConnections.Clear();
		m_badConnections.Clear();
		m_outsideConnections.Clear();

		m_reconnectData.Clear();
	}

	public NavPoint CreateNavPoint(string name)
	{
		GameObject go = new GameObject(name);
		NavPoint point = go.AddComponent<NavPoint>();
		m_points.Add(point);
		return point;
	}

	/// <summary>
	/// Links both points both ways and adds one record to the all and good lists, and to the named
	/// list when roadName is not empty; calling it twice for a pair yields two records.
	/// </summary>
	public Connection Connect(NavPoint a, NavPoint b, string roadName)
	{
		a.AddConnection(b, roadName);
		b.AddConnection(a, roadName);

		Connection connection = new Connection(a, b);
		m_allConnections.Add(connection);
		m_goodConnections.Add(connection);
		if ( roadName != string.Empty )
		{
			m_namedConnections.Add(connection);
		}
		return connection;
	}

	/// <summary>
	/// The second half goes through OneWayDisconnect, so the matching record also leaves the all,
	/// good, named and orphan lists.
	/// </summary>
	public void Disconnect(NavPoint a, NavPoint b)
	{
		a.RemoveConnection(b);
		OneWayDisconnect(b, a);
	}

	/// <summary>
	/// Drops only from's link to to, but removes the first record joining the pair in either order;
	/// if none matches, Find yields null and the Remove calls change nothing.
	/// </summary>
	private void OneWayDisconnect(NavPoint from, NavPoint to)
	{
		from.RemoveConnection(to);

		Connection connection = m_allConnections.Find(delegate (Connection con)
		{
			return (con.a == from && con.b == to) ||
					(con.a == to && con.b == from);
		});
		m_allConnections.Remove(connection);

		m_goodConnections.Remove(connection);
		m_namedConnections.Remove(connection);
		m_orphanConnections.Remove(connection);
	}

	/// <summary>
	/// TidyUpBadConnections treats a as the point to remove and b as the one to keep.
	/// </summary>
	public void FlagBadConnection(Connection con)
	{
		m_badConnections.Add(con);
	}

	/// <summary>
	/// Each getter returns a new array, so editing it leaves the lists unchanged.
	/// </summary>
	public Connection[] GetGoodConnections()
	{
		return m_goodConnections.ToArray();
	}

	public Connection[] GetNamedConnections()
	{
		return m_namedConnections.ToArray();
	}

	public Connection[] GetOrphanConnections()
	{
		return m_orphanConnections.ToArray();
	}

	public Connection[] GetOutsideConnections()
	{
		return m_outsideConnections.ToArray();
	}

	public NavPoint[] GetPoints()
	{
		return m_points.ToArray();
	}

	public NavPoint[] GetOrphanPoints()
	{
		return m_orphanPoints.ToArray();
	}

	public NavPoint[] GetOutsidePoints()
	{
		return m_outsidePoints.ToArray();
	}

	/// <summary>
	/// Keeps one tree of points as the good one; every point of any other tree, and every record
	/// touching such a point, moves to the orphan lists while staying in m_allConnections.
	/// </summary>
	public void IdentifyOrphans()
	{
		if ( m_points.Count == 0 )
		{
			Debug.LogWarning("No navpoints! Unable to trim orphan trees");
			return;
		}

		List<NavPoint.TreeValue> values = CalcTreeValues();

		// Descending sort puts the largest TreeValue.value first, as the fallback choice for the
		// good tree.
		values.Sort((a, b) => b.value.CompareTo(a.value));

		NavPoint.TreeValue goodTreeValue = values[0];

		Connection closestConn;
		float dummy;
		// When a good connection nearest the world origin is found, its tree overrides the
		// largest-value choice.
		NavPointUtils.FindClosestNavConnection(Vector3.zero, GetGoodConnections(), out closestConn, out dummy);
		if ( closestConn != null )
		{
			goodTreeValue = closestConn.a.treeValue;
		}

		foreach ( NavPoint point in m_points )
		{
			if ( point.treeValue == goodTreeValue )
			{
				continue;
			}

			m_orphanPoints.Add(point);
		}

		foreach ( Connection con in m_allConnections )
		{
			if ( m_orphanPoints.Contains(con.a) ||
				 m_orphanPoints.Contains(con.b) )
			{
				m_orphanConnections.Add(con);
			}
		}

		// Contains is a linear scan, so each RemoveAll costs the list size times the orphan count.
		m_goodConnections.RemoveAll(connection => m_orphanConnections.Contains(connection));
		m_namedConnections.RemoveAll(connection => m_orphanConnections.Contains(connection));
		m_points.RemoveAll(point => m_orphanPoints.Contains(point));
	}

	/// <summary>
	/// Resets every treeValue first so values from an earlier run cannot mark points as visited. A
	/// point given a value by an earlier SetTreeValue call in this loop is skipped, so the list
	/// holds one entry per point that was still unset when reached.
	/// </summary>
	private List<NavPoint.TreeValue> CalcTreeValues()
	{
		foreach ( NavPoint point in m_points )
		{
			point.treeValue = null;
		}

		// compute the value of each branch
		List<NavPoint.TreeValue> values = new List<NavPoint.TreeValue>();
		foreach ( NavPoint point in m_points )
		{
			if ( point.treeValue != null )
			{
				continue;
			}
			NavPoint.TreeValue val = new NavPoint.TreeValue();
			values.Add(val);
			point.SetTreeValue(val);
		}

		return values;
	}

	/// <summary>
	/// Merges each flagged pair by moving a's links onto b and destroying a, in list order.
	/// </summary>
	public void TidyUpBadConnections()
	{
		for ( int i = 0; i < m_badConnections.Count; ++i )
		{
			Connection con = m_badConnections[i];
			NavPoint duplicate = con.a;
			NavPoint keep      = con.b;

			// Rewrites below can make both ends equal: entries (A,B) then (B,A) become (B,B) after
			// A merges into B, and that entry is skipped here.
			if ( duplicate == keep )
			{
				continue;
			}

			Debug.Log("Combining nodes " + duplicate.gameObject.name + " and " + keep.name);

			for ( int index = 0; index < duplicate.connections.Length; ++index )
			{
				NavPoint connectedTo = duplicate.connections[index];
				string roadName = connectedTo.GetStreetName(duplicate);

				// Only connectedTo's side and the record are removed, so duplicate's own link list
				// stays unchanged while this loop indexes it.
				OneWayDisconnect(connectedTo, duplicate);

				// Skipping keep avoids a self-link, and skipping existing neighbours avoids a
				// second link and record.
				if ( connectedTo == keep ||

					 keep.IsConnectedTo(connectedTo) )
				{
					continue;
				}

				Connect(keep, connectedTo, roadName);
			}

			// Later entries naming the destroyed point now name keep; only one end per entry is
			// rewritten, a before b.
			for ( int index = i+1; index < m_badConnections.Count; ++index )
			{
				if ( m_badConnections[index].a == duplicate )
				{
					m_badConnections[index].a = keep;
				}
				else if ( m_badConnections[index].b == duplicate )
				{
					m_badConnections[index].b = keep;
				}
			}

			m_points.Remove(duplicate);
			DestroyImmediate(duplicate.gameObject);
		}
	}

	/// <summary>
	/// Cuts each good link that joins a point flagged in the play area to one flagged outside. Each
	/// crossing gets up to two new points at the crossing, and the data needed to undo the cut goes
	/// into m_reconnectData. Returns the inside ends left on the boundary, which are either new
	/// points or existing endpoints.
	/// </summary>
	public List<NavPoint> CapPointsToBounds(Bounds bounds)
	{
		List<NavPoint> inPointsExposedByCaps = new List<NavPoint>();
		foreach ( NavPoint point in m_points )
		{
			if ( point.m_inPlayArea == true )
			{
				continue;
			}

			m_outsidePoints.Add(point);
		}

		// The loop edits record fields and other lists but never adds to or removes from
		// m_goodConnections, so the enumeration stays valid; removal comes after the loop.
		foreach ( Connection connection in m_goodConnections )
		{
			bool isAOutside = !connection.a.m_inPlayArea;
			bool isBOutside = !connection.b.m_inPlayArea;

			if ( !isAOutside && !isBOutside )
			{
				continue;
			}

			if ( isAOutside && isBOutside )
			{
				m_outsideConnections.Add(connection);
				continue;
			}

			// inNav is the endpoint flagged outside and outNav the one flagged inside;
			// boundsIntersection lies at IntersectRay's out distance along the ray from inNav
			// toward outNav.
			NavPoint inNav  = isAOutside ? connection.a : connection.b;
			NavPoint outNav = isAOutside ? connection.b : connection.a;
			Ray ray = new Ray(inNav.transform.position, outNav.transform.position - inNav.transform.position);
			float rayDist;
			bounds.IntersectRay(ray, out rayDist);

			Vector3 boundsIntersection = ray.GetPoint(rayDist);

			string roadName = connection.a.GetStreetName(connection.b);
			// Only the point links are cut; the record is either reused with a new end or moved to
			// the outside list below.
			connection.a.RemoveConnection(connection.b);
			connection.b.RemoveConnection(connection.a);

			bool topPieceReplacesOld = true;
			NavPoint topPiece = null;
			NavPoint bottomPiece = null;

			// A top piece is made only when the crossing is not at the inside point. It takes over
			// the outside end of the existing record, which stays good; Vector3 == compares
			// approximately.
			if ( boundsIntersection != outNav.transform.position )
			{
				GameObject go = new GameObject(inNav.gameObject.name + " Capped");
				topPiece = go.AddComponent<NavPoint>();
				go.transform.parent        = transform;
				go.transform.position      = boundsIntersection;
				go.transform.rotation      = inNav.transform.rotation;
				go.transform.localScale    = Vector3.one;
				
				if ( go.transform.position != outNav.transform.position )
				{
					m_points.Add(topPiece);
					inPointsExposedByCaps.Add(topPiece);
					outNav.AddConnection(topPiece, roadName);
					topPiece.AddConnection(outNav, roadName);
					if ( isAOutside )
					{
						connection.a = topPiece;
					}
					else
					{
						connection.b = topPiece;
					}
					topPieceReplacesOld = false;
				}
				else
				{
					// Destroy is deferred to the end of the frame, unlike the DestroyImmediate
					// calls elsewhere.
					Destroy(go);
					topPiece = null;
					inPointsExposedByCaps.Add(outNav);
				}
			}
			else
			{
				inPointsExposedByCaps.Add(outNav);
			}

			// A bottom piece, flagged outside and linked to inNav, is made unless the crossing is
			// at the outside point. It reuses the record when no top piece took it; otherwise it
			// gets a new record that is not in m_allConnections.
			if ( boundsIntersection != inNav.transform.position )
			{
				GameObject go = new GameObject(inNav.gameObject.name + " Capped Outside");
				bottomPiece = go.AddComponent<NavPoint>();
				go.transform.parent        = transform;
				go.transform.position      = boundsIntersection;
				go.transform.rotation      = inNav.transform.rotation;
				go.transform.localScale    = Vector3.one;
				
				if ( go.transform.position != inNav.transform.position )
				{
					bottomPiece.m_inPlayArea = false;
					m_outsidePoints.Add(bottomPiece);
					inNav.AddConnection(bottomPiece, roadName);
					bottomPiece.AddConnection(inNav, roadName);
					if ( topPieceReplacesOld )
					{
						if ( isAOutside )
						{
							connection.b = bottomPiece;
						}
						else
						{
							connection.a = bottomPiece;
						}
						m_outsideConnections.Add(connection);
					}
					else
					{
						m_outsideConnections.Add(new Connection(inNav, bottomPiece));
					}
				}
				else
				{
					Destroy(go);
					bottomPiece = null;
				}
			}

			// With both pieces, ReconnectGraph later destroys the bottom piece and joins the top
			// piece straight to inNav. With one piece, that piece is destroyed and the two
			// original endpoints are joined again. Keys never collide because equality is by
			// reference.
			if ( topPiece != null  &&  bottomPiece != null )
			{
				m_reconnectData[new Connection(topPiece, inNav)] = bottomPiece;
			}
			else if ( bottomPiece != null )
			{
				m_reconnectData[new Connection(outNav, inNav)] = bottomPiece;
			}
			else if ( topPiece != null )
			{
				m_reconnectData[new Connection(outNav, inNav)] = topPiece;
			}

		}

		m_goodConnections.RemoveAll(connection => m_outsideConnections.Contains(connection)); 
		m_namedConnections.RemoveAll(connection => m_outsideConnections.Contains(connection));
		m_points.RemoveAll(point => m_outsidePoints.Contains(point));
		return inPointsExposedByCaps;
	}

	public void ReconnectGraph()
	{
		foreach ( Connection connection in m_reconnectData.Keys )
		{
			NavPoint toBeDestroyed = m_reconnectData[connection];
			string roadName;
			// The piece is linked to only one end of the pair, so the road name is read from that
			// end before the link is cut.
			if ( connection.a.IsConnectedTo(toBeDestroyed) )
			{
				roadName = connection.a.GetStreetName(toBeDestroyed);
				Disconnect(connection.a, toBeDestroyed);
				// Disconnect does not search the outside list, so outside records touching the
				// piece are removed here.
				m_outsideConnections.RemoveAll((con) => con.a == toBeDestroyed || con.b == toBeDestroyed);
			}
			else
			{
				roadName = connection.b.GetStreetName(toBeDestroyed);
				Disconnect(connection.b, toBeDestroyed);
				m_outsideConnections.RemoveAll((con) => con.a == toBeDestroyed || con.b == toBeDestroyed);
			}

			// The piece leaves every point list before its object is destroyed.
			m_points.Remove(toBeDestroyed);
			m_orphanPoints.Remove(toBeDestroyed);
			m_outsidePoints.Remove(toBeDestroyed);
			DestroyImmediate(toBeDestroyed.gameObject);


			Connect(connection.a, connection.b, roadName);
		}

		m_reconnectData.Clear();

		// Orphan and outside records return to the good list but not to the named list.
		m_goodConnections.AddRange(m_orphanConnections);
		m_goodConnections.AddRange(m_outsideConnections);
		
		m_orphanConnections.Clear();
		m_outsideConnections.Clear();
		
		m_points.AddRange(m_orphanPoints);
		m_points.AddRange(m_outsidePoints);

		m_orphanPoints.Clear();
		m_outsidePoints.Clear();
	}

	/// <summary>
	/// Counts spread-out entry points, at most five, where good links cross the bounds; crossing is
	/// judged with bounds.Contains rather than m_inPlayArea. The outside end of each crossing is
	/// cut from its other neighbours, so tree values split there, and those links are re-added
	/// afterwards.
	/// </summary>
	public int CalcSpawnPointCount(Bounds bounds, float minPreferredAngle, float minDefiniteAngle)
	{
		Dictionary<Connection, NavPoint> outsideConnections = new Dictionary<Connection, NavPoint>();
		foreach ( Connection connection in m_goodConnections )
		{
			bool isAOutside = !bounds.Contains(connection.a.transform.position);
			bool isBOutside = !bounds.Contains(connection.b.transform.position);

			// Equal flags cover both-inside and both-outside links.
			if ( isAOutside == isBOutside )
			{
				continue;
			}

			NavPoint inNav  = isAOutside ? connection.a : connection.b;
			outsideConnections[connection] = inNav;
		}

		List<Connection> newConnections = new List<Connection>();
		foreach ( Connection connection in outsideConnections.Keys )
		{
			NavPoint inPoint = outsideConnections[connection];
			NavPoint otherPoint = outsideConnections[connection] == connection.a ? connection.b : connection.a;
			// Copied because the loop removes links from inPoint while walking them.
			List<NavPoint> neighbors = new List<NavPoint>(inPoint.connections);
			
			foreach ( NavPoint neighbor in neighbors )
			{
				if ( neighbor == otherPoint )
				{
					continue;
				}

				inPoint.RemoveConnection(neighbor);
				neighbor.RemoveConnection(inPoint);
				
				// Cut links have no records in any list; they are kept only to be re-added later.
				newConnections.Add(new Connection(inPoint, neighbor));
			}
		}

		CalcTreeValues();

		Connection closestConn;
		float dummy;
		// Only edge points on the tree holding the good connection nearest the bounds centre
		// count.
		NavPointUtils.FindClosestNavConnection(bounds.center, GetGoodConnections(), out closestConn, out dummy);
		if ( closestConn == null )
		{
			return 0;
		}

		NavPoint.TreeValue goodTreeValue = closestConn.a.treeValue;

		m_potentialSpawnPoints.Clear();
		foreach ( Connection connection in outsideConnections.Keys )
		{
			if ( connection.a.treeValue != goodTreeValue )
			{
				// Not in the right region
				continue;
			}

			NavPoint inPoint = outsideConnections[connection];
			NavPoint outsidePoint = outsideConnections[connection] == connection.a ? connection.b : connection.a;

			Ray ray = new Ray(inPoint.transform.position, outsidePoint.transform.position - inPoint.transform.position);
			float rayDist;
			bounds.IntersectRay(ray, out rayDist);
			Vector3 spawnPoint = ray.GetPoint(rayDist);
			m_potentialSpawnPoints.Add(spawnPoint);
		}

		// The returned list is the shared m_selectedSpawnPoints field, so only its count is read.
		List<Vector3> actualSpawnPoints = SelectSpawnPoints(m_potentialSpawnPoints, bounds.center, 5, minPreferredAngle, minDefiniteAngle);

		// The lists were not changed by the cut, so only the point links need restoring.
		foreach ( Connection connection in newConnections )
		{
			connection.a.AddConnection(connection.b, string.Empty);
			connection.b.AddConnection(connection.a, string.Empty);
		}

		return actualSpawnPoints.Count;
	}

	/// <summary>
	/// Picks up to desiredCount candidates spread around basePosition, trying those with the widest
	/// angular gaps first.
	/// </summary>
	private List<Vector3> SelectSpawnPoints(List<Vector3> potentialSpots, Vector3 basePosition, int desiredCount, float preferredAngle, float minAngle)
	{
		List<PotentialSpawnPoint> pushThesePoints = new List<PotentialSpawnPoint>();
		foreach ( Vector3 spot in potentialSpots )
		{
			pushThesePoints.Add(new PotentialSpawnPoint(spot));
		}

		List<PotentialSpawnPoint> chosenPoints = new List<PotentialSpawnPoint>();
		List<PotentialSpawnPoint> rejectedPoints = new List<PotentialSpawnPoint>();

		foreach ( PotentialSpawnPoint point in pushThesePoints )
		{
			// Bearing in degrees in the XZ plane, from -180 to 180, measured from +X toward +Z.
			point.angle = (180.0f / Mathf.PI) * Mathf.Atan2(point.position.z - basePosition.z, point.position.x - basePosition.x);
		}

		pushThesePoints.Sort((a, b) => a.angle.CompareTo(b.angle));

		int potentialSpotsCount = pushThesePoints.Count;
		// After sorting, angleToNext sums the gaps to the previous and next candidates, wrapping
		// at both ends. For angles -90, 0 and 90 the sums are 270, 180 and 270; a single candidate
		// is its own neighbour and gets 0.
		for ( int i=0; i<potentialSpotsCount; ++i )
		{
			PotentialSpawnPoint thisPoint = pushThesePoints[i];
			PotentialSpawnPoint prevPoint = i > 0 ? pushThesePoints[i-1] : pushThesePoints[potentialSpotsCount-1];
			PotentialSpawnPoint nextPoint = i < potentialSpotsCount - 1 ? pushThesePoints[i+1] : pushThesePoints[0];
			thisPoint.angleToNext = Mathf.Abs(Mathf.DeltaAngle(prevPoint.angle, thisPoint.angle));
			thisPoint.angleToNext += Mathf.Abs(Mathf.DeltaAngle(thisPoint.angle, nextPoint.angle));
		}

		// List.Sort is not stable, so ties have no set order.
		pushThesePoints.Sort((a, b) => b.angleToNext.CompareTo(a.angleToNext));

		int counter = 0;
		// With preferredAngle 100, the example picks -90 and 90, and rejects 0 because it is only
		// 90 degrees from each.
		foreach ( PotentialSpawnPoint point in pushThesePoints )
		{
			if ( IsTooCloseToExistingSpawners(point, chosenPoints, preferredAngle) )
			{
				rejectedPoints.Add(point);
				continue;
			}

			chosenPoints.Add(point);
			++counter;
			if ( counter == desiredCount )
			{
				break;
			}
		}

		// We're only allowed to go the second loop if we couldn't find enough points with the preferred angle
		if ( counter < desiredCount )
		{
			// Retries rejects against the looser minAngle; with 60, the 0 candidate is accepted,
			// giving three points.
			foreach ( PotentialSpawnPoint point in rejectedPoints )
			{
				if ( IsTooCloseToExistingSpawners(point, chosenPoints, minAngle) )
				{
					continue;
				}

				chosenPoints.Add(point);
				++counter;
				if ( counter == desiredCount )
				{
					break;
				}
			}
		}

		// The field is reused and returned directly, so each call overwrites the previous result.
		m_selectedSpawnPoints.Clear();
		foreach ( PotentialSpawnPoint point in chosenPoints )
		{
			m_selectedSpawnPoints.Add(point.position);
		}

		return m_selectedSpawnPoints;
	}

	private class PotentialSpawnPoint
	{
		public PotentialSpawnPoint(Vector3 pos)
		{
			position = pos;
		}

		public Vector3 position;
		public float angle;
		public float angleToNext;
	}

	private List<Vector3> m_potentialSpawnPoints = new List<Vector3>();
	private List<Vector3> m_selectedSpawnPoints = new List<Vector3>();

	/// <summary>
	/// The difference is measured the short way round, so 350 and 10 are 20 apart; an empty list
	/// gives false.
	/// </summary>
	private bool IsTooCloseToExistingSpawners(PotentialSpawnPoint potentialSpawnPoint, List<PotentialSpawnPoint> spawnPoints, float minAngle)
	{
		foreach ( PotentialSpawnPoint point in spawnPoints )
		{
			if ( Mathf.Abs(Mathf.DeltaAngle(point.angle, potentialSpawnPoint.angle)) < minAngle )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Each good link at least maxLength long gets floor(L / maxLength) evenly spaced new points,
	/// so every piece is shorter than maxLength. L = 25 with maxLength 10 gives points at 8.33 and
	/// 16.67; L = 10 gives one point at 5.
	/// </summary>
	public void SplitLongConnections(float maxLength)
	{
		float maxLengthSqr = maxLength * maxLength;

		Dictionary<Connection, List<Connection>> newConnectionsByOldOne = new Dictionary<Connection, List<Connection>>();
		foreach ( Connection connection in m_goodConnections )
		{
			float lengthSqr = (connection.a.transform.position - connection.b.transform.position).sqrMagnitude;
			if ( lengthSqr < maxLengthSqr )
			{
				continue;
			}

			float length = Mathf.Sqrt(lengthSqr);
			int newSegmentCount = (int)(length / maxLength);
			float newSegmentLength = length / (newSegmentCount + 1);
			// Ray normalises its direction, so GetPoint takes world distances from a.
			Ray ray = new Ray(connection.a.transform.position, connection.b.transform.position - connection.a.transform.position);

			NavPoint[] newNavPoints = new NavPoint[newSegmentCount + 2];
			newNavPoints[0] = connection.a;
			for ( int i=0; i<newSegmentCount; ++i )
			{
				GameObject go = new GameObject(connection.a.name + " " + connection.b.name + " Split");
				NavPoint point = go.AddComponent<NavPoint>();

				go.transform.parent        = transform;
				go.transform.position      = ray.GetPoint((i+1) * newSegmentLength);
				go.transform.rotation      = connection.a.transform.rotation;
				go.transform.localScale    = Vector3.one;

				newNavPoints[i+1] = point;
				m_points.Add(point);
			}
			newNavPoints[newSegmentCount+1] = connection.b;


			List<Connection> newConnections = new List<Connection>();
			for ( int i=1; i<newNavPoints.Length; ++i )
			{
				newConnections.Add(new Connection(newNavPoints[i-1], newNavPoints[i]));
			}

			newConnectionsByOldOne[connection] = newConnections;
		}

		// Links change in a second pass because Disconnect and Connect edit m_goodConnections,
		// which the first loop enumerates.
		foreach ( var kvp in newConnectionsByOldOne )
		{
			Connection oldConnection = kvp.Key;
			List<Connection> newConnections = kvp.Value;

			// The name is read before Disconnect removes the link; each new piece gets a fresh
			// record through Connect.
			string roadName = oldConnection.a.GetStreetName(oldConnection.b);
			Disconnect(oldConnection.a, oldConnection.b);
			foreach ( Connection connection in newConnections )
			{
				Connect(connection.a, connection.b, roadName);
			}
		}
	}
}
