// Stand-in for the device's push messaging service (GCM) reached through its plug-in: registering gives the app's install a registration id, which the service keeps in the app's preferences.
using System;
using UnityEngine;

namespace P31
{
	public static class PushMessaging
	{
		private const string PREFS_KEY = "PushRegistrationID";

		public static void Register(Action<string> registered)
		{
			string id = PlayerPrefs.GetString(PREFS_KEY, string.Empty);
			if (id.Length == 0)
			{
				id = "gcm-" + Guid.NewGuid().ToString("N");
				PlayerPrefs.SetString(PREFS_KEY, id);
			}
			Answers.Later(() => registered(id));
		}
	}
}
