using System.Collections.Generic;
using UnityEngine;

// Spawns a pooled explosion when the model's animation sends one of m_eventIDs, as a unit's or
// building's destruction animation does.
public class TriggerExplosionOnAnimEvent : MonoBehaviour
{
	// The explosions these components may name; pooled for the length of a battle.
	private static readonly string[] g_explosionNames = { "UnitExplosion", "BuildingExplosion" };

	public List<string> m_eventIDs = new List<string>();
	public string m_explosionName = "UnitExplosion";
	public string m_explosionState = "Unit";
	public float m_explosionDuration = 3f;

	public static void CreatePools()
	{
		foreach (string explosionName in g_explosionNames)
		{
			GameObjectPoolController.Instance().EnsurePool(explosionName, "Explosions/" + explosionName, 4, true);
		}
	}

	public static void DestroyPools()
	{
		foreach (string explosionName in g_explosionNames)
		{
			GameObjectPoolController.Instance().DestroyPool(explosionName);
		}
	}

	private void OnAnimationEvent(string eventID)
	{
		if (!m_eventIDs.Contains(eventID))
		{
			return;
		}
		GameObject explosionObject = GameObjectPoolController.Instance().Instantiate(m_explosionName, transform.position, Quaternion.identity);
		if (explosionObject == null)
		{
			return;
		}
		explosionObject.transform.parent = MiscObjectsContainer.Instance().transform;
		Explosion explosion = explosionObject.GetComponent<Explosion>();
		explosion.Init(m_explosionState);
		explosion.timeBeforeDestroy = m_explosionDuration;
	}
}
