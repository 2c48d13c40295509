/*
 * A scene singleton that owns named GameObjectPools. Pools listed in the inspector are built on
 * wake, and more can be added by id at runtime. Objects are taken out by id and handed back
 * through their PooledGameObject. Every pool keeps its idle copies under this object's transform,
 * and all pools are destroyed along with it.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameObjectPoolController : MonoBehaviour 
{
	private static GameObjectPoolController g_instance = null;

	public static GameObjectPoolController Instance()
	{
		return g_instance;
	}

	public CreatePool [] m_poolsToCreate;

	/// <summary>
	/// An inspector entry describing one pool to build on wake.
	/// </summary>
	[System.Serializable]
	public class CreatePool
	{
		public GameObject m_prefab;
		public bool m_dynamicSize;
		public string m_id = string.Empty;
		public int m_size = 1;
	}

	public Dictionary<string, GameObjectPool> m_idToPool = new Dictionary<string, GameObjectPool>(64);

	void Awake()
	{
		g_instance = this;

		foreach(CreatePool poolData in m_poolsToCreate)
		{
			EnsurePool(poolData.m_id, poolData.m_prefab, poolData.m_size, poolData.m_dynamicSize);
		}
	}

	void OnDestroy()
	{
		foreach(var kvp in m_idToPool)
		{
			kvp.Value.DestroyAll();
		}
		m_idToPool.Clear();
	}

	public void EnsurePool(string id, string prefabPath, int size, bool dynamicSize)
	{
		// The path is resolved inside a Resources folder; a missing prefab is reported through
		// Assert.Test.
		GameObject gameObjectPrefab = Resources.Load(prefabPath) as GameObject;
		Assert.Test( gameObjectPrefab != null, "Couldnt find " + prefabPath);
		EnsurePool(id, gameObjectPrefab, size, dynamicSize);
	}

	public void EnsurePool(string id, GameObject prefab, int size, bool dynamicSize)
	{
		Assert.Test( prefab != null, "Prefab null for " + id);
		GameObjectPool pool; 
		// For an id that already exists, the prefab argument is ignored and the pool only grows to
		// the requested size.
		if(m_idToPool.TryGetValue( id, out pool ) )
		{
			pool.EnsureSize(size, dynamicSize);
			return;
		}
		else
		{
			pool = new GameObjectPool(prefab, transform, size, dynamicSize );
			m_idToPool[id] = pool;
		}
	}

	public void DestroyPool(string id)
	{
		GameObjectPool pool; 
		if(m_idToPool.TryGetValue( id, out pool ) )
		{
			pool.DestroyAll();
			m_idToPool.Remove(id);
		}
	}

    public GameObject Instantiate(string id, Vector3 postion, Quaternion rotation)
    {
        GameObjectPool pool;
        if (m_idToPool.TryGetValue(id, out pool))
        {
            return pool.Instantiate(postion, rotation);
        }

        // An unknown id logs an error and returns null instead of throwing.
        Debug.LogError("COULDNT FIND POOLED GAMEOBJECT : " + id);
        return null;
    }

	public GameObject Instantiate(string id)
	{
		GameObjectPool pool; 
		if(m_idToPool.TryGetValue( id, out pool ) )
		{
			return pool.Instantiate();
		}

        Debug.LogError("COULDNT FIND POOLED GAMEOBJECT : " + id);
		return null;
	}

    /// <summary>
    /// Works only for objects that carry a PooledGameObject, which every copy made by a pool has.
    /// </summary>
    public void Destroy(GameObject go)
    {
        PooledGameObject pgo = go.GetComponent<PooledGameObject>();
        pgo.ReturnToPool();   
    }
}
