/*
 * Keeps one SceneFlowController reachable through Instance and alive across scene loads.
 */
using UnityEngine;

class SceneFlowController : MonoBehaviour
{
    private static SceneFlowController  g_instance = null;

    public static SceneFlowController Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        // Each later Awake replaces the stored instance.
        g_instance = this;
		DontDestroyOnLoad(gameObject);
    }
}
