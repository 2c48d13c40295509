/*
 * Deactivates its game object on slow or low-graphics devices, checking on every enable and in
 * every frame; waking also logs a deprecation error.
 */
using UnityEngine;

public class DisableOnLowEndDevices : MonoBehaviour 
{
	void Awake()
	{
		Debug.LogError("DEPRECATED: use EnableOnDevices script instead");
	}

	void OnEnable()
	{
		if( DeviceTweaks.IsSlowDevice() || DeviceTweaks.GetGfxLevel() == DeviceTweaks.eGfxLevel.LOW)
		{
			gameObject.SetActive(false);
		}
	}

	void Update()
	{
		if( DeviceTweaks.IsSlowDevice() || DeviceTweaks.GetGfxLevel() == DeviceTweaks.eGfxLevel.LOW)
		{
			gameObject.SetActive(false);
		}
	}
}
