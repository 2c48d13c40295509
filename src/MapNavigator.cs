/*
 * Drives the map view from mouse and keyboard input and keeps every map subsystem pointed at one
 * current centre coordinate. Start restores centre and zoom from PlayerPrefs and OnApplicationQuit
 * writes them back. Each frame, Update moves the tile children by the mouse drag, asks TileManager
 * for the new centre and refreshes the POI cache. Zoom keys, service switching and the road, AI
 * and POI build keys also run from Update. The build steps recalculate the shared m_bounds before
 * each use and hand their results to callbacks that feed the matching renderers.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapNavigator : MonoBehaviour
{
	/// <summary>
	/// Current map centre, replaced after every drag, and on R when it snaps to the nearest POI; it
	/// is what gets saved on quit.
	/// </summary>
	private MapCoord m_mapCoord;
	/// <summary>
	/// Scales a screen-space drag into world units, so with 0.01 a 50 pixel drag moves the tiles
	/// 0.5 units.
	/// </summary>
	public float m_movementScale = 0.01f;
	public float m_zoomDelta = 0.1f;
	/// <summary>
	/// Running sum of every drag translation applied to the tiles.
	/// </summary>
	private Vector3 m_totalTranslation = Vector3.zero;
	private Vector3 m_lastMousePosition = Vector3.zero;
	/// <summary>
	/// Bounds shared by the build callbacks; each one calls Recalculate on it before handing it to
	/// a renderer or generator.
	/// </summary>
	private MapBounds m_bounds = new MapBounds( Vector3.zero, Vector3.one * 5.5f );
	/// <summary>
	/// When false Update ignores the mouse, but the zoom and build keys still work.
	/// </summary>
	private bool m_dragEnabled = true;

	void Start () 
	{
		// Missing preferences fall back to latitude 0, longitude 0 and zoom 5.
		float lat = PlayerPrefs.GetFloat("LastMapLatitude", 0);
		float lon = PlayerPrefs.GetFloat("LastMapLongitude", 0);
		m_mapCoord = new MapCoord(lat, lon);
		float zoom = PlayerPrefs.GetFloat("LastMapZoom", 5);
		TileManager.Instance().SetZoom(zoom);
		TileManager.Instance().SetTileRendering(true);
		RefreshTiles();
	}

	void OnApplicationQuit()
	{
		PlayerPrefs.SetFloat("LastMapLatitude", m_mapCoord.Latitude);
		PlayerPrefs.SetFloat("LastMapLongitude", m_mapCoord.Longitude);
		PlayerPrefs.SetFloat("LastMapZoom", TileManager.Instance().Zoom);
	}

	/// <summary>
	/// Rebuilds the tiles around m_mapCoord, clears the POI vectors and starts a new POI lookup
	/// whose hits each request their own vectors through OnNewPoiFound, then clears the POI
	/// renderer.
	/// </summary>
	private void RefreshTiles()
	{
		TileManager.Instance().SetupTiles(m_mapCoord, true);
		PoiVectorRenderer.Instance().Clear();
		MapPOICacher.Instance().CachePOIs(m_mapCoord, OnNewPoiFound);
		POIRenderer.Instance().Clear(true);
	}

	void Update ()
	{
		if(m_dragEnabled)
		{
			// Mouse move
			if(Input.GetMouseButtonDown(0))
			{
				// Recording the press position makes the first held frame measure the drag from
				// where the button went down.
				m_lastMousePosition = Input.mousePosition;
			}
			else if(Input.GetMouseButton(0))
			{
				Vector3 translation = Input.mousePosition - m_lastMousePosition;
				// Moves of one pixel or less are ignored, and because m_lastMousePosition is not
				// updated then, small moves add up until they pass the threshold.
				if(translation.sqrMagnitude > 1.0f)
				{
					// TransformDirection turns the screen delta into this object's space before
					// scaling, so dragging follows the map's orientation.
					translation = transform.TransformDirection(translation) * m_movementScale;
					Vector3 newTranslation = m_totalTranslation + translation;
					translation = newTranslation - m_totalTranslation;
					// Move all tiles accordingly
					int numTiles = transform.childCount;
					// Every child of this transform is treated as a tile and moved by the same
					// amount.
					for(int i = 0; i < numTiles; ++i)
					{
						Transform tile = transform.GetChild(i);
						tile.position += translation;
					}
					m_lastMousePosition = Input.mousePosition;
					m_totalTranslation = newTranslation;
					// TileManager works out the new centre from where the tiles ended up, and the
					// POI lookup then uses that centre.
					m_mapCoord = TileManager.Instance().OnTilesMoved();
					// Update POI state
					MapPOICacher.Instance().CachePOIs(m_mapCoord, OnNewPoiFound);
				}
			}
		}
		// Zoom
		if(Input.GetKeyDown(KeyCode.Plus) || Input.GetKeyDown(KeyCode.KeypadPlus))
		{
			// SetZoom reports whether the zoom changed; only then are the tiles and POIs rebuilt,
			// so a key press that changes nothing costs nothing.
			if(TileManager.Instance().SetZoom(TileManager.Instance().Zoom + m_zoomDelta))
			{
				RefreshTiles();
			}
		}
		else if(Input.GetKeyDown(KeyCode.Minus) || Input.GetKeyDown(KeyCode.KeypadMinus))
		{
			if(TileManager.Instance().SetZoom(TileManager.Instance().Zoom - m_zoomDelta))
			{
				RefreshTiles();
			}
		}
		// Keys
		if(Input.GetKeyDown(KeyCode.Tab))
		{
			// Switching service clears only the in-memory tile images, so tiles from the previous
			// service are not reused before SetupTiles requests new ones.
			MapServices.Instance().NextService();
			MapTileCache.Instance().Clear();
			TileManager.Instance().SetupTiles(m_mapCoord, true);
		}
		if(Input.GetKeyDown(KeyCode.R))
		{
			BuildRoads();
		}
		if(Input.GetKeyDown(KeyCode.A))
		{
			BuildAI();
		}
		if(Input.GetKeyDown(KeyCode.P))
		{
			// P re-runs the POI lookup with OnBuildPOIs, which adds found POIs to the renderer and
			// removes dropped ones.
			m_bounds.Recalculate();
			MapPOICacher.Instance().CachePOIs(m_mapCoord, OnBuildPOIs);
		}
	}

	private void OnBuildPOIs(MapPOI newPoi, bool added)
	{
		if (added)
		{
			POIRenderer.Instance().AddCachedPOI(newPoi);
		}
		else
		{
			POIRenderer.Instance().RemoveCachedPOI(newPoi);
		}
	}


	private void OnBuildWays(List<MapTileVectors> vectorTiles)
	{
		m_bounds.Recalculate();
		VectorRenderer.Instance().BuildWays(vectorTiles, m_bounds);
	}

	/// <summary>
	/// A null result is ignored; otherwise the renderer gets new bounds and data and is cleared
	/// before Build so old geometry does not remain.
	/// </summary>
	private void OnBuildPoiWays(PoiVectors vectors)
	{
		if(vectors != null)
		{
			m_bounds.Recalculate();
			PoiVectorRenderer.Instance().UpdateBounds(m_mapCoord);
			PoiVectorRenderer.Instance().SetVectorData(vectors);
			PoiVectorRenderer.Instance().Clear();
			PoiVectorRenderer.Instance().Build();
		}
	}

	private void OnBuildAIPaths(PoiVectors vectors)
	{
		m_bounds.Recalculate();
		MapAiPathGenerator.Instance().BuildWays(vectors, m_bounds);
	}

	/// <summary>
	/// Each POI the cacher reports, whether added or not, only triggers caching of its vector data.
	/// </summary>
	private void OnNewPoiFound(MapPOI poi, bool added)
	{
		PoiVectorCacher.Instance().CacheVectors(poi);
	}

	public void SetDragEnabled(bool dragEnabled)
	{
		m_dragEnabled = dragEnabled;
	}

	/// <summary>
	/// Moves the map centre onto the POI closest to the current centre, rebuilds the tiles there
	/// and asks for that POI's vectors, which OnBuildPoiWays renders. With no POI found nothing
	/// changes.
	/// </summary>
	private void BuildRoads()
	{
		m_bounds.Recalculate();
		MapPOI poi = MapPOICacher.Instance().FindClosestPOI(m_mapCoord);
		if (poi != null)
		{
			m_mapCoord = poi.coord;
			TileManager.Instance().SetupTiles(m_mapCoord, true);
			PoiVectorRenderer.Instance().Clear();
			PoiVectorCacher.Instance().GetPoiVectors(poi, OnBuildPoiWays);
		}
	}

	/// <summary>
	/// Requests the vectors of the POI closest to the centre and passes them to the AI path
	/// generator through OnBuildAIPaths.
	/// </summary>
	private void BuildAI()
	{
		m_bounds.Recalculate();
		MapPOI poi = MapPOICacher.Instance().FindClosestPOI(m_mapCoord);
		PoiVectorCacher.Instance().GetPoiVectors(poi, OnBuildAIPaths);
	}

	private void BuildPOI()
	{
		m_bounds.Recalculate();
		MapPOICacher.Instance().CachePOIs(m_mapCoord, OnBuildPOIs);
	}

	private void ZoomIn()
	{
		if(TileManager.Instance().SetZoom(TileManager.Instance().Zoom + m_zoomDelta))
		{
			RefreshTiles();
		}
	}

	private void ZoomOut()
	{
		if(TileManager.Instance().SetZoom(TileManager.Instance().Zoom - m_zoomDelta))
		{
			RefreshTiles();
		}
	}
}
