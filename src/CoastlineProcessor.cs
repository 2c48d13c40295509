using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns the coastline ways of a PoiVectors into the land or sea areas inside a rectangle of the
/// map's local XY plane. OpenStreetMap draws coastlines with the land on their left, so each
/// coastline piece that crosses the rectangle is followed with the wanted surface on its left and
/// closed along the rectangle's edge, counter-clockwise, to the next piece. Rings wholly inside are
/// islands or lakes: with the wanted surface inside they are areas of their own, otherwise holes.
/// With no coastline crossing the rectangle, the outermost ring (or one around the whole
/// rectangle) tells whether the rectangle itself is of the wanted surface; with no coastline at all
/// nothing is made.
/// </summary>
public class CoastlineProcessor
{
	public enum eBuildMode
	{
		SEA,
		LAND
	}

	private PoiVectors m_vectors;
	private eBuildMode m_mode;
	private Bounds2d m_bounds;
	private CoastlinesProcessed m_processed = new CoastlinesProcessed();

	public CoastlineProcessor(PoiVectors vectors, eBuildMode mode)
	{
		m_vectors = vectors;
		m_mode = mode;
	}

	public void SetProcessingBounds(Bounds2d bounds)
	{
		m_bounds = bounds;
	}

	public CoastlinesProcessed CoastlinesProcessed
	{
		get { return m_processed; }
	}

	public void Process()
	{
		m_processed = new CoastlinesProcessed();
		if(m_vectors == null || m_bounds == null)
		{
			return;
		}
		List<List<Vector2>> pieces = new List<List<Vector2>>();
		List<List<Vector2>> rings = new List<List<Vector2>>();
		List<Vector2> enclosing = null;
		Vector2 centre = new Vector2((m_bounds.MinX + m_bounds.MaxX) * 0.5f, (m_bounds.MinY + m_bounds.MaxY) * 0.5f);
		foreach(MapWay way in m_vectors.Ways.Values)
		{
			if(way.areaFlag != MapWay.eAreaFlag.COASTLINE)
			{
				continue;
			}
			List<Vector2> points = GetPoints(way);
			if(points.Count < 2)
			{
				continue;
			}
			if(way.IsClosed() || points[0] == points[points.Count - 1])
			{
				points.RemoveAt(points.Count - 1);
				if(points.Count < 3)
				{
					continue;
				}
				int outside = points.FindIndex(p => !m_bounds.IsInside(p));
				if(outside < 0)
				{
					rings.Add(points);
					continue;
				}
				// Cut open at a point outside, so the ring clips like an open line.
				List<Vector2> open = points.GetRange(outside, points.Count - outside);
				open.AddRange(points.GetRange(0, outside + 1));
				int before = pieces.Count;
				Clip(open, pieces);
				if(pieces.Count == before && ContainsPoint(points, centre) && (enclosing == null || Mathf.Abs(SignedArea(points)) < Mathf.Abs(SignedArea(enclosing))))
				{
					enclosing = points;
				}
			}
			else
			{
				Clip(points, pieces);
			}
		}

		List<List<Vector2>> outers = new List<List<Vector2>>();
		List<List<Vector2>> holes = new List<List<Vector2>>();
		if(pieces.Count > 0)
		{
			WalkPieces(pieces, outers);
		}
		foreach(List<Vector2> ring in rings)
		{
			(SignedArea(ring) > 0f ? outers : holes).Add(ring);
		}
		if(pieces.Count == 0 && IsRectangleWanted(enclosing, rings))
		{
			List<Vector2> rect = new List<Vector2>(4);
			for(int c = 0; c < 4; c++)
			{
				rect.Add(Corner(c));
			}
			outers.Add(rect);
		}

		// Each hole goes into the smallest area around it.
		List<List<Vector2>>[] holesOf = new List<List<Vector2>>[outers.Count];
		foreach(List<Vector2> hole in holes)
		{
			int best = -1;
			for(int i = 0; i < outers.Count; i++)
			{
				if(ContainsPoint(outers[i], hole[0]) && (best < 0 || SignedArea(outers[i]) < SignedArea(outers[best])))
				{
					best = i;
				}
			}
			if(best >= 0)
			{
				if(holesOf[best] == null)
				{
					holesOf[best] = new List<List<Vector2>>();
				}
				holesOf[best].Add(hole);
			}
		}
		for(int i = 0; i < outers.Count; i++)
		{
			List<Vector2> outline = holesOf[i] != null ? BridgeHoles(outers[i], holesOf[i]) : outers[i];
			if(outline.Count >= 3)
			{
				m_processed.CoastlinesToRender.Add(new CoastlinesProcessed.Coastline(outline));
			}
		}
	}

