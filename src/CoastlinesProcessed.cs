using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What CoastlineProcessor made: one outline per area of the asked-for surface (land or sea),
/// counter-clockwise in the local XY plane, first point not repeated at the end. An area with
/// islands or lakes in it has them joined in through a bridge, so each outline is one polygon.
/// </summary>
public class CoastlinesProcessed
{
	public class Coastline
	{
		private List<Vector2> m_points;

		public Coastline(List<Vector2> points)
		{
			m_points = points;
		}

		public List<Vector2> Points { get { return m_points; } }

		// At least three corners enclosing some area.
		public bool CanMakePolygon
		{
			get
			{
				if(m_points.Count < 3)
				{
					return false;
				}
				double area = 0.0;
				for(int i = 0, j = m_points.Count - 1; i < m_points.Count; j = i++)
				{
					area += (double)m_points[j].x * m_points[i].y - (double)m_points[i].x * m_points[j].y;
				}
				return System.Math.Abs(area) > 1e-12;
			}
		}
	}

	private List<Coastline> m_coastlines = new List<Coastline>();

	public List<Coastline> CoastlinesToRender { get { return m_coastlines; } }
}
