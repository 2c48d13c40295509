/*
 * Logs enable, disable and destroy together with the frame count, so the order of these events can
 * be compared across objects.
 */
using UnityEngine;

public class LogEnableDisable : MonoBehaviour 
{
    void OnEnable () 
	{
		Debug.Log ("OnEnable " + name + " (" + Time.frameCount + ")", this);
	}
	
	void OnDisable () 
	{
		Debug.Log ("OnDisable " + name + " (" + Time.frameCount + ")", this);
	}

    void OnDestroy () 
	{
		Debug.Log ("OnDestroy " + name + " (" + Time.frameCount + ")", this);
	}
}
