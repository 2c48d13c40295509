/*
 * One quad of a quadtree of map tiles that shows a single slippy-map tile image and can hold four
 * children one zoom level deeper. Init assigns a tile position, gets its image from MapTileCache,
 * registers itself as a handle on it and re-initialises the children recursively. SetTexture shows
 * or hides the quad as images arrive, and SetRenderingEnabled switches the whole tile on or off.
 * Each tile tells its children whether it is visible, and children only apply their desired colour
 * while it is.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapTile : MonoBehaviour
{
	/// <summary>
	/// Rendering gates every image request; while false, Init only records the position.
	/// </summary>
	private bool m_renderingEnabled = false;
	private bool m_parentVisible = false;
	private MapTileImage m_tileImage = null;
	private int m_tileX = -1;
	private int m_tileY = -1;
	private int m_zoom = -1;
	private List<MapTile> m_children = new List<MapTile>(4);
	/// <summary>
	/// Colour applied only while the parent is visible; SetChildAlpha sets it on the children.
	/// </summary>
	private Color m_desiredColor = Color.white;

	void Awake()
	{
		renderer.material.SetColor("_Color", m_desiredColor);
		// Stays hidden until SetTexture receives an image.
		renderer.enabled = false;
	}

	/// <summary>
	/// Initialize the specified tile's x/y co-ord and zoom level.
	/// </summary>
	/// <param name="x">X.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="zoom">Zoom.</param>
	public void Init(int x, int y, int zoom)
	{
		// Same position and zoom means the current image handle is still right, so nothing is
		// requested again.
		if(m_tileX == x && m_tileY == y && m_zoom == zoom)
		{
			return;
		}


		int max = MapUtils.GetCountTiles(zoom);
		// x is passed to MathUtils.Wrap with bounds 0 and max-1, but y is not; a y outside
		// 0..max-1 hides the tile instead of loading an image.
		x = MathUtils.Wrap(x, 0, max - 1);
		m_tileX = x;
		m_tileY = y;
		m_zoom = zoom;
		if(m_renderingEnabled)
		{
			if(m_tileY >= 0 && m_tileY < max)
			{
				if(m_tileImage != null)
				{
					// The handle on the old image is dropped before a new image is fetched.
					m_tileImage.RemoveHandle(this);
				}
				m_tileImage = MapTileCache.Instance().GetTileImage(m_tileX, m_tileY, m_zoom);
				if(m_tileImage != null)
				{
					m_tileImage.AddHandle(this, false);
				}
				else
				{
					// With no image from the cache, for example outside its zoom extents,
					// SetTexture(null) hides the quad.
					SetTexture(null);
				}
			}
			else
			{
				renderer.enabled = false;
			}
		}

		// Children are initialised only once all four exist and the next zoom level exists; for
		// parent (3,5) at zoom 4 they get (7,11), (6,11), (7,10) and (6,10) at zoom 5.
		if(m_children.Count == 4 && zoom < MapSettings.MAX_ZOOM)
		{
			foreach(MapTile child in m_children)
			{
				child.SetParentVisible(renderer.enabled);
			}
			m_children[0].Init(x * 2 + 1, y * 2 + 1, zoom + 1);
			m_children[1].Init(x * 2 + 0, y * 2 + 1, zoom + 1);
			m_children[2].Init(x * 2 + 1, y * 2 + 0, zoom + 1);
			m_children[3].Init(x * 2 + 0, y * 2 + 0, zoom + 1);
		}
	}

	/// <summary>
	/// Places the first four children in the quadrants at ±0.25 local offsets in the order Init
	/// expects; a fifth child gets no position.
	/// </summary>
	public void AddChild(MapTile child)
	{
		if(m_children.Count == 0)
		{
			child.transform.localPosition = new Vector3(-0.25f, 0, -0.25f);
		}
		else if(m_children.Count == 1)
		{
			child.transform.localPosition = new Vector3(0.25f, 0, -0.25f);
		}
		else if(m_children.Count == 2)
		{
			child.transform.localPosition = new Vector3(-0.25f, 0, 0.25f);
		}
		else if(m_children.Count == 3)
		{
			child.transform.localPosition = new Vector3(0.25f, 0, 0.25f);
		}
		child.name = "Child_" + m_children.Count;
		m_children.Add(child);
		child.SetParentVisible(renderer.enabled);
	}

	/// <summary>
	/// Moves the tile by whole tiles in its grid and by the same count of local units, with y
	/// negated.
	/// </summary>
	public void Shift(int dX, int dY)
	{
		Init(m_tileX + dX, m_tileY + dY, m_zoom);
		Vector3 pos = transform.localPosition;
		pos.x += dX;
		pos.y -= dY;
		transform.localPosition = pos;
	}

	/// <summary>
	/// A texture shows the quad only if rendering is enabled. Null hides it and, when the held
	/// image is not valid, registers the handle again with the flag set to true. Children then take
	/// their visibility from the resulting renderer state.
	/// </summary>
	public void SetTexture(Texture2D texture)
	{
		if(texture != null)
		{
			renderer.material.mainTexture = texture;
			if(m_renderingEnabled)
			{
				renderer.enabled = true;
			}
		}
		else
		{
			renderer.enabled = false;
			if(m_tileImage != null)
			{
				// The held image must match this tile's position and zoom at this point.
				Assert.Test((m_tileImage.X == m_tileX && m_tileImage.Y == m_tileY && m_tileImage.Zoom == m_zoom));
				if(!m_tileImage.IsValid())
				{
					m_tileImage.AddHandle(this, true);
				}
			}
		}
		foreach(MapTile child in m_children)
		{
			child.SetParentVisible(renderer.enabled);
		}
	}
	
	public void SetRenderingEnabled(bool state)
	{
		// Setting the same state again does nothing.
		if(state != m_renderingEnabled)
		{
			m_renderingEnabled = state;
			if(m_renderingEnabled)
			{
				int max = MapUtils.GetCountTiles(m_zoom);
				if(m_tileY >= 0 && m_tileY < max)
				{
					renderer.enabled = true;

					if(m_tileImage != null)
					{
						m_tileImage.RemoveHandle(this);
					}
					// Enabling always fetches the image again, even for an unchanged position.
					m_tileImage = MapTileCache.Instance().GetTileImage(m_tileX, m_tileY, m_zoom);
					if(m_tileImage != null)
					{
						m_tileImage.AddHandle(this, false);
						foreach(MapTile child in m_children)
						{
							child.SetParentVisible(true);
						}
					}
					else
					{
						SetTexture(null);
					}
				}
				else
				{
					renderer.enabled = false;
					foreach(MapTile child in m_children)
					{
						child.SetParentVisible(false);
					}
				}
			}
			else
			{
				renderer.enabled = false;
				foreach(MapTile child in m_children)
				{
					child.SetParentVisible(false);
				}
			}
		}
	}

	public void SetChildAlpha(float alpha)
	{
		if(m_children.Count > 0)
		{
			Color color = new Color(1.0f, 1.0f, 1.0f, alpha);
			foreach(MapTile child in m_children)
			{
				child.SetDesiredColor(color);
			}
		}
	}

	/// <summary>
	/// A visible parent lets this tile show its desired colour; otherwise it resets to white.
	/// </summary>
	public void SetParentVisible(bool state)
	{
		m_parentVisible = state;
		if(m_parentVisible)
		{
			renderer.material.SetColor("_Color", m_desiredColor);
		}
		else
		{
			renderer.material.SetColor("_Color", Color.white);
		}
	}

	public void SetDesiredColor(Color color)
	{
		m_desiredColor = color;
		if(m_parentVisible)
		{
			renderer.material.SetColor("_Color", color);
		}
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
}
