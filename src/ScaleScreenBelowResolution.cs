using UnityEngine;

/////////////////////////////////////////////////////////////////////////////////
//*
// @brief	Scales the object below a certain aspect ratio.
//			Intended for big screen TVs which are 16:9+.
//*
/////////////////////////////////////////////////////////////////////////////////
public class ScaleScreenBelowResolution : MonoBehaviour
{
	/// <summary>
	/// Default ratio 3/2.1, about 1.43. Screens at or narrower than this get scaled down, while
	/// wider ones such as 16:9 (1.78) are left alone.
	/// </summary>
	public float m_width = 3f;
	public float m_height = 2.1f;
	public float m_scale = 0.75f;
	public Vector3 m_translation = Vector3.zero;
	
	void Awake()
	{
		float criticalAspect = m_width / m_height;
		float currentAspect = (float)Screen.width / (float)Screen.height;
		
		// This runs once in Awake, so the check does not follow later resolution changes.
		if (currentAspect <= criticalAspect)
		{
			transform.localScale = Vector3.one * m_scale;
			// The translation is added to the existing position, so it is applied once for each
			// Awake.
			transform.localPosition += m_translation;
		}
	}
}
