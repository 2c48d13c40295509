/*
 * Pushes the screen named by m_screenName on click, and ignores clicks while the screen manager is
 * already transitioning.
 */
using System;

using UnityEngine;




public class PushScreenOnClick : MonoBehaviour
{
	// set this from the Editor
	public string m_screenName = String.Empty;
	
	
	
	
	
	private void OnClick()
	{
		if (FEScreenManager.Instance().IsTransitioning())
		{
			Debug.LogWarning("Ignore PushScreenOnClick because already transitioning", this);
			return;
		}
		
		FEScreenManager.Instance().PushScreen(m_screenName);
	}
}
