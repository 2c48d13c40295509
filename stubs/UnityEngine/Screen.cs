// Stand-in for the Unity engine's Screen, SleepTimeout and SystemInfo: a fixed 1024x768 screen and a desktop device whose id is kept in the data folder.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		// Made once per data folder, so the same install reports the same device.
		public static string deviceUniqueIdentifier
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "device_id.txt");
				if (!File.Exists(path))
				{
					File.WriteAllText(path, Guid.NewGuid().ToString("N"));
				}
				return File.ReadAllText(path).Trim();
			}
		}

		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
	}
}
