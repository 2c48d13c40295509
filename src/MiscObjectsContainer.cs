/*
 * Scene singleton holder; Awake stores this object for the static Instance accessor, the last one
 * awakened winning.
 */
using UnityEngine;

public class MiscObjectsContainer : MonoBehaviour
{
    private static MiscObjectsContainer g_instance;

    public static MiscObjectsContainer Instance()
    {
        return g_instance;
    }

    private void Awake()
    {
        g_instance = this;
    }
}
