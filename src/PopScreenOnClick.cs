/*
 * Pops the top front-end screen on click, unless a screen transition is already running.
 */
using UnityEngine;




public class PopScreenOnClick : MonoBehaviour
{
	private void OnClick()
	{
		if (FEScreenManager.Instance().IsTransitioning())
		{
			Debug.LogWarning("Ignore PopScreenOnClick because already transitioning");
			return;
		}
		
		FEScreenManager.Instance().PopScreen();
	}
}
