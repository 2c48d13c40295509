/*
 * Decides on wake whether the object may run on the current platform, and deactivates it on enable
 * or in any frame when it may not.
 */
using UnityEngine;

public class EnableOnPlatforms : MonoBehaviour 
{
	public bool m_enableOnAndroid = true;
	public bool m_enableOnIOS = true;

	private bool m_shouldBeEnabled = true;

	void Awake()
	{
		// Every platform other than iOS, the editor included, takes the Android flag.
		m_shouldBeEnabled = Application.platform == RuntimePlatform.IPhonePlayer ? m_enableOnIOS : m_enableOnAndroid;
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
