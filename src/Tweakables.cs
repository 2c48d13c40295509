using UnityEngine;

/// <summary>
/// Tuning values set on the game's management object: placement distances on the map (world
/// units) and battle handicaps.
/// </summary>
public class Tweakables : MonoBehaviour
{
	public float buildingDistanceFromRoad = 10f;
	public float buildingRoadCollisionRadius = 8f;
	public float buildingBuildingCollisionRadius = 8f;
	public float buildingMaxDistanceToSnapToRoad = 20f;
	public float garrisonMaxDistanceToSnapToRoad = 30f;
	public float baseDistanceFromRoad = 20f;
	public float baseRoadCollisionRadius = 16f;
	public float baseBuildingCollisionRadius = 16f;
	public float baseMaxDistanceToSnapToRoad = 40f;

	public bool m_disableManualUnitControl = false;
	// A freshly spawned unit takes no damage for this long, or until it moves this far
	public float m_invincibilityTimeAfterSpawn = 3f;
	public float m_invincibilityDistanceAfterSpawn = 10f;

	private static Tweakables g_instance = null;
	public static Tweakables Instance()
	{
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
