// Stand-in for the Facebook SDK's login: the device's Facebook user signs in at once; the user's id is made on the first login and kept in the app's preferences.
using System;
using UnityEngine;

namespace P31
{
	public static class FacebookLogin
	{
		private const string PREFS_KEY = "FacebookUserID";

		public static void Login(Action<string> loggedIn)
		{
			string id = PlayerPrefs.GetString(PREFS_KEY, string.Empty);
			if (id.Length == 0)
			{
				id = "1000" + new System.Random().NextInt64(10000000000L, 99999999999L);
				PlayerPrefs.SetString(PREFS_KEY, id);
			}
			Answers.Later(() => loggedIn(id));
		}
	}
}
