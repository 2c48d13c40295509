/*
 * Scene singleton holder; Awake stores this object for the static Instance accessor, the last one
 * awakened winning.
 */
using UnityEngine;

public class MapObjectsContainer : MonoBehaviour
{
    private static MapObjectsContainer g_instance;

    public static MapObjectsContainer Instance()
    {
        return g_instance;
    }

    private void Awake()
    {
        g_instance = this;
    }
}
