// Stand-in for the A* Pathfinding Project's NNConstraint: which nodes a nearest-node query may return.
namespace Pathfinding
{
	public class NNConstraint
	{
		internal static readonly NNConstraint Default = new NNConstraint();

		internal virtual bool Suitable(Node node)
		{
			return node.walkable;
		}
	}
}
