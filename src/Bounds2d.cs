using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An axis-aligned rectangle in the map's local XY plane, the window CoastlineProcessor cuts
/// coastlines to. Its edges count as inside, with a small tolerance for points computed onto them.
/// </summary>
public class Bounds2d
{
	private float m_minX;
	private float m_minY;
	private float m_maxX;
	private float m_maxY;

	public Bounds2d(float minX, float minY, float maxX, float maxY)
	{
		m_minX = Mathf.Min(minX, maxX);
		m_minY = Mathf.Min(minY, maxY);
		m_maxX = Mathf.Max(minX, maxX);
		m_maxY = Mathf.Max(minY, maxY);
	}

	public float MinX { get { return m_minX; } }
	public float MinY { get { return m_minY; } }
	public float MaxX { get { return m_maxX; } }
	public float MaxY { get { return m_maxY; } }
	public float Width { get { return m_maxX - m_minX; } }
	public float Height { get { return m_maxY - m_minY; } }

	public float Tolerance
	{
		get { return Mathf.Max(Width, Height) * 0.0001f; }
	}

	public bool IsInside(Vector2 point)
	{
		float tolerance = Tolerance;
		return point.x >= m_minX - tolerance && point.x <= m_maxX + tolerance &&
			point.y >= m_minY - tolerance && point.y <= m_maxY + tolerance;
	}

	// Every point must be inside; an empty list is not.
	public bool IsInside(List<Vector2> points)
	{
		if(points == null || points.Count == 0)
		{
			return false;
		}
		foreach(Vector2 point in points)
		{
			if(!IsInside(point))
			{
				return false;
			}
		}
		return true;
	}
}
