/// <summary>
/// The little the map needs to show another player's base: who, where, how strong, and whether it
/// can be attacked now.
/// </summary>
public class LiteBaseData
{
	public string m_playerID;
	public string m_countryCode = string.Empty;
	public int m_medals;
	public int m_level;
	public int m_rank = -1;
	public bool m_damaged;
	public MapCoord m_coords = new MapCoord();
	private double m_immuneTime = -1.0;	// Cool-down after the base was beaten
	private double m_shieldTime = -1.0;	// Shield powerup

	public void Serialise(HashTableReader serialiser)
	{
		serialiser.Serialise("playerID", ref m_playerID);
		serialiser.Serialise("countryCode", ref m_countryCode);
		serialiser.Serialise("medals", ref m_medals);
		serialiser.Serialise("level", ref m_level);
		serialiser.Serialise("rank", ref m_rank);
		serialiser.Serialise("damaged", ref m_damaged);
		serialiser.Serialise("immuneTime", ref m_immuneTime);
		serialiser.Serialise("shieldTime", ref m_shieldTime);
		m_coords.Serialise("lonlat", serialiser);
	}

	public float GetRemainingImmuneTime()
	{
		return (float)(m_immuneTime - ServerTime.GetCurrentTimeInSeconds());
	}

	public float GetRemainingShieldTime()
	{
		return (float)(m_shieldTime - ServerTime.GetCurrentTimeInSeconds());
	}
}
