/*
 * Identifies one map tile by x, y and zoom and computes its geographic bounds lazily, once, from
 * MapUtils.GetTileBounds.
 */
using UnityEngine;

public class MapTileData
{
	/// <summary>
	/// Fields default to -1 but the constructor always overwrites them.
	/// </summary>
	private int m_tileX = -1;
	private int m_tileY = -1;
	private int m_zoom = -1;
	private MapBounds m_bounds = null;

	public MapTileData(int x, int y, int zoom)
	{
		m_tileX = x;
		m_tileY = y;
		m_zoom = zoom;
	}

	public int X
	{
		get { return m_tileX; }
	}

	public int Y
	{
		get { return m_tileY; }
	}

	public int Zoom
	{
		get { return m_zoom; }
	}

	public MapBounds Bounds
	{
		get 
		{
			if(m_bounds == null)
			{
				m_bounds = MapUtils.GetTileBounds(m_tileX, m_tileY, m_zoom);
			}
			return m_bounds;
		}
	}
}
