using System.Collections;

/// <summary>
/// How a region event looks: its name, banner and points icon, and each team's name and flag.
/// </summary>
public class RegionEventMetaData
{
	public string m_eventID = string.Empty;
	public string m_eventName = string.Empty;
	private string m_bannerImageURL = string.Empty;
	private string m_pointsIconImageURL = string.Empty;
	private string[] m_teamNames = new string[0];
	private string[] m_teamFlags = new string[0];

	public void Serialise(HashTableReader serialiser)
	{
		serialiser.Serialise("eventID", ref m_eventID);
		serialiser.Serialise("name", ref m_eventName);
		serialiser.Serialise("bannerURL", ref m_bannerImageURL);
		serialiser.Serialise("pointsIconURL", ref m_pointsIconImageURL);
		ArrayList teams = serialiser.GetValue("teams") as ArrayList;
		int numTeams = teams != null ? teams.Count : 0;
		m_teamNames = new string[numTeams];
		m_teamFlags = new string[numTeams];
		for (int i = 0; i < numTeams; i++)
		{
			HashTableReader team = new HashTableReader(teams[i] as Hashtable);
			m_teamNames[i] = string.Empty;
			m_teamFlags[i] = string.Empty;
			team.Serialise("name", ref m_teamNames[i]);
			team.Serialise("flag", ref m_teamFlags[i]);
		}
	}

	public string GetBannerImageURL()
	{
		return m_bannerImageURL;
	}

	public string GetPointsIconImageURL()
	{
		return m_pointsIconImageURL;
	}

	public string GetTeamName(int teamIndex)
	{
		return m_teamNames[teamIndex];
	}

	/// <summary>
	/// The country code a PlayerFlag shows for the team.
	/// </summary>
	public string GetTeamFlag(int teamIndex)
	{
		return m_teamFlags[teamIndex];
	}
}
