// Stand-in for the Unity engine's ParticleSystem, Light, RenderSettings and Gizmos: settings held in memory; nothing is emitted, lit or drawn.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float time;

		public void Stop()
		{
		}
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
	}

	public static class RenderSettings
	{
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
	}

	// Gizmos show only in the editor; the calls keep the colour and draw nothing.
	public static class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}

		public static void DrawCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}
	}
}
