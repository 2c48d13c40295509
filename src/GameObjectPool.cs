/*
 * Keeps a fixed or growing set of inactive copies of one prefab under a parent and hands them out
 * instead of creating new objects. Each copy gets a PooledGameObject pointing back to this pool,
 * so it can later come back through ReturnToPool, which deactivates it, reparents it and queues it
 * again. m_created holds every copy ever made, while m_available holds only the ones not currently
 * handed out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameObjectPool 
{
    private Transform m_parent;
    public GameObject m_prefab;
    public Queue<GameObject> m_available;		
	public List<GameObject> m_created;		
	private bool m_dynamic;

	public GameObjectPool(GameObject prefab, Transform parent, int size, bool dynamicSize)
    {
	    Assert.Test( prefab != null, "Prefab null");

		m_created = new List<GameObject>(size);
		m_available = new Queue<GameObject>(size);
        m_prefab = prefab;
        m_parent = parent;
		EnsureSize(size, dynamicSize);
	}

	public void DestroyAll()
	{
		for(int i = 0; i < m_created.Count; ++i)
		{
			if(m_created[i] != null)
			{
				GameObject.Destroy(m_created[i]);	
			}
		}
		// Emptying both lists lets a later EnsureSize refill the pool from zero.
		m_created.Clear();
		m_available.Clear();
	}

	/// <summary>
	/// The pool only grows. With 5 created, a size of 3 creates nothing and a size of 8 creates
	/// three more; the dynamic flag is overwritten on every call.
	/// </summary>
	public void EnsureSize(int size, bool dynamicSize)
	{
		Validate();
		for(int i = m_created.Count; i < size; ++i)
		{
			CreateInstance();
		}
		m_dynamic = dynamicSize;
	}

	private void CreateInstance()
	{
		Validate();
        GameObject go = GameObject.Instantiate(m_prefab) as GameObject;
        go.transform.parent = m_parent;
        PooledGameObject pgo = go.AddComponent<PooledGameObject>();
        pgo.Init(this);
        go.SetActive(false);

        m_created.Add(go);
        m_available.Enqueue(go);
	}

    public GameObject Instantiate()
    {
        return Instantiate(m_prefab.transform.position, m_prefab.transform.rotation);
    }

    public GameObject Instantiate(Vector3 position, Quaternion rotation)
    {
        // An empty fixed-size pool returns null, while a dynamic pool creates one more copy and
        // hands it straight out.
        if (m_available.Count == 0)
        {
            if(m_dynamic)
            {
                CreateInstance();
            }
            else
            {
                return null;
            }
        }

        GameObject go = m_available.Dequeue();
        go.transform.parent = null;
        go.transform.position = position;
        go.transform.rotation = rotation;
        go.transform.localScale = m_prefab.transform.localScale;
		go.SetActive(true);
													// we set local scale as otherwise it will be reset to 1 when parented
        return go;	               
    }
	
	public void ReturnToPool(GameObject go)
    {
        go.SetActive(false);
        go.transform.parent = m_parent;
        m_available.Enqueue(go);
        Validate();
	}
	
	public void Validate()
	{
	}
}
