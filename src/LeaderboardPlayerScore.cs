/*
 * Holds one leaderboard entry, read from a server hashtable by running Serialise through a
 * HashTableReader. IsImmune compares the immune time with the current server time.
 */
using System.Collections;

public class LeaderboardPlayerScore
{
	public string		m_playerID = null;
	public int			m_medals = 0;

	/// <summary>
	/// Defaults to -1, so an entry with no immune time is not immune while the server time is
	/// non-negative.
	/// </summary>
	public double		m_immuneTime = -1.0f;

	public LeaderboardPlayerScore()
	{

	}

	public void Serialise( HashTableSerialiser serialiser )
	{
		serialiser.Serialise( "playerID", ref m_playerID );
		serialiser.Serialise( "medals", ref m_medals );
		serialiser.Serialise( "immuneTime", ref m_immuneTime );
	}

	public static LeaderboardPlayerScore Read( object ht )
	{
		LeaderboardPlayerScore entry = new LeaderboardPlayerScore();
		HashTableReader reader = new HashTableReader( ht as System.Collections.Hashtable );
		entry.Serialise( reader );
		return entry;
	}

	public bool IsImmune()
	{
		// The boundary counts as immune: a time equal to the current second returns true.
		return m_immuneTime >= ServerTime.GetCurrentTimeInSeconds();
	}

	public double GetImmuneTime()
	{
		return m_immuneTime;
	}
}
