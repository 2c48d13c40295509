using UnityEngine;

// Marks the camera over the world map, the main camera while the map is shown. When no scene object
// carries this, the main camera is taken as the map camera.
public class MapCamera : MonoBehaviour
{
	private static MapCamera g_instance = null;

	public static MapCamera Instance()
	{
		if (g_instance == null && Camera.main != null)
		{
			Camera.main.gameObject.AddComponent<MapCamera>();
		}
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
	}

	private void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}
}
