/*
 * A back-link from a pooled copy to its pool; returning the copy does nothing if Init was never
 * called.
 */
using UnityEngine;

public class PooledGameObject : MonoBehaviour 
{
    private GameObjectPool m_pool;

    public void Init(GameObjectPool pool)
    {
        m_pool = pool;
    }

    public void ReturnToPool()
    {
        if (m_pool != null)
        {
            m_pool.ReturnToPool(gameObject);
        }
    }
}
