// Stand-in for the A* Pathfinding Project's Path: one start-to-end request and its A* search over the active graphs.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	/// <summary>
	/// Searches with A* from the nodes GetNearest gives for the start and end points, over walkable
	/// connections priced by the node's connectionCosts or else the rounded-up distance, and fills
	/// path and vectorPath with the route, or sets error and empties both.
	/// </summary>
	public delegate void OnPathDelegate(Path p);

	public class Path
	{
		public Vector3[] vectorPath = new Vector3[0];
		public Node[] path = new Node[0];
		public bool error;
		public string errorLog = string.Empty;
		public OnPathDelegate callback;

		internal Vector3 m_startPoint;
		internal Vector3 m_endPoint;

		internal void Calculate(AstarPath astar)
		{
			if (astar == null)
			{
				Fail("No AstarPath object is active");
				return;
			}
			Node start = astar.GetNearest(m_startPoint, NNConstraint.Default).node;
			Node end = astar.GetNearest(m_endPoint, NNConstraint.Default).node;
			if (start == null || end == null)
			{
				Fail("Couldn't find a walkable node close to the " + (start == null ? "start" : "end") + " point");
				return;
			}
			// Costs are the graphs' own integers; the straight distance in the same units never
			// overestimates them, so the first time the end node is taken off the queue its route
			// is a cheapest one.
			Dictionary<Node, long> cost = new Dictionary<Node, long>();
			Dictionary<Node, Node> from = new Dictionary<Node, Node>();
			HashSet<Node> closed = new HashSet<Node>();
			PriorityQueue<Node, double> open = new PriorityQueue<Node, double>();
			cost[start] = 0;
			open.Enqueue(start, Int3.Distance(start.position, end.position));
			while (open.Count > 0)
			{
				Node node = open.Dequeue();
				if (!closed.Add(node))
				{
					continue;
				}
				if (node == end)
				{
					Build(from, end);
					return;
				}
				if (node.connections == null)
				{
					continue;
				}
				for (int i = 0; i < node.connections.Length; i++)
				{
					Node next = node.connections[i];
					if (next == null || !next.walkable || closed.Contains(next))
					{
						continue;
					}
					long step = node.connectionCosts != null && i < node.connectionCosts.Length ? node.connectionCosts[i] : (long)System.Math.Ceiling(Int3.Distance(node.position, next.position));
					long total = cost[node] + step;
					long known;
					if (!cost.TryGetValue(next, out known) || total < known)
					{
						cost[next] = total;
						from[next] = node;
						open.Enqueue(next, total + Int3.Distance(next.position, end.position));
					}
				}
			}
			Fail("Searched all reachable nodes, but could not find target. This can happen if you have nodes with a different tag blocking the way to the goal.");
		}

		private void Build(Dictionary<Node, Node> from, Node end)
		{
			List<Node> nodes = new List<Node>();
			for (Node node = end; node != null; from.TryGetValue(node, out node))
			{
				nodes.Add(node);
			}
			nodes.Reverse();
			path = nodes.ToArray();
			vectorPath = new Vector3[path.Length];
			for (int i = 0; i < path.Length; i++)
			{
				vectorPath[i] = (Vector3)path[i].position;
			}
		}

		private void Fail(string message)
		{
			error = true;
			errorLog += message;
			path = new Node[0];
			vectorPath = new Vector3[0];
		}
	}
}
