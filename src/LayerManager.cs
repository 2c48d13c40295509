/*
 * Layer numbers looked up once by name, and bit masks for the attacker and defender layers.
 */
using UnityEngine;

// The project's layers by name, and masks of them.
public static class LayerManager
{
	public static readonly int g_attackerLayer = LayerMask.NameToLayer("Attacker");
	public static readonly int g_defenderLayer = LayerMask.NameToLayer("Defender");
	public static readonly int g_buildingLayer = LayerMask.NameToLayer("Building");
	public static readonly int g_characterLayer = LayerMask.NameToLayer("FECharacters");

	/// <summary>
	/// Each mask has only its layer's bit set, e.g. layer 9 gives 512, for raycast and overlap
	/// layer masks.
	/// </summary>
	public static readonly int g_attackerMask = 1 << g_attackerLayer;
	public static readonly int g_defenderMask = 1 << g_defenderLayer;
}
