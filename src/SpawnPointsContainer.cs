/*
 * Scene singleton holder; Awake stores this object for the static Instance accessor, the last one
 * awakened winning.
 */
using UnityEngine;

public class SpawnPointsContainer : MonoBehaviour
{
    private static SpawnPointsContainer g_instance;

    public static SpawnPointsContainer Instance()
    {
        return g_instance;
    }

    private void Awake()
    {
        g_instance = this;
    }
}
