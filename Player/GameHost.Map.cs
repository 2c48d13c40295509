// The start's part for the world map in the R2Map scene: the tile grid, the caches and downloads, the renderers, the road graph and its pathfinding, and the camera.
using Pathfinding;
using UnityEngine;

public static partial class GameHost
{
	// The map lies flat on the ground with north along +z and its forward axis down (the drag and click planes face
	// the camera). A tile spans 200 units: at the base's zoom of 18 a unit is about half a metre, and the base (260
	// units each way of its centre) fits in the play area (1.75 tiles each way). The controller scrolls the map's
	// children, and each renderer puts its work back at its start place before it builds, so they sit at its origin.
	static GameObject BuildWorldMap()
	{
		GameObject tile = Prefab("MapTile", typeof(MeshRenderer), typeof(MapTile));
		GameObject spawner = Prefab("AttackerSpawner", typeof(AttackerSpawner));
		GameObject map = new GameObject("R2Map");
		map.SetActive(false);
		map.AddComponent<MapTileManager>().m_tilePrefab = tile;
		map.AddComponent<MapController>();
		map.AddComponent<MapServices>();
		map.AddComponent<MapTileCache>();
		map.AddComponent<MapTileDownloader>();
		map.AddComponent<AsyncDiskWorker>();
		map.AddComponent<MapPOICacher>();
		map.AddComponent<PoiVectorCacher>();
		map.AddComponent<MapDictionary>();
		map.AddComponent<NavPointManager>();
		Child(map, "POIs").AddComponent<POIRenderer>();
		Child(map, "MapObjects").AddComponent<MapObjectsContainer>();
		GameObject vectors = Child(map, "Vectors");
		foreach (string name in new string[] { "Road", "MinorRoad", "Path", "FakeRoads" })
		{
			Child(vectors, name).AddComponent<BatchLineRenderer>().m_normal = Vector3.back;
		}
		foreach (string name in new string[] { "Grass", "Water", "Sea" })
		{
			GameObject surface = Child(vectors, name);
			surface.AddComponent<MeshFilter>();
			surface.AddComponent<MeshRenderer>();
			surface.AddComponent<SurfaceRenderer>();
		}
		GameObject ground = Child(vectors, "Ground");
		foreach (string name in new string[] { "Top", "Side" })
		{
			GameObject face = Child(ground, name);
			face.AddComponent<MeshFilter>();
			face.AddComponent<MeshRenderer>();
		}
		ground.AddComponent<SurfaceRenderer3d>();
		PoiVectorRenderer roads = vectors.AddComponent<PoiVectorRenderer>();
		roads.m_groundMaterialWorldUVs = new Material(Shader.Find("Ground"));
		roads.m_groundMaterialModelUVs = new Material(Shader.Find("Ground"));
		Child(map, "AI").AddComponent<MapAiPathGenerator>().spawnerPrefab = spawner;
		// Set last, as a child keeps its place in the world when it is given a parent.
		map.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
		map.transform.localScale = Vector3.one * 200f;
		map.SetActive(true);
		new GameObject("A*").AddComponent<AstarPath>().graphs = new NavGraph[] { new NavPointGraph() };
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		foreach (string name in new string[] { "TopDown", "Tilted", "BasePlacement" })
		{
			Child(camera, name);
		}
		// The tilted view of a base and its battles: from above the south, looking down at the map's centre.
		camera.transform.Find("Tilted").localPosition = new Vector3(0f, 300f, -300f);
		camera.transform.Find("Tilted").localRotation = Quaternion.Euler(45f, 0f, 0f);
		camera.AddComponent<CameraUseChildrenAsKeyframes>();
		new GameObject("MapLog").AddComponent<MapLog>();
		return map;
	}
}
