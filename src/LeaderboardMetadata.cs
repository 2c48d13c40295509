/// <summary>
/// Holds a leaderboard's name and three map points read through a HashTableReader. The name is read
/// at top level. Lonlat, min and max come from a nested "meta" table only when Push succeeds, while
/// Pop runs either way.
/// </summary>
public class LeaderboardMetadata
{
    public string m_name;
    public MapCoord m_lonlat = new MapCoord (0.0f, 0.0f);
    public MapCoord m_min = new MapCoord (0.0f, 0.0f);
    public MapCoord m_max = new MapCoord (0.0f, 0.0f);

  public LeaderboardMetadata ()
  {
  }

  public void Serialise (HashTableReader serialiser)
  {
    serialiser.Serialise ("name", ref this.m_name);
    if (serialiser.Push ("meta")) {
      this.m_lonlat.Serialise ("lonlat", serialiser);
      this.m_min.Serialise ("min", serialiser);
      this.m_max.Serialise ("max", serialiser);
    }
    serialiser.Pop ();
  }
}
