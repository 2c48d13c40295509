// Stand-in for the A* Pathfinding Project's NNInfo: the answer of a nearest-node query.
namespace Pathfinding
{
	public struct NNInfo
	{
		public Node node;

		public NNInfo(Node node)
		{
			this.node = node;
		}
	}
}
