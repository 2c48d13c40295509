// Stand-in for the A* Pathfinding Project's Node: a graph node with its links and their costs.
namespace Pathfinding
{
	public class Node
	{
		public Int3 position;
		public Node[] connections;
		public int[] connectionCosts;
		public bool walkable = true;
	}
}
