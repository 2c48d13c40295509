// The start's log of the world map: the tiles shown around the map's centre, the roads drawn and the road graph built from the vectors.
using System.Collections.Generic;
using DalvoVik.OSM;
using UnityEngine;

/// <summary>
/// Logs the world map as it settles: each frame it counts tiles that are enabled and textured, and
/// logs the count with the centre, zoom and tile once that line has stayed unchanged for five
/// frames and differs from the last logged. Vector downloads are counted from the busy flag's
/// rising edges. The roads callback only marks its frame, and Update reads the meshes two frames
/// later. The road graph summary is logged straight from the AI callback.
/// </summary>
public class MapLog : MonoBehaviour
{
	private string m_tiles;
	private string m_tilesNow;
	/// <summary>
	/// Frames the tile line has stayed the same; any change resets it to 0.
	/// </summary>
	private int m_settled;
	/// <summary>
	/// The busy flag as it was last frame, so that a false-to-true change counts one download: busy
	/// false, true, true, false, true counts 2.
	/// </summary>
	private bool m_vectorBusy;
	private int m_vectorDownloads;
	/// <summary>
	/// The frame the roads were built in; -1 while no roads are waiting to be logged.
	/// </summary>
	private int m_roadsFrame = -1;

	private void Start()
	{
		MapController.Instance().AddFeatureGeneratedCallback(MapController.Feature.Roads, OnRoadsBuilt);
		MapController.Instance().AddFeatureGeneratedCallback(MapController.Feature.AI, OnGraphBuilt);
	}

	private void Update()
	{
		TileManager tiles = TileManager.Instance();
		int shown = 0;
		foreach (MapTile tile in tiles.GetComponentsInChildren<MapTile>())
		{
			shown += (tile.renderer.enabled && tile.renderer.material.mainTexture != null) ? 1 : 0;
		}
		m_vectorDownloads += (R2Vector.Instance().IsBusy() && !m_vectorBusy) ? 1 : 0;
		m_vectorBusy = R2Vector.Instance().IsBusy();
		// A line once the tiles shown have stayed the same for five frames.
		string now = shown + " tiles shown around " + Coords(MapController.Instance().GetCoords()) + " at zoom " + Mathf.FloorToInt(tiles.Zoom) + " (centre tile " + tiles.TileX + ", " + tiles.TileY + ")";
		m_settled = (now == m_tilesNow) ? m_settled + 1 : 0;
		m_tilesNow = now;
		// Testing for exactly 5 logs once per settled stretch rather than every frame after it,
		// and the check against m_tiles stops the same view being logged twice.
		if (m_settled == 5 && shown > 0 && now != m_tiles)
		{
			m_tiles = now;
			Debug.Log("Map: " + now + "; " + MapTileDownloader.Instance().TotalTilesDownloaded + " tiles downloaded since the start, the others read from the disk cache");
		}
		// The line and surface renderers fill their meshes in the frame after they were built.
		if (m_roadsFrame >= 0 && Time.frameCount > m_roadsFrame + 1)
		{
			m_roadsFrame = -1;
			string drawn = string.Empty;
			foreach (BatchLineRenderer lines in PoiVectorRenderer.Instance().GetComponentsInChildren<BatchLineRenderer>())
			{
				// Four vertices are counted per segment, so 40 vertices give 10 segments.
				drawn += lines.GetComponent<MeshFilter>().mesh.vertices.Length / 4 + " " + lines.name + ", ";
			}
			// Drops the trailing separator before the surfaces are appended.
			drawn = drawn.Substring(0, drawn.Length - 2) + " segments; ";
			foreach (MeshFilter surface in PoiVectorRenderer.Instance().GetComponentsInChildren<MeshFilter>())
			{
				// Line meshes and the ground's Side face are left out, a disabled renderer counts
				// 0, and every three triangle indices make one triangle (300 indices give 100).
				drawn += (surface.GetComponent<BatchLineRenderer>() == null && surface.name != "Side") ? (surface.renderer.enabled ? surface.mesh.triangles.Length / 3 : 0) + " " + surface.name + ", " : string.Empty;
			}
			Debug.Log("Map: roads drawn around " + Coords(MapController.Instance().GetCoords()) + " from the vectors (" + m_vectorDownloads + " vector downloads since the start, else read from the disk cache): "
				+ drawn.Substring(0, drawn.Length - 2) + " triangles");
		}
	}

	private void OnRoadsBuilt()
	{
		m_roadsFrame = Time.frameCount;
	}

	private void OnGraphBuilt()
	{
		NavPointManager graph = NavPointManager.Instance();
		List<string> streets = new List<string>();
		foreach (NavPointManager.Connection connection in graph.GetNamedConnections())
		{
			string street = connection.a.GetStreetName(connection.b);
			// Street names are kept once each, in the order first met.
			if (!string.IsNullOrEmpty(street) && !streets.Contains(street))
			{
				streets.Add(street);
			}
		}
		int nodes = 0;
		foreach (Pathfinding.NavGraph navGraph in AstarPath.active.graphs)
		{
			// Sums nodes over every A* graph, with a graph that has no nodes array counting 0.
			nodes += (navGraph.nodes != null) ? navGraph.nodes.Length : 0;
		}
		Debug.Log("Map: road graph built: " + graph.GetPoints().Length + " points, " + graph.GetGoodConnections().Length + " connections (" + graph.GetOrphanPoints().Length + " orphan points left out) on "
			+ streets.Count + " named streets: " + string.Join(", ", streets.ToArray()) + "; " + (MapAiPathGenerator.Instance().WereEnoughSpawnPointsCreated() ? "enough" : "too few") + " spawn points; pathfinding graph: " + nodes + " nodes");
	}

	private static string Coords(MapCoord coord)
	{
		// Five decimal places for each coordinate.
		return coord.Latitude.ToString("F5") + ", " + coord.Longitude.ToString("F5");
	}
}
