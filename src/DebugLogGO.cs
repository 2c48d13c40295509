/*
 * Writes a Console line when the object is enabled, disabled or destroyed, passing the game object
 * so that clicking the entry selects it.
 */
using UnityEngine;

public class DebugLogGO : MonoBehaviour
{
    void OnEnable()
    {
        Debug.Log(name + " OnEnable" , gameObject);
    }

    void OnDisable()
    {
        Debug.Log(name + " OnDisable " , gameObject);
    }

    void OnDestroy()
    {
        Debug.Log(name + " Destroyed " , gameObject);
    }
}
