using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

// The leaderboards and rivals as the user taps through them from the home base (Player's LeaderboardTap), against the
// boards the server stand-in ranks by the medals of the players whose bases are in each region.
public class LeaderboardTests : GameRun
{
	// Bob, Carol and Alice have bases in the server's town, with the medals battles left them; Alice signs in again.
	void ThreePlayers()
	{
		EnterNewBase("bob", "Bob", 50.8264f, -0.1547f);
		EnterNewBase("carol", "Carol", 50.8264f, -0.1403f);
		EnterNewBase("alice", "Alice");
		m_server.SetMedals("BOB", 40);
		m_server.SetMedals("CAROL", 10);
		m_server.SetMedals("ALICE", 25);
	}

	static void Taps(bool leaderboard, bool rivals)
	{
		LeaderboardTap tap = new GameObject("LeaderboardTap").AddComponent<LeaderboardTap>();
		tap.m_leaderboard = leaderboard;
		tap.m_rivals = rivals;
		for (int frame = 0; frame < 10000 && tap != null; frame++)
		{
			PlayerLoop.Step();
		}
		Assert.True(tap == null);
	}

	// The labels of a list's shown rows.
	static string[] Rows(string screen, string grid, params string[] labels)
	{
		Transform rows = FEScreenManager.Instance().FindScreen(screen).transform.Find(grid);
		return rows.Cast<Transform>().Where(r => r.gameObject.activeSelf).Select(r => string.Join(" ", labels.Select(l => r.Find(l).GetComponent<UILabel>().text))
			+ (r.Find("CODE_PlayerMarker") != null && r.Find("CODE_PlayerMarker").gameObject.activeSelf ? " *" : string.Empty)).ToArray();
	}

	// From the world's players through the regions of the world, the country and the region to the city's players: each list
	// in medal order with Alice's own row marked.
	[Fact]
	public void TheBoardsListPlayersAndRegionsInMedalOrder()
	{
		ThreePlayers();
		Start("alice");
		RunUntil(InLocalBase);
		Assert.Equal("Brightwater", PlayerData.GetRegionData().GetCityLeaderboardName());
		Taps(true, false);
		// Back at the base, the server pushes her ranks on all her boards.
		RunUntil(() => InLocalBase() && PlayerLeaderboardCache.Instance().GetRank(eLeaderboardLevel.COUNTRY) == 1);
		Assert.Equal(new[] { "#1 Brightwater 75 *", "#2 Eastcliff 0", "#3 Downhurst 0" }, Rows("LeaderboardRegions", "Regions", "CODE_Rank", "CODE_NameLabel", "CODE_Points"));
		Assert.Equal(new[] { "#1 BOB 40", "#2 ALICE 25 *", "#3 CAROL 10" }, Rows("LeaderboardPlayers", "CODE_TopGrid", "CODE_Rank", "CODE_NameLabel", "CODE_Medals"));
		Assert.Equal("Brightwater", FEScreenManager.Instance().FindScreen("LeaderboardScreen").transform.Find("CODE_LeaderboardName").GetComponent<UILabel>().text);
	}

	// Alice destroys Bob's base, which leaves him shielded: her rivals list has him with the shield's button, and its tap
	// tells how long he is shielded instead of starting an attack.
	[Fact]
	public void AShieldedRivalIsListedAndCannotBeAttacked()
	{
		EnterNewBase("bob", "Bob", 50.8264f, -0.1547f);
		EnterNewBase("alice", "Alice");
		m_server.SetUnits("ALICE", "Tank", 3);
		Start("alice");
		RunUntil(InLocalBase);
		BattleTap attack = new GameObject("BattleTap").AddComponent<BattleTap>();
		attack.m_mode = "attack";
		attack.m_target = "Bob";
		for (int frame = 0; frame < 10000 && attack != null; frame++)
		{
			PlayerLoop.Step();
		}
		Taps(false, true);
		Assert.Equal(new[] { "BOB 1 0" }, Rows("RivalsList", "Rivals", "NameLabel", "CODE_BattlesWon", "CODE_BattlesLost"));
		Transform row = FEScreenManager.Instance().FindScreen("RivalsList").transform.Find("Rivals/0");
		Assert.Equal((true, false), (row.Find("ImmuneButton").gameObject.activeSelf, row.Find("AttackButton").gameObject.activeSelf));
		row.SendMessage("OnImmuneClicked");
		RunUntil(() => FEScreenManager.Instance().IsAtScreen("MessageDialog") && !FEScreenManager.Instance().IsTransitioning());
		Assert.True(InLocalBase());
	}
}
