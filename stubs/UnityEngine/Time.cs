// Stand-in for the Unity engine's Time: a fixed step a frame (1/30 s unless the player loop runs at another rate), scaled by timeScale for game time.
namespace UnityEngine
{
	public static class Time
	{
		internal static float s_step = 1f / 30f;
		internal static double s_time;
		internal static double s_realtime;
		internal static int s_frameCount;
		static float s_timeScale = 1f;

		public static float time { get { return (float)s_time; } }
		public static float deltaTime { get { return s_step * s_timeScale; } }
		public static float realtimeSinceStartup { get { return (float)s_realtime; } }
		public static int frameCount { get { return s_frameCount; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value < 0f ? 0f : value; }
		}

		internal static void Advance()
		{
			s_time += deltaTime;
			s_realtime += s_step;
			s_frameCount++;
		}

		internal static void Reset()
		{
			s_step = 1f / 30f;
			s_time = s_realtime = 0.0;
			s_frameCount = 0;
			s_timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
