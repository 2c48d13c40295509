// Stand-in for the A* Pathfinding Project's Seeker: the component that asks for paths and hands them back a frame later.
using Pathfinding;
using UnityEngine;

public class Seeker : MonoBehaviour
{
	public StartEndModifier startEndModifier = new StartEndModifier();

	private Path m_pending;

	// As with the threaded search, the answer arrives on a later frame; a newer request replaces
	// one not yet answered, whose callback is then never called.
	public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
	{
		Path p = new Path();
		p.m_startPoint = start;
		p.m_endPoint = end;
		p.callback = callback;
		m_pending = p;
		return p;
	}

	private void Update()
	{
		if (m_pending == null)
		{
			return;
		}
		Path p = m_pending;
		m_pending = null;
		p.Calculate(AstarPath.active);
		if (!p.error)
		{
			startEndModifier.Apply(p);
		}
		if (p.callback != null)
		{
			p.callback(p);
		}
	}
}
