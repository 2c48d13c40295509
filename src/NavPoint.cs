/*
 * Represents one point in a road graph on which a path is built point by point, with pooled
 * markers showing its state: white for points the path can extend to, green for the current end,
 * and hidden for locked and inactive points. PathTo extends the path from this point to the next
 * and lays pooled road markers between them, while BreakPath and SetInactive undo it recursively
 * along nextInPath. State changes ripple into neighbours through connections, so the order of
 * steps in each setter matters. Connections also carry street names, and SetTreeValue spreads one
 * shared counter over the points it reaches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NavPoint : MonoBehaviour
{
	[Serializable]
	public class TreeValue
	{
		public int value;
	}

	private enum NodeState
	{
		Inactive = 0,
		Available = 1,
		End = 2,
		Locked = 3
	}

	public TreeValue treeValue;

	public NavPoint[] connections;

	public NavPoint nextInPath;

	private NodeState state;

	private Transform marker;

	private Renderer markerRenderer;

	public Transform pathMarkerPrefab;

	private Transform[] pathMarkers;

	public float angle;

	public float angleToNext;

	public ObjectPool pointMarkerPool;

	public ObjectPool roadMarkerPool;

	/// <summary>
	/// Distance left over from the previous segment, set by the previous point's PathTo, so that
	/// road markers stay evenly spaced across points.
	/// </summary>
	public float markerSpacingOffset;

	public Dictionary<NavPoint, string> m_streetNames = new Dictionary<NavPoint, string>();

	public float pathMarkerSpacing = 10f;

	public bool showMainRenderer = true;

	public bool m_inPlayArea = true;

	public static bool verboseLoggingStatic;

	public Pathfinding.Node m_pathfindingNode;

	public Transform m_transform;

	private void Awake()
	{
		m_transform = base.transform;
		// Ensures an empty array, so the loops over connections never see null.
		if (connections == null)
		{
			connections = new NavPoint[0];
		}
	}

	private void Start()
	{
	}

	private void SetMarkerVisible(bool visible)
	{
		if (visible && showMainRenderer)
		{
			if (!marker && pointMarkerPool)
			{
				marker = pointMarkerPool.GetObject();
				if (marker)
				{
					marker.position = base.transform.position;
					markerRenderer = marker.GetComponent<Renderer>();
				}
			}
		}
		else if (marker)
		{
			pointMarkerPool.ReturnToPool(marker);
			marker = null;
			markerRenderer = null;
		}
	}

	private void SetMarkerColor(Color color)
	{
		if (markerRenderer)
		{
			markerRenderer.material.color = color;
		}
	}

	public bool IsConnectedTo(NavPoint point)
	{
		return Array.IndexOf(connections, point) != -1;
	}

	public bool IsAvailable()
	{
		return state == NodeState.Available;
	}

	public bool IsLocked()
	{
		return state == NodeState.Locked;
	}

	public void PathTo(NavPoint point)
	{
		// nextInPath is set before the state changes below, so any SetAvailable call that reaches
		// this point returns early and the point stays locked.
		nextInPath = point;
		// Locking comes first so that the following SetEndOfPath overrides the Inactive state that
		// SetLocked gives the next point when it is a neighbour.
		SetLocked();
		nextInPath.SetEndOfPath();
		Vector3 toPoint = point.transform.position - base.transform.position;
		float pathLength = toPoint.magnitude + markerSpacingOffset;
		// Example: distance 25, offset 3 and spacing 10 give a pathLength of 28, two markers at 7
		// and 17 units, and an offset of 8 for the next point, whose first marker then lands 2
		// units past it, keeping the 10-unit rhythm.
		int markerCount = (int)(pathLength / pathMarkerSpacing);
		nextInPath.markerSpacingOffset = pathLength - markerCount * pathMarkerSpacing;
		if (!roadMarkerPool)
		{
			return;
		}
		pathMarkers = roadMarkerPool.GetObjectArray(markerCount);
		// The loop is bounded by both counts in case the array returned by the pool is shorter
		// than requested.
		for (int i = 0; i < markerCount && i < pathMarkers.Length; i++)
		{
			pathMarkers[i].position = base.transform.position + toPoint.normalized * (pathMarkerSpacing * (float)(i + 1) - markerSpacingOffset);
			pathMarkers[i].GetComponent<Renderer>().material.color = Color.red;
		}
	}

	public void BreakPath()
	{
		if (!nextInPath)
		{
			return;
		}
		nextInPath.SetInactive();
		if (pathMarkers != null)
		{
			roadMarkerPool.ReturnArrayToPool(pathMarkers);
			pathMarkers = null;
		}
		nextInPath = null;
		// This point becomes the end again, which makes its neighbours available.
		SetEndOfPath();
	}

	public void SetAvailable()
	{
		Log("SetAvailable");
		// Points that already have a successor on the path keep their state.
		if (nextInPath)
		{
			return;
		}
		SetMarkerVisible(visible: true);
		SetMarkerColor(Color.white);
		foreach (NavPoint navPoint in connections)
		{
			navPoint.SetNotAvailable();
		}
		state = NodeState.Available;
	}

	public void SetEndOfPath()
	{
		Log("SetEndOfPath");
		// Neighbours are made available before this point's own state is set, because each
		// SetAvailable marks its own neighbours, possibly including this point, as not available;
		// setting End afterwards undoes that.
		foreach (NavPoint navPoint in connections)
		{
			navPoint.SetAvailable();
		}
		SetMarkerVisible(visible: true);
		SetMarkerColor(Color.green);
		state = NodeState.End;
	}

	public void SetLocked()
	{
		Log("SetLocked");
		foreach (NavPoint navPoint in connections)
		{
			navPoint.SetNotAvailable();
		}
		SetMarkerVisible(visible: false);
		state = NodeState.Locked;
	}

	public void SetNotAvailable()
	{
		Log("SetNotAvailable");
		// A point with a successor is part of the path and is left untouched.
		if (!nextInPath)
		{
			SetMarkerVisible(visible: false);
			state = NodeState.Inactive;
		}
	}

	public void SetInactive()
	{
		Log("SetInactive");
		switch (state)
		{
		case NodeState.Locked:
			// Clears the rest of the path recursively along nextInPath, returning each segment's
			// road markers to the pool.
			nextInPath.SetInactive();
			if (pathMarkers != null)
			{
				roadMarkerPool.ReturnArrayToPool(pathMarkers);
				pathMarkers = null;
			}
			nextInPath = null;
			break;
		case NodeState.End:
		{
			// Only neighbours still offered as extensions are cleared.
			foreach (NavPoint navPoint in connections)
			{
				if (navPoint.IsAvailable())
				{
					navPoint.SetInactive();
				}
			}
			break;
		}
		}
		SetMarkerVisible(visible: false);
		state = NodeState.Inactive;
	}

	public void AddConnection(NavPoint point, string streetName)
	{
		if (connections == null)
		{
			connections = new NavPoint[1];
		}
		else
		{
			// Grows the array by one; adding the same point twice appends it twice but keeps a
			// single street-name entry.
			Array.Resize(ref connections, connections.Length + 1);
		}
		connections[connections.Length - 1] = point;
		m_streetNames[point] = streetName;
	}

	public void RemoveConnection(NavPoint point)
	{
		for (int i = 0; i < connections.Length; i++)
		{
			if (connections[i] == point)
			{
				// Shifts later entries left over the first match, then trims the last slot.
				for (int j = i + 1; j < connections.Length; j++)
				{
					connections[j - 1] = connections[j];
				}
				Array.Resize(ref connections, connections.Length - 1);
				m_streetNames.Remove(point);
				break;
			}
		}
	}

	public string GetStreetName(NavPoint connection)
	{
		// The Dictionary indexer throws KeyNotFoundException for a point with no street-name
		// entry.
		return m_streetNames[connection];
	}

	public void SetTreeValue(TreeValue tree)
	{
		// All points reached share this one TreeValue instance, and it is incremented once for
		// each newly reached point; starting at 0 from a root with three unvisited reachable
		// points, every point ends up holding value 3. Points that already hold a TreeValue are
		// neither counted nor visited through.
		treeValue = tree;
		foreach (NavPoint navPoint in connections)
		{
			if (navPoint.treeValue == null)
			{
				treeValue.value++;
				navPoint.SetTreeValue(treeValue);
			}
		}
	}

	private void Log(string text)
	{
		if (verboseLoggingStatic)
		{
			Debug.Log(text, this);
		}
	}

	private void OnDrawGizmos()
	{
	}
}
