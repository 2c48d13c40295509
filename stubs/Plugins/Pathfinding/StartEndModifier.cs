// Stand-in for the A* Pathfinding Project's StartEndModifier: puts the exact requested start and end points on a path.
using Pathfinding;
using UnityEngine;

public class StartEndModifier
{
	// Off: the first and last node positions are replaced by the requested points; on: the
	// requested points are added before and after them.
	public bool addPoints;

	internal void Apply(Path p)
	{
		Vector3[] nodes = p.vectorPath;
		if (nodes.Length == 0)
		{
			return;
		}
		if (addPoints)
		{
			Vector3[] points = new Vector3[nodes.Length + 2];
			System.Array.Copy(nodes, 0, points, 1, nodes.Length);
			nodes = points;
		}
		else if (nodes.Length == 1)
		{
			nodes = new Vector3[2];
		}
		nodes[0] = p.m_startPoint;
		nodes[nodes.Length - 1] = p.m_endPoint;
		p.vectorPath = nodes;
	}
}
