/*
 * Pushes the ViewBase screen every time this screen starts transitioning in.
 */
using UnityEngine;

public class CommonBaseScreen : MonoBehaviour 
{
	private void OnTransitionToScreenStarted()
	{
		FEScreenManager.Instance().PushScreen("ViewBase");
	}
	
	private void OnTransitionAwayFromScreenStarted()
	{
	}
}
