extern alias server;

using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

// Attacks from the home base as the user taps them (Player's BattleTap): the target's screen, the battle fought frame by frame
// with the units sent from a spawn point, and the result settled by the server stand-in.
public class BattleTests : GameRun
{
	// Bob's new base stands 250 m and more from Alice's; Alice has units of a type in the server's store, as built and
	// collected ones leave them, and signs in again to have them.
	void AliceWithUnits(string type, int units, bool bob = true)
	{
		if (bob)
		{
			EnterNewBase("bob", "Bob", 50.8264f, -0.1547f);
		}
		EnterNewBase("alice", "Alice");
		m_server.SetUnits("ALICE", type, units);
		Start("alice");
		RunUntil(InLocalBase);
	}

	// Taps until the tap is done, back at the base or at a screen it leaves the user on.
	static void Attack(string mode, string target = "", bool retreat = false)
	{
		BattleTap tap = new GameObject("BattleTap").AddComponent<BattleTap>();
		tap.m_mode = mode;
		tap.m_target = target;
		tap.m_retreat = retreat;
		for (int frame = 0; frame < 10000 && tap != null; frame++)
		{
			PlayerLoop.Step();
		}
		Assert.True(tap == null);
	}

	static BattleController Battle()
	{
		return BattleController.Instance();
	}

	static int AttackersLeft()
	{
		return TeamObject.GetInstances().Count(t => t.m_isAttacker && !t.IsDead());
	}

	static void Holds(int oil, int metal, int medals, int units)
	{
		Assert.Equal((oil, metal, medals, units), (PlayerData.GetResourceInventory().GetOil(), PlayerData.GetResourceInventory().GetMetal(), PlayerData.GetMedals(), PlayerData.GetTankInventory().GetTotalNumOfTanks()));
	}

	// Three tanks destroy Bob's undefended base: the loot on offer (a fifth of what it holds), all medals and three stars.
	[Fact]
	public void ABaseIsAttackedAndTheResultSettledOnBothPlayers()
	{
		AliceWithUnits("Tank", 3);
		Attack("attack", "Bob");
		Assert.True(Battle().IsBaseDestroyed());
		Assert.Equal(3, BattleRewardsController.Instance().GetStars());
		Assert.Equal(3, (int)Battle().GetUsedTanks().Values.Single());
		Assert.True(InLocalBase());
		Holds(1500 + 300, 1500 + 300, 25, 0);
		Start("bob");
		RunUntil(() => InLocalBase() && FEScreenManager.Instance().IsAtScreen("YouHaveBeenAttackedV2"));
		Assert.True(PlayerData.GetBaseData().IsDamaged());
		Assert.All(PlayerData.GetBuildingInventory().m_buildings, b => Assert.True(b.IsDamaged()));
		Assert.Equal((300, "ALICE"), (PlayerData.GetBattleData().GetTotalLostOil(), PlayerData.GetBattleData().GetQuickRevengePlayerID()));
	}

	// Bob's base is beaten while he is at it: back in the foreground, the game asks the server and reloads the home base
	// with the damage.
	[Fact]
	public void ABaseAttackedWhileItsOwnerIsAwayIsReloadedOnResume()
	{
		EnterNewBase("bob", "Bob");
		m_server.SetDamaged("BOB");
		GameStateController.Instance().SendMessage("OnApplicationPause", false);
		RunUntil(() => GameStateController.Instance().IsStateSwitchInProgress());
		RunUntil(InLocalBase);
		Assert.True(PlayerData.GetBaseData().IsDamaged());
		Assert.All(BuildingsController.Instance().m_buildings, b => Assert.True(b.GetBuildingInstance().IsDamaged()));
	}

	// Two air units are called in with presses held on Bob's base: once the confirm marker's clip has run, the bomber flies
	// over and its bombs damage the base's buildings; each strike is a unit spent.
	[Fact]
	public void AnAirstrikeIsCalledInAndItsBombsDamageTheBase()
	{
		AliceWithUnits("Air", 2);
		BattleTap tap = new GameObject("BattleTap").AddComponent<BattleTap>();
		tap.m_mode = "attack";
		tap.m_target = "Bob";
		// The battle ends once both strikes are over, well before its time limit.
		RunUntil(() => Battle() != null && Battle().HasSpentAnyAttackers() && Battle().IsBattleFinished());
		Assert.Contains(Object.FindObjectsOfType(typeof(Health)).Cast<Health>(), h => h.gameObject.layer == LayerManager.g_defenderLayer && h.GetHealth() < h.GetStartHealth());
		Assert.Equal("AIR_LV0", Battle().GetUsedTanks().Keys.Single().ID);
	}

