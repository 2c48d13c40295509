using UnityEngine;
using System;




public class ReturnToScreenOnClick : MonoBehaviour
{
	// set this from the Editor
	public string m_screenName = String.Empty;
	

	private void OnClick()
	{
		// Unlike PushScreenOnClick, clicks during a transition are not filtered here.
		FEScreenManager.Instance().ReturnToScreen(m_screenName);
	}
}
