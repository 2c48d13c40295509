/*
 * Chooses once on wake, by device class, whether the object may stay active. It then deactivates
 * the object on enable, or in any frame, when that choice is false.
 */
using UnityEngine;

public class EnableOnDevices : MonoBehaviour 
{
	public bool m_enableOnHighEndDevices = true;
	public bool m_enableOnLowEndDevices = true;
	private bool m_shouldBeEnabled = true;

	void Awake()
	{
		// A slow device and a low graphics level both count as low end.
		if( DeviceTweaks.IsSlowDevice() || DeviceTweaks.GetGfxLevel() == DeviceTweaks.eGfxLevel.LOW)
		{
			m_shouldBeEnabled = m_enableOnLowEndDevices;
		}
		else
		{
			m_shouldBeEnabled = m_enableOnHighEndDevices;
		}
	}

	void OnEnable()
	{
		if(!m_shouldBeEnabled)
		{
			gameObject.SetActive(false);
		}
	}

	void Update()
	{
		if(!m_shouldBeEnabled)
		{
			gameObject.SetActive(false);
		}
	}
}
