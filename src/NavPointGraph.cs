/*
 * Builds a pathfinding graph from the NavPointManager's points, creating one node per point in the
 * same order, and answers nearest-node queries by snapping the query to the endpoint of a road
 * connection.
 */
using Pathfinding;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

[JsonOptIn]
public class NavPointGraph : NavGraph
{
	public override void Scan()
	{
		NavPoint[] points = NavPointManager.Instance().GetPoints();
		nodes = CreateNodes(points.Length);
		for (int i = 0; i < points.Length; i++)
		{
			NavPoint navPoint = points[i];
			Pathfinding.Node node = nodes[i];
			NavPoint[] connections = navPoint.connections;
			node.position = new Int3(navPoint.transform.position);
			node.connections = new Pathfinding.Node[connections.Length];
			node.connectionCosts = new int[connections.Length];
			node.walkable = true;
			for (int j = 0; j < connections.Length; j++)
			{
				// Neighbours are matched by a linear search over all points, relying on node index
				// k belonging to point k.
				for (int k = 0; k < points.Length; k++)
				{
					if (points[k] == connections[j])
					{
						node.connections[j] = nodes[k];
						// The cost is the distance rounded up, so 12.3 units costs 13.
						node.connectionCosts[j] = Mathf.CeilToInt((navPoint.transform.position - points[k].transform.position).magnitude);
					}
				}
			}
		}
	}

	public override NNInfo GetNearest(Vector3 position, NNConstraint constraint, Pathfinding.Node hint)
	{
		NavPointManager.Connection connection = null;
		// Finds the closest of the manager's good connections, then hands the base lookup
		// whichever endpoint of that connection is nearer to the query position.
		NavPointUtils.FindClosestNavConnection(position, NavPointManager.Instance().GetGoodConnections(), out connection);
		if (connection == null)
		{
			Debug.LogWarning("Unable to find closest connection in NavPointGraph.GetNearest");
			// When no connection is found, the base lookup runs at the raw position instead.
			return base.GetNearest(position, constraint, hint);
		}
		Vector3 toA = position - connection.a.transform.position;
		Vector3 toB = position - connection.b.transform.position;
		if (toA.sqrMagnitude < toB.sqrMagnitude)
		{
			return base.GetNearest(connection.a.transform.position, constraint, hint);
		}
		return base.GetNearest(connection.b.transform.position, constraint, hint);
	}
}
