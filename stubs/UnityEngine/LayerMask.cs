// Stand-in for the Unity engine's LayerMask: a bit mask of layers, and the project's layer names (Unity's built-in ones, then the game's user layers from 8).
namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] s_layerNames =
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Attacker", "Defender", "Building", "FECharacters", "ScalableCollision",
		};

		int m_Mask;

		public int value { get { return m_Mask; } }

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			return System.Array.IndexOf(s_layerNames, layerName);
		}
	}
}
