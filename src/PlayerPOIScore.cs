/*
 * Holds one player's score at a point of interest, filled from a server hashtable. Read runs
 * Serialise through a HashTableReader, and the keys are playerID, score and rank.
 */
using System.Collections;

public class PlayerPOIScore
{
	public string		m_playerID = null;
	/// <summary>
	/// The hashtable key for this field is "score".
	/// </summary>
	public int			m_medals = -1;
	public int			m_rank = -1;

	public PlayerPOIScore()
	{

	}

	public void Serialise( HashTableSerialiser serialiser )
	{
		serialiser.Serialise( "playerID", ref m_playerID );
		serialiser.Serialise( "score", ref m_medals );
		serialiser.Serialise( "rank", ref m_rank );
	}

	public static PlayerPOIScore Read( object ht )
	{
		PlayerPOIScore entry = new PlayerPOIScore();
		HashTableReader reader = new HashTableReader( ht as System.Collections.Hashtable );
		entry.Serialise( reader );
		return entry;
	}
}