	// The way's points in local space, turned round for the sea so the wanted surface is on the left.
	private List<Vector2> GetPoints(MapWay way)
	{
		List<Vector2> points = new List<Vector2>(way.nodes.Count);
		foreach(int node in way.nodes)
		{
			MapCoord coord;
			if(m_vectors.Nodes.TryGetValue(node, out coord))
			{
				Vector2 p = MapUtils.MapToLocalPos(coord);
				if(points.Count == 0 || points[points.Count - 1] != p)
				{
					points.Add(p);
				}
			}
		}
		if(m_mode == eBuildMode.SEA)
		{
			points.Reverse();
		}
		return points;
	}

	private bool IsRectangleWanted(List<Vector2> enclosing, List<List<Vector2>> rings)
	{
		if(enclosing != null)
		{
			return SignedArea(enclosing) > 0f;
		}
		foreach(List<Vector2> ring in rings)
		{
			bool outermost = true;
			foreach(List<Vector2> other in rings)
			{
				if(other != ring && ContainsPoint(other, ring[0]))
				{
					outermost = false;
					break;
				}
			}
			// A hole of the wanted surface means the wanted surface lies around it.
			if(outermost)
			{
				return SignedArea(ring) < 0f;
			}
		}
		return false;
	}

	#region Clipping

	// Cuts a line into the pieces inside the bounds; each piece starts and ends on the edge, and a
	// line that ends inside is carried straight on to the nearest edge.
	private void Clip(List<Vector2> line, List<List<Vector2>> pieces)
	{
		List<List<Vector2>> found = new List<List<Vector2>>();
		List<Vector2> current = null;
		for(int i = 0; i < line.Count - 1; i++)
		{
			Vector2 a = line[i];
			Vector2 b = line[i + 1];
			float t0, t1;
			if(!ClipSegment(a, b, out t0, out t1) || t1 <= t0)
			{
				if(current != null)
				{
					found.Add(current);
					current = null;
				}
				continue;
			}
			Vector2 pa = t0 > 0f ? Vector2.Lerp(a, b, t0) : a;
			Vector2 pb = t1 < 1f ? Vector2.Lerp(a, b, t1) : b;
			if(current != null && t0 > 0f)
			{
				found.Add(current);
				current = null;
			}
			if(current == null)
			{
				current = new List<Vector2>();
				current.Add(pa);
			}
			if(current[current.Count - 1] != pb)
			{
				current.Add(pb);
			}
			if(t1 < 1f)
			{
				found.Add(current);
				current = null;
			}
		}
		if(current != null)
		{
			found.Add(current);
		}
		foreach(List<Vector2> piece in found)
		{
			if(!OnEdge(piece[0]))
			{
				piece.Insert(0, NearestEdgePoint(piece[0]));
			}
			if(!OnEdge(piece[piece.Count - 1]))
			{
				piece.Add(NearestEdgePoint(piece[piece.Count - 1]));
			}
			if(piece.Count >= 2)
			{
				pieces.Add(piece);
			}
		}
	}

	// Liang-Barsky: the part t0..t1 of a-b that lies inside the bounds.
	private bool ClipSegment(Vector2 a, Vector2 b, out float t0, out float t1)
	{
		t0 = 0f;
		t1 = 1f;
		float dx = b.x - a.x;
		float dy = b.y - a.y;
		return ClipTest(-dx, a.x - m_bounds.MinX, ref t0, ref t1) && ClipTest(dx, m_bounds.MaxX - a.x, ref t0, ref t1) &&
			ClipTest(-dy, a.y - m_bounds.MinY, ref t0, ref t1) && ClipTest(dy, m_bounds.MaxY - a.y, ref t0, ref t1);
	}

	private static bool ClipTest(float p, float q, ref float t0, ref float t1)
	{
		if(p == 0f)
		{
			return q >= 0f;
		}
		float t = q / p;
		if(p < 0f)
		{
			if(t > t1) return false;
			if(t > t0) t0 = t;
		}
		else
		{
			if(t < t0) return false;
			if(t < t1) t1 = t;
		}
		return true;
	}

