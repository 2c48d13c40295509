// Stand-in for the A* Pathfinding Project's NavGraph: the base of a graph, its nodes and the nearest-node search.
using UnityEngine;

namespace Pathfinding
{
	public abstract class NavGraph
	{
		public Node[] nodes;

		public abstract void Scan();

		public virtual Node[] CreateNodes(int number)
		{
			Node[] created = new Node[number];
			for (int i = 0; i < number; i++)
			{
				created[i] = new Node();
			}
			return created;
		}

		public virtual NNInfo GetNearest(Vector3 position, NNConstraint constraint, Node hint)
		{
			Node best = null;
			float bestSqr = float.PositiveInfinity;
			if (nodes != null)
			{
				foreach (Node node in nodes)
				{
					if (node == null || (constraint != null && !constraint.Suitable(node)))
					{
						continue;
					}
					float sqr = ((Vector3)node.position - position).sqrMagnitude;
					if (sqr < bestSqr)
					{
						bestSqr = sqr;
						best = node;
					}
				}
			}
			return new NNInfo(best);
		}
	}
}
