/*
 * On slow or low-graphics devices, removes the assigned component and then this one. The check
 * runs both on wake and on each enable.
 */
using UnityEngine;

public class DestroyComponentOnLowEndDevices : MonoBehaviour 
{
	public Component m_component;

	void Awake()
	{
		Check();
	}

	void OnEnable()
	{
		Check();
	}

	void Check()
	{
		if( DeviceTweaks.IsSlowDevice() || DeviceTweaks.GetGfxLevel() == DeviceTweaks.eGfxLevel.LOW)
		{
			if(m_component != null)
			{
				Destroy(m_component);
				Destroy(this);
				// Destroy only takes effect at the end of the frame, so clearing the reference
				// stops a second call in the same frame from destroying again.
				m_component = null;
			}
		}
	}
}
