using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ear clipping of one simple polygon, given in either winding. Triangles come back clockwise in
/// the XY plane (front faces for the map's Vector3.back normals), as indices into points plus
/// indexOffset. Repeated points, such as the two ends of a bridge to a hole, are allowed.
/// </summary>
public class PolygonTriangulator
{
	public static int[] Triangulate(Vector2[] points, int indexOffset)
	{
		List<int> triangles = new List<int>();
		int count = points.Length;
		if(count < 3)
		{
			return triangles.ToArray();
		}
		// The work list runs counter-clockwise, so an ear is a left turn.
		List<int> ring = new List<int>(count);
		bool counterClockwise = SignedArea(points) >= 0f;
		for(int i = 0; i < count; i++)
		{
			ring.Add(counterClockwise ? i : count - 1 - i);
		}
		int failures = 0;
		int current = 0;
		while(ring.Count > 3)
		{
			int n = ring.Count;
			int prev = ring[(current + n - 1) % n];
			int ear = ring[current];
			int next = ring[(current + 1) % n];
			float turn = Cross(points[prev], points[ear], points[next]);
			if(turn == 0f && (points[ear] == points[prev] || points[ear] == points[next] || IsSpike(points[prev], points[ear], points[next])))
			{
				// A repeated point or a spike adds no area: drop it without a triangle.
				ring.RemoveAt(current);
				failures = 0;
			}
			else if(turn > 0f && (failures >= n || IsEar(points, ring, prev, ear, next)))
			{
				// After a full pass without an ear (self-touching or rounding-broken input) any
				// convex corner is cut, and after two passes any corner is dropped, so the loop
				// always ends.
				AddTriangle(triangles, prev, ear, next, indexOffset);
				ring.RemoveAt(current);
				failures = 0;
			}
			else if(failures >= 2 * n)
			{
				ring.RemoveAt(current);
				failures = 0;
			}
			else
			{
				current++;
				failures++;
			}
			if(current >= ring.Count)
			{
				current = 0;
			}
		}
		if(Cross(points[ring[0]], points[ring[1]], points[ring[2]]) != 0f)
		{
			AddTriangle(triangles, ring[0], ring[1], ring[2], indexOffset);
		}
		return triangles.ToArray();
	}

	static bool IsEar(Vector2[] points, List<int> ring, int prev, int ear, int next)
	{
		Vector2 a = points[prev];
		Vector2 b = points[ear];
		Vector2 c = points[next];
		foreach(int i in ring)
		{
			Vector2 p = points[i];
			// Points that sit on a corner (the corners themselves, or bridge twins) are skipped.
			if(p == a || p == b || p == c)
			{
				continue;
			}
			if(MathUtils.InsideTriangle(a, b, c, p))
			{
				return false;
			}
		}
		return true;
	}

	// The middle point turns straight back along the line it came in on.
	static bool IsSpike(Vector2 a, Vector2 b, Vector2 c)
	{
		return (b.x - a.x) * (c.x - b.x) + (b.y - a.y) * (c.y - b.y) < 0f;
	}

	static void AddTriangle(List<int> triangles, int a, int b, int c, int indexOffset)
	{
		// The ring is counter-clockwise, so the corners are emitted reversed.
		triangles.Add(c + indexOffset);
		triangles.Add(b + indexOffset);
		triangles.Add(a + indexOffset);
	}

	static float SignedArea(Vector2[] points)
	{
		double area = 0.0;
		for(int i = 0, j = points.Length - 1; i < points.Length; j = i++)
		{
			area += (double)points[j].x * points[i].y - (double)points[i].x * points[j].y;
		}
		return (float)(area * 0.5);
	}

	static float Cross(Vector2 a, Vector2 b, Vector2 c)
	{
		return (b.x - a.x) * (c.y - b.y) - (b.y - a.y) * (c.x - b.x);
	}
}
