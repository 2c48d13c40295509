/*
 * Scene singleton holder; Awake stores this object for the static Instance accessor, the last one
 * awakened winning.
 */
using UnityEngine;

public class DecorationsContainer : MonoBehaviour
{
    private static DecorationsContainer g_instance;

    public static DecorationsContainer Instance()
    {
        return g_instance;
    }

    private void Awake()
    {
        g_instance = this;
    }
}
