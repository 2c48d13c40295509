using System;

/// <summary>
/// Switches and thresholds for the pop-up messages about leaderboard ranks and events.
/// </summary>
[Serializable]
public class GeneralMessageParams
{
	public bool m_enableLeaderboardUpdateMessages = true;
	public bool m_enableEventUpdateMessages = true;
	// Places gained or lost before a message is shown
	public int m_cityRankJump = 10;
	public int m_cityRankFall = 10;
	public int m_countryRankJump = 50;
	public int m_countryRankFall = 50;
	public int m_globalRankJump = 500;
	public int m_globalRankFall = 500;

	public void Serialise(HashTableSerialiser serialiser)
	{
		serialiser.Serialise("leaderboardMessages", ref m_enableLeaderboardUpdateMessages);
		serialiser.Serialise("eventMessages", ref m_enableEventUpdateMessages);
		serialiser.Serialise("cityRankJump", ref m_cityRankJump);
		serialiser.Serialise("cityRankFall", ref m_cityRankFall);
		serialiser.Serialise("countryRankJump", ref m_countryRankJump);
		serialiser.Serialise("countryRankFall", ref m_countryRankFall);
		serialiser.Serialise("globalRankJump", ref m_globalRankJump);
		serialiser.Serialise("globalRankFall", ref m_globalRankFall);
	}
}
