// Stand-in for the Unity engine's Application: a desktop player whose levels are built by the scenes registered with the player loop, with its data folder from GAME_DATA_DIR.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public static class Application
	{
		internal static string s_loadedLevelName = "";

		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool genuine { get { return true; } }
		public static bool genuineCheckAvailable { get { return false; } }
		public static string loadedLevelName { get { return s_loadedLevelName; } }

		// Read each time, so a test can point it elsewhere before a Reset.
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				dir = Path.GetFullPath(string.IsNullOrEmpty(dir) ? Path.Combine(Directory.GetCurrentDirectory(), "gamedata") : dir);
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static void LoadLevel(string name)
		{
			PlayerLoop.QueueLevel(name, false);
		}

		// Levels are numbered in the order their scenes were registered.
		public static void LoadLevel(int index)
		{
			PlayerLoop.QueueLevel(PlayerLoop.SceneName(index), false);
		}

		public static void LoadLevelAdditive(string name)
		{
			PlayerLoop.QueueLevel(name, true);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			return PlayerLoop.QueueLevel(name, true);
		}

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
		}

		public static void Quit()
		{
			PlayerLoop.s_quit = true;
		}
	}
}
