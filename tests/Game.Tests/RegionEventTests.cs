extern alias server;
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

// The war of the server's events.json from the start: players whose bases are in its area join its two teams, a battle
// between them scores, the standings come in on the war's screen, and after its end the winners' rewards are collected
// through the results and the server's message is read (Player's EventTap).
public class RegionEventTests : GameRun
{
	// Ben joins first (team 0), Ann second (team 1); Ann, with three tanks, signs in again, is shown the new war and its
	// standings, and takes Ben's base: three stars of 10 points each.
	void AnnBeatsBen()
	{
		EnterNewBase("ben", "Ben", 50.8264f, -0.1349f);
		EnterNewBase("ann", "Ann", 50.8216f, -0.1385f);
		m_server.SetUnits("ANN", "Tank", 3);
		Start("ann");
		RunUntil(InLocalBase);
		Tap(War(true));
		Assert.Equal(1, PlayerData.GetRegionEventData().GetTeamIndex());
		Assert.Equal("The Battle of the East End", PlayerData.GetRegionEventData().GetMetaData().m_eventName);
		BattleTap battle = new GameObject("BattleTap").AddComponent<BattleTap>();
		battle.m_mode = "attack";
		battle.m_target = "Ben";
		Tap(battle);
	}

	static EventTap War(bool war)
	{
		EventTap tap = new GameObject("EventTap").AddComponent<EventTap>();
		tap.m_war = war;
		return tap;
	}

	static void Tap(MonoBehaviour tap)
	{
		for (int frame = 0; frame < 10000 && tap != null; frame++)
		{
			PlayerLoop.Step();
		}
		Assert.True(tap == null);
	}

	// A minute after the event's end, on the server's clock and the game's.
	void Ended()
	{
		Hashtable ev = (Hashtable)((ArrayList)MiniJSON.JsonDecode(File.ReadAllText(Path.Combine(ServerData(), "events.json"))))[0];
		server::GameServer.s_clockAhead = Convert.ToDouble(ev["end"]) + 60 - (DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds;
		ServerTime.Instance().SetServerTime(server::GameServer.Now());
	}

	static void Holds(int medals, int gems)
	{
		Assert.Equal((medals, gems), (PlayerData.GetMedals(), PlayerData.GetResourceInventory().GetGems()));
	}

	[Fact]
	public void AWarIsScoredByBattlesAndTheWinnersCollectTheirRewards()
	{
		AnnBeatsBen();
		// The standings fetched before the battle are kept for two minutes.
		for (int frame = 0; frame < 3600; frame++)
		{
			PlayerLoop.Step();
		}
		Tap(War(true));
		GetRegionEventDataLogic standings = PlayerLeaderboardCache.Instance().GetCachedEventLeaderboard();
		Assert.Equal((0, 30, 30), (standings.GetTeamScore(0), standings.GetTeamScore(1), standings.GetPlayerScore("ANN")));
		Assert.Equal(new[] { "ANN", "BEN" }, Array.ConvertAll(standings.GetScores(), s => s.m_playerID));
		int medals = PlayerData.GetMedals();
		int gems = PlayerData.GetResourceInventory().GetGems();
		Ended();
		Start("ann");
		RunUntil(() => FEScreenManager.Instance() != null && FEScreenManager.Instance().IsAtScreen("EventGlobalWarResults"));
		Assert.True(PlayerData.GetMessageData().IsMessagePending());
		Assert.StartsWith("Cliff Raiders won The Battle of the East End, 30 to 0.", PlayerData.GetMessageData().GetText());
		Tap(War(true));
		Holds(medals + 50, gems + 20);
		Assert.False(PlayerData.GetRegionEventData().IsInEvent());
		Start("ann");
		RunUntil(() => InLocalBase() && FEScreenManager.Instance().IsAtScreen("ViewBase"));
		Holds(medals + 50, gems + 20);
		Assert.False(PlayerData.GetMessageData().IsMessagePending());
		Assert.False(PlayerData.GetRegionEventData().IsInEvent());
	}

	// Once the war is over its quick match finds no one; a second claim of the rewards (a double tap on the results) is
	// refused by the server, and the game, signed in again, holds what was paid once.
	[Fact]
	public void AnEndedWarHasNoQuickMatchAndItsRewardsArePaidOnce()
	{
		AnnBeatsBen();
		m_server.SetUnits("ANN", "Tank", 1);
		Start("ann");
		RunUntil(() => InLocalBase() && FEScreenManager.Instance().IsAtScreen("ViewBase"));
		int medals = PlayerData.GetMedals();
		int gems = PlayerData.GetResourceInventory().GetGems();
		Ended();
		FEScreenManager screens = FEScreenManager.Instance();
		screens.FindScreen("ViewBase").SendMessage("OnEventButton");
		RunUntil(() => screens.IsAtScreen("EventGlobalWar") && !screens.IsTransitioning());
		screens.FindScreen("EventGlobalWar").SendMessage("OnRandomAttackButton");
		RunUntil(() => screens.IsAtScreen("MessageDialog") && !ServerTransactionController.Instance().IsBusy());
		Assert.Equal(1, PlayerData.GetTankInventory().GetTotalNumOfTanks());
		Start("ann");
		RunUntil(() => FEScreenManager.Instance() != null && FEScreenManager.Instance().IsAtScreen("EventGlobalWarResults") && !FEScreenManager.Instance().IsTransitioning());
		GameObject results = FEScreenManager.Instance().FindScreen("EventGlobalWarResults").gameObject;
		foreach (string state in new[] { "GemAward", "MedalAward" })
		{
			results.SendMessage("OnNextClicked");
			RunUntil(() => results.GetComponent<GOStateMachine>().transform.Find("States/" + state).gameObject.activeSelf);
		}
		results.SendMessage("OnNextClicked");
		results.SendMessage("OnNextClicked");
		RunUntil(() => PlayerData.GetMedals() == medals + 100);
		Tap(War(false));
		Holds(medals + 50, gems + 20);
		Assert.False(PlayerData.GetRegionEventData().IsInEvent());
	}
}
