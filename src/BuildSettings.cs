using System;

public static class BuildSettings
{
	public const string GameVersion = "1.0.0";

	// Sent with login and written into replays; a replay from a higher client version is refused.
	public const int ClientVersion = 1;

	// A release build for the stores sets this; this build talks to the server GetServerURL names.
	private const bool PRODUCTION_SERVERS = false;

	public static bool UseProductionServers()
	{
		return PRODUCTION_SERVERS;
	}

	public static string GetServerURL()
	{
		string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		if (string.IsNullOrEmpty(url))
		{
			url = "http://127.0.0.1:8520/";
		}
		return url.EndsWith("/") ? url : url + "/";
	}
}
