using P31;
using UnityEngine;

// The "FBMain" screen (ViewBaseScreen's Facebook button): entering it logs in to Facebook, and the user id the login
// gives is linked to the player on the server.
public class FBMainScreen : MonoBehaviour
{
	private void OnTransitionToScreenStarted()
	{
		FacebookLogin.Login(OnLoggedIn);
	}

	private void OnLoggedIn(string facebookID)
	{
		Debug.Log("Facebook login as " + facebookID);
		new SetFacebookIDLogic(facebookID).Submit();
	}

	private void OnBackButton()
	{
		FEScreenManager.Instance().PopScreen();
	}
}