	private float EdgeDistance(Vector2 p, out int edge)
	{
		float[] d = { p.y - m_bounds.MinY, m_bounds.MaxX - p.x, m_bounds.MaxY - p.y, p.x - m_bounds.MinX };
		edge = 0;
		for(int i = 1; i < 4; i++)
		{
			if(Mathf.Abs(d[i]) < Mathf.Abs(d[edge]))
			{
				edge = i;
			}
		}
		return Mathf.Abs(d[edge]);
	}

	private bool OnEdge(Vector2 p)
	{
		int edge;
		return EdgeDistance(p, out edge) <= m_bounds.Tolerance;
	}

	private Vector2 NearestEdgePoint(Vector2 p)
	{
		int edge;
		EdgeDistance(p, out edge);
		p.x = Mathf.Clamp(p.x, m_bounds.MinX, m_bounds.MaxX);
		p.y = Mathf.Clamp(p.y, m_bounds.MinY, m_bounds.MaxY);
		switch(edge)
		{
		case 0: p.y = m_bounds.MinY; break;
		case 1: p.x = m_bounds.MaxX; break;
		case 2: p.y = m_bounds.MaxY; break;
		default: p.x = m_bounds.MinX; break;
		}
		return p;
	}

	#endregion

	#region Closing along the edge

	// Place of an edge point on the way round the bounds, counter-clockwise from the bottom-left
	// corner: 0..1 bottom, 1..2 right, 2..3 top, 3..4 left.
	private float Perimeter(Vector2 p)
	{
		int edge;
		EdgeDistance(p, out edge);
		float w = Mathf.Max(m_bounds.Width, 1e-12f);
		float h = Mathf.Max(m_bounds.Height, 1e-12f);
		switch(edge)
		{
		case 0: return Mathf.Clamp01((p.x - m_bounds.MinX) / w);
		case 1: return 1f + Mathf.Clamp01((p.y - m_bounds.MinY) / h);
		case 2: return 2f + Mathf.Clamp01((m_bounds.MaxX - p.x) / w);
		default: return 3f + Mathf.Clamp01((m_bounds.MaxY - p.y) / h);
		}
	}

	private Vector2 Corner(int index)
	{
		switch(index)
		{
		case 0: return new Vector2(m_bounds.MinX, m_bounds.MinY);
		case 1: return new Vector2(m_bounds.MaxX, m_bounds.MinY);
		case 2: return new Vector2(m_bounds.MaxX, m_bounds.MaxY);
		default: return new Vector2(m_bounds.MinX, m_bounds.MaxY);
		}
	}

	private static float Forward(float from, float to)
	{
		float d = (to - from) % 4f;
		return d < 0f ? d + 4f : d;
	}

	private void WalkPieces(List<List<Vector2>> pieces, List<List<Vector2>> outers)
	{
		int count = pieces.Count;
		float[] enter = new float[count];
		float[] leave = new float[count];
		for(int i = 0; i < count; i++)
		{
			enter[i] = Perimeter(pieces[i][0]);
			leave[i] = Perimeter(pieces[i][pieces[i].Count - 1]);
		}
		bool[] used = new bool[count];
		for(int start = 0; start < count; start++)
		{
			if(used[start])
			{
				continue;
			}
			List<Vector2> outline = new List<Vector2>();
			int piece = start;
			for(int guard = 0; guard <= count; guard++)
			{
				used[piece] = true;
				foreach(Vector2 p in pieces[piece])
				{
					AddPoint(outline, p);
				}
				// The next piece is the first one entering further round the edge.
				int next = -1;
				float nextDistance = float.MaxValue;
				for(int i = 0; i < count; i++)
				{
					float d = Forward(leave[piece], enter[i]);
					if((i == start || !used[i]) && d < nextDistance)
					{
						nextDistance = d;
						next = i;
					}
				}
				// The corners passed on the way, nearest first.
				for(int k = 1; k <= 4; k++)
				{
					int corner = (Mathf.FloorToInt(leave[piece]) + k) % 4;
					float d = Forward(leave[piece], corner);
					if(d > 0f && d < nextDistance)
					{
						AddPoint(outline, Corner(corner));
					}
				}
				if(next == start || next < 0)
				{
					break;
				}
				piece = next;
			}
			if(outline.Count > 1 && outline[0] == outline[outline.Count - 1])
			{
				outline.RemoveAt(outline.Count - 1);
			}
			if(outline.Count >= 3)
			{
				outers.Add(outline);
			}
		}
	}

