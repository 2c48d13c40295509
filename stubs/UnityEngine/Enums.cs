// Stand-in for the Unity engine's small option enums: SendMessageOptions, Space, PrimitiveType.
namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public enum Space
	{
		World,
		Self
	}

	public enum PrimitiveType
	{
		Sphere
	}
}
