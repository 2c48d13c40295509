// Stand-in for the A* Pathfinding Project's AstarPath: the scene's pathfinding object holding the graphs.
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
	public static AstarPath active;

	// Filled by whoever sets up the scene, as the serialised scene data would.
	public NavGraph[] graphs = new NavGraph[0];

	public float maxNearestNodeDistance = 100f;

	private void Awake()
	{
		active = this;
	}

	private void OnDestroy()
	{
		if (active == this)
		{
			active = null;
		}
	}

	public void Scan()
	{
		foreach (NavGraph graph in graphs)
		{
			graph.Scan();
		}
	}

	internal NNInfo GetNearest(Vector3 position, NNConstraint constraint)
	{
		NNInfo best = new NNInfo(null);
		float bestSqr = float.PositiveInfinity;
		foreach (NavGraph graph in graphs)
		{
			NNInfo info = graph.GetNearest(position, constraint, null);
			if (info.node != null)
			{
				float sqr = ((Vector3)info.node.position - position).sqrMagnitude;
				if (sqr < bestSqr)
				{
					bestSqr = sqr;
					best = info;
				}
			}
		}
		return best;
	}
}