	private static void AddPoint(List<Vector2> outline, Vector2 p)
	{
		if(outline.Count == 0 || outline[outline.Count - 1] != p)
		{
			outline.Add(p);
		}
	}

	#endregion

	#region Holes

	// Joins each hole (clockwise) to the outline (counter-clockwise) by a two-way cut from the
	// hole's right-most point to the nearest outline point it can see.
	private static List<Vector2> BridgeHoles(List<Vector2> outer, List<List<Vector2>> holes)
	{
		List<Vector2> outline = new List<Vector2>(outer);
		holes.Sort((a, b) => MaxX(b).CompareTo(MaxX(a)));
		for(int h = 0; h < holes.Count; h++)
		{
			List<Vector2> hole = holes[h];
			int m = 0;
			for(int i = 1; i < hole.Count; i++)
			{
				if(hole[i].x > hole[m].x)
				{
					m = i;
				}
			}
			Vector2 from = hole[m];
			List<int> order = new List<int>(outline.Count);
			for(int i = 0; i < outline.Count; i++)
			{
				order.Add(i);
			}
			order.Sort((a, b) => (outline[a] - from).sqrMagnitude.CompareTo((outline[b] - from).sqrMagnitude));
			int join = order[0];
			foreach(int i in order)
			{
				int n = outline.Count;
				if(InWedge(outline[(i + n - 1) % n], outline[i], outline[(i + 1) % n], from) && IsClear(from, outline[i], outline, holes, h))
				{
					join = i;
					break;
				}
			}
			List<Vector2> merged = new List<Vector2>(outline.Count + hole.Count + 2);
			merged.AddRange(outline.GetRange(0, join + 1));
			for(int i = 0; i <= hole.Count; i++)
			{
				merged.Add(hole[(m + i) % hole.Count]);
			}
			merged.Add(outline[join]);
			merged.AddRange(outline.GetRange(join + 1, outline.Count - join - 1));
			outline = merged;
		}
		return outline;
	}

	private static float MaxX(List<Vector2> points)
	{
		float max = float.MinValue;
		foreach(Vector2 p in points)
		{
			max = Mathf.Max(max, p.x);
		}
		return max;
	}

	// Whether the direction to p leaves the corner b (between a and c) into the outline's inside.
	private static bool InWedge(Vector2 a, Vector2 b, Vector2 c, Vector2 p)
	{
		bool leftOfIn = Cross(a, b, p) >= 0f;
		bool leftOfOut = Cross(b, c, p) >= 0f;
		return Cross(a, b, c) >= 0f ? leftOfIn && leftOfOut : leftOfIn || leftOfOut;
	}

	// No edge of the outline or of the holes still to join crosses a-b, bar those meeting at a or b.
	private static bool IsClear(Vector2 a, Vector2 b, List<Vector2> outline, List<List<Vector2>> holes, int firstHole)
	{
		if(Crosses(a, b, outline))
		{
			return false;
		}
		for(int h = firstHole; h < holes.Count; h++)
		{
			if(Crosses(a, b, holes[h]))
			{
				return false;
			}
		}
		return true;
	}

	private static bool Crosses(Vector2 a, Vector2 b, List<Vector2> ring)
	{
		Vector2 hit;
		for(int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
		{
			Vector2 p = ring[j];
			Vector2 q = ring[i];
			if(p == a || p == b || q == a || q == b)
			{
				continue;
			}
			if(MathUtils.Intersects(a, b, p, q, false, out hit))
			{
				return true;
			}
		}
		return false;
	}

	#endregion

	private static float SignedArea(List<Vector2> ring)
	{
		double area = 0.0;
		for(int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
		{
			area += (double)ring[j].x * ring[i].y - (double)ring[i].x * ring[j].y;
		}
		return (float)(area * 0.5);
	}

	private static bool ContainsPoint(List<Vector2> ring, Vector2 p)
	{
		bool inside = false;
		for(int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
		{
			if((ring[i].y > p.y) != (ring[j].y > p.y) &&
				p.x < (ring[j].x - ring[i].x) * (p.y - ring[i].y) / (ring[j].y - ring[i].y) + ring[i].x)
			{
				inside = !inside;
			}
		}
		return inside;
	}

	private static float Cross(Vector2 a, Vector2 b, Vector2 c)
	{
		return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
	}
}
