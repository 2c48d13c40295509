using System.Collections.Generic;

/// <summary>
/// The latest LiteBaseData seen for each player, so screens opened from the map can show a player
/// before their full base arrives.
/// </summary>
public class PlayerBaseCache
{
	private static PlayerBaseCache g_instance = null;

	private Dictionary<string, LiteBaseData> m_bases = new Dictionary<string, LiteBaseData>();

	public static PlayerBaseCache Instance()
	{
		if (g_instance == null)
		{
			g_instance = new PlayerBaseCache();
		}
		return g_instance;
	}

	public LiteBaseData AddLiteBase(HashTableReader serialiser)
	{
		LiteBaseData liteBase = new LiteBaseData();
		liteBase.Serialise(serialiser);
		m_bases[liteBase.m_playerID ?? string.Empty] = liteBase;
		return liteBase;
	}

	/// <summary>
	/// Null for a player not seen yet.
	/// </summary>
	public LiteBaseData GetLiteBase(string playerID)
	{
		LiteBaseData liteBase;
		m_bases.TryGetValue(playerID ?? string.Empty, out liteBase);
		return liteBase;
	}
}
