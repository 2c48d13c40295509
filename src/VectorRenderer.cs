using System.Collections.Generic;
using UnityEngine;

// Draws the roads of the map's vector tiles (as the map browser fetches them) into the line batches
// below it: "Road" for main roads, "MinorRoad" for minor ones, "Path" for the rest. A segment is
// drawn when either end lies within the given bounds.
public class VectorRenderer : MonoBehaviour
{
	private static VectorRenderer g_instance = null;

	private BatchLineRenderer m_roadRenderer;
	private BatchLineRenderer m_minorRoadRenderer;
	private BatchLineRenderer m_pathRenderer;

	public static VectorRenderer Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
		m_roadRenderer = GameObjectUtils.GetChildComponent<BatchLineRenderer>(transform, "Road");
		m_minorRoadRenderer = GameObjectUtils.GetChildComponent<BatchLineRenderer>(transform, "MinorRoad");
		m_pathRenderer = GameObjectUtils.GetChildComponent<BatchLineRenderer>(transform, "Path");
	}

	private void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	public void BuildWays(List<MapTileVectors> vectorTiles, MapBounds bounds)
	{
		foreach (BatchLineRenderer lines in new BatchLineRenderer[] { m_roadRenderer, m_minorRoadRenderer, m_pathRenderer })
		{
			if (lines != null)
			{
				lines.Clear();
			}
		}
		foreach (MapTileVectors tile in vectorTiles)
		{
			foreach (MapWay way in tile.Ways.Values)
			{
				if (way.areaFlag == MapWay.eAreaFlag.NONE &&
					way.minCoord.Latitude <= bounds.MaxCoord.Latitude && way.minCoord.Longitude <= bounds.MaxCoord.Longitude &&
					way.maxCoord.Latitude >= bounds.MinCoord.Latitude && way.maxCoord.Longitude >= bounds.MinCoord.Longitude)
				{
					BuildWay(way.nodes, tile.Nodes, bounds, way.isMainRoad ? m_roadRenderer : (way.isMinorRoad ? m_minorRoadRenderer : m_pathRenderer));
				}
			}
		}
	}

	// Ends are joined to the way's neighbouring points; a node the tile lacks breaks the line there.
	private static void BuildWay(List<int> wayNodes, Dictionary<int, MapCoord> nodes, MapBounds bounds, BatchLineRenderer lines)
	{
		if (lines == null)
		{
			return;
		}
		for (int i = 0; i < wayNodes.Count - 1; ++i)
		{
			MapCoord start, end;
			if (!nodes.TryGetValue(wayNodes[i], out start) || !nodes.TryGetValue(wayNodes[i + 1], out end) || !(bounds.Contains(start) || bounds.Contains(end)))
			{
				continue;
			}
			Vector3 startPos = MapUtils.MapToLocalPos(start);
			Vector3 endPos = MapUtils.MapToLocalPos(end);
			MapCoord prev, next;
			Vector3 prevPos = (i > 0 && nodes.TryGetValue(wayNodes[i - 1], out prev)) ? MapUtils.MapToLocalPos(prev) : startPos;
			Vector3 nextPos = (i < wayNodes.Count - 2 && nodes.TryGetValue(wayNodes[i + 2], out next)) ? MapUtils.MapToLocalPos(next) : endPos;
			lines.AddLine(startPos, endPos, prevPos, nextPos);
		}
	}
}
