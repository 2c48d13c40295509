/*
 * Holds one player's leaderboard row, filled field by field from a Hashtable through
 * HashTableReader. Read builds a fresh entry from an untyped object and serialises into it.
 */
using System.Collections;

public class LeaderboardScoreEntry
{
    public string m_playerID;
    public string m_countryCode;
    public int m_rank = -1;
    public int m_score;
    public double m_immuneTime = -1.0;
    public int m_baseLevel = -1;
    public MapCoord m_lonlat = new MapCoord ();
    public bool m_canAttack = true;
    public int m_clientVersion;

  public LeaderboardScoreEntry ()
  {
  }

  public void Serialise (HashTableReader serialiser)
  {
    serialiser.Serialise ("playerID", ref this.m_playerID);
    serialiser.Serialise ("countryCode", ref this.m_countryCode);
    serialiser.Serialise ("rank", ref this.m_rank);
    serialiser.Serialise ("score", ref this.m_score);
    serialiser.Serialise ("immuneTime", ref this.m_immuneTime);
    serialiser.Serialise ("baseLevel", ref this.m_baseLevel);
    serialiser.Serialise ("canAttack", ref this.m_canAttack);
    serialiser.Serialise ("cv", ref this.m_clientVersion);
    this.m_lonlat.Serialise ("lonlat", serialiser);
  }

  public static LeaderboardScoreEntry Read (object ht)
  {
    LeaderboardScoreEntry e = new LeaderboardScoreEntry ();
    // The cast "ht as Hashtable" yields null for any non-Hashtable input, and that null is passed
    // straight to the reader.
    e.Serialise (new HashTableReader (ht as Hashtable));
    return e;
  }
}