	// The server finds Bob, the only player who may be attacked; one tank alone takes the base but not the rest before the
	// battle's two minutes run out.
	[Fact]
	public void AQuickMatchIsFoughtUntilTheTimeRunsOut()
	{
		// The spawn points left are drawn by the hour (AttackEnemyBaseScreen.OnAIBuilt): the match is fought in an hour
		// (2026-12-14 04:10 UTC) whose nearest point sends the tank along a road that passes no building on its way.
		server::GameServer.s_clockAhead = 1797221400 - (System.DateTime.UtcNow - System.DateTime.UnixEpoch).TotalSeconds;
		AliceWithUnits("Tank", 1);
		Attack("quickmatch");
		Assert.Equal("BOB", Battle().m_defenderName);
		Assert.True(Battle().IsBaseDestroyed());
		Assert.Equal(1, BattleRewardsController.Instance().GetStars());
		Holds(1500 + 100, 1500 + 100, 25, 0);
	}

	// The pub down the road is held by garrisons of units drawn from the day's seed, which beat Alice's three tanks; the battle
	// is fought and ended on the client, and the server counts the units spent.
	[Fact]
	public void APlaceIsAttackedAndItsDefendersFight()
	{
		AliceWithUnits("Tank", 3, false);
		Attack("poi", "The Anchor");
		Assert.True(FEScreenManager.Instance().IsAtScreen("AttackPoiResults"));
		Assert.Equal("The Anchor", Battle().m_poi.name);
		Assert.NotEmpty(GarrisonInGame.GetInstances());
		Assert.True(UnitsContainer.Instance().GetNumUnits() > 3);
		Assert.Equal(0, AttackersLeft());
		Start("alice");
		RunUntil(InLocalBase);
		Holds(1500, 1500, 0, 0);
	}

	// Leaving before a unit is sent cancels the battle: nothing is spent and the target is let go.
	[Fact]
	public void ABattleLeftBeforeAUnitIsSentIsCancelled()
	{
		AliceWithUnits("Tank", 2);
		Attack("attack", "Bob", true);
		Assert.True(InLocalBase());
		Assert.False(Battle().HasSpentAnyAttackers());
		Holds(1500, 1500, 0, 2);
		Start("alice");
		RunUntil(InLocalBase);
		Holds(1500, 1500, 0, 2);
	}

	// Alice, past the tutorial, calls in one air unit, which does not take Bob's base: the results' defeat view brings the
	// tutorial's first-loss hint, which the tutorial's tap reads while the battle's tap waits, and its step is saved.
	[Fact]
	public void AFirstLostBattleAfterTheTutorialBringsItsHint()
	{
		AliceWithUnits("Air", 1);
		SetTutorialStepLogic finished = new SetTutorialStepLogic(new System.Collections.Hashtable { { "TutorialVersion", 1 }, { "CurrentLesson", 1000 },
			{ "TutorialFinished", 1 }, { "Contextual_Leaderboard", 1 } });
		finished.Submit();
		RunUntil(finished.IsFinished);
		Start("alice");
		RunUntil(InLocalBase);
		new GameObject("TutorialTap").AddComponent<TutorialTap>();
		Attack("attack", "Bob");
		Assert.False(Battle().IsBaseDestroyed());
		Assert.Equal(1, PlayerData.GetBaseData().GetTutorialSteps()["Contextual_FirstLoss"]);
	}

	// With no units the attack is refused on the device before anything is asked of the server.
	[Fact]
	public void AnAttackWithoutUnitsIsRefused()
	{
		EnterNewBase("alice", "Alice");
		Attack("attack", "Bob");
		Assert.True(FEScreenManager.Instance().IsAtScreen("MessageDialog"));
		Assert.Equal(GameStateController.eState.LocalBase, GameStateController.Instance().GetTargetState());
		Assert.True(Battle().IsBattleFinished());
	}
}
