using UnityEngine;

// Opens web pages. The in-app web view is the device's own; here the page goes to the platform's
// URL handler, and the view settings asked for are logged beside its address.
public static class HttpUtils
{
	public static void OpenWebView(string url, bool showCloseButton, bool showNavigationBar, bool showAddressBar, bool openKeyboard)
	{
		Debug.Log("Web view: " + url + " (close button " + showCloseButton + ", navigation bar " + showNavigationBar + ", address bar " + showAddressBar + ", keyboard " + openKeyboard + ")");
		Application.OpenURL(url);
	}
}
