using System;
using System.Collections;
using System.IO;

/// <summary>
/// Where a base is: its country (for the flag) and the leaderboard it belongs to at each
/// eLeaderboardLevel, with that leaderboard's name and map position.
/// </summary>
[Serializable]
public class RegionData
{
	private static readonly int NUM_LEVELS = Enum.GetValues(typeof(eLeaderboardLevel)).Length;

	private string m_countryID = string.Empty;
	private string[] m_leaderboardIDs = new string[NUM_LEVELS];
	private LeaderboardMetadata[] m_leaderboards = new LeaderboardMetadata[NUM_LEVELS];

	public RegionData()
	{
		Reset();
	}

	/// <summary>
	/// Each level is a table under the level's name holding "id" and the leaderboard metadata.
	/// </summary>
	public void ReadRegionData(Hashtable ht)
	{
		Reset();
		HashTableReader reader = new HashTableReader(ht ?? new Hashtable());
		reader.Serialise("country", ref m_countryID);
		for (int i = 0; i < NUM_LEVELS; i++)
		{
			if (reader.Push(((eLeaderboardLevel)i).ToString()))
			{
				reader.Serialise("id", ref m_leaderboardIDs[i]);
				m_leaderboards[i].Serialise(reader);
			}
			reader.Pop();
		}
	}

	private void Reset()
	{
		m_countryID = string.Empty;
		for (int i = 0; i < NUM_LEVELS; i++)
		{
			m_leaderboardIDs[i] = string.Empty;
			m_leaderboards[i] = new LeaderboardMetadata();
			m_leaderboards[i].m_name = string.Empty;
		}
	}

	public void Read(BinaryReader br)
	{
		Reset();
		m_countryID = br.ReadString();
		for (int i = 0; i < NUM_LEVELS; i++)
		{
			m_leaderboardIDs[i] = br.ReadString();
			m_leaderboards[i].m_name = br.ReadString();
		}
	}

	public void Write(BinaryWriter bw)
	{
		bw.Write(m_countryID);
		for (int i = 0; i < NUM_LEVELS; i++)
		{
			bw.Write(m_leaderboardIDs[i] ?? string.Empty);
			bw.Write(m_leaderboards[i].m_name ?? string.Empty);
		}
	}

	public string GetCountryID()
	{
		return m_countryID;
	}

	public string GetLeaderboardID(eLeaderboardLevel level)
	{
		return m_leaderboardIDs[(int)level];
	}

	public string GetLeaderboardName(eLeaderboardLevel level)
	{
		return m_leaderboards[(int)level].m_name;
	}

	public string GetCountryName()
	{
		return GetLeaderboardName(eLeaderboardLevel.COUNTRY);
	}

	public string GetRegionName()
	{
		return GetLeaderboardName(eLeaderboardLevel.REGION);
	}

	public string GetCityLeaderboardName()
	{
		return GetLeaderboardName(eLeaderboardLevel.CITY);
	}

	/// <summary>
	/// Null when the leaderboard is not one of this base's.
	/// </summary>
	public LeaderboardMetadata FindMetadata(string leaderboardID)
	{
		int index = Array.IndexOf(m_leaderboardIDs, leaderboardID);
		return index >= 0 ? m_leaderboards[index] : null;
	}
}
