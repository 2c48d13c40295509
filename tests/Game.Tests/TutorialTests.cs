using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

// A new account of the server stand-in's with its tutorial: the lessons run from the intro and its first battle, the user
// tapping their messages and what they point at (Player's TutorialTap), and each step saved on the server.
public class TutorialTests : GameRun
{
	public TutorialTests()
		: base(true)
	{
	}

	static Hashtable Steps()
	{
		return PlayerData.GetBaseData().GetTutorialSteps();
	}

	static void Until(System.Func<bool> done)
	{
		for (int frame = 0; frame < 20000 && !done(); frame++)
		{
			PlayerLoop.Step();
			System.Threading.Thread.Sleep(ServerTransactionController.Instance().IsBusy() ? 2 : 0);
		}
		Assert.True(done());
	}

	static bool Showing(string text)
	{
		FEScreenManager screens = FEScreenManager.Instance();
		if (!screens.IsAtScreen("TutorialOverlay") || screens.IsTransitioning())
		{
			return false;
		}
		return System.Array.Exists(screens.FindScreen("TutorialOverlay").GetComponentsInChildren<UILabel>(true), l => l.gameObject.activeInHierarchy && l.text == text);
	}

	static int Lesson()
	{
		return System.Convert.ToInt32(Steps()["CurrentLesson"]);
	}

	// The intro's battle is won against the server's first bot, the lesson after it saves the player in the base's phase, and
	// a second start goes to the base and on to the next lesson that applies (the turret; no damage to repair, no salvage).
	// From there the user's presses play the lessons at the tutorial's base: the turret, the tanks, the first quick match, the
	// oil collected from the filled farm, the third garrison, more tanks and the rivals' battle; a start at the base's
	// placement resumes there, and the base created at the chosen place gets its tank factory, oil farm and oil silo up to
	// the epilogue, after which a start goes to the base with no lesson but the contextual hints.
	[Fact]
	public void ANewAccountPlaysTheTutorialToItsEpilogueResumingAtTheSavedSteps()
	{
		Start("device");
		Tap("OnCreateAccountClicked", "Tutee", "Secret");
		RunUntil(() => FEScreenManager.Instance().IsAtScreen("TutorialIntro") && "Intro".Equals(Steps()["CurrentPhase"]));
		Assert.Equal(GameStateController.eState.Tutorial, GameStateController.Instance().GetTargetState());
		new GameObject("TutorialTap").AddComponent<TutorialTap>();
		Until(() => Showing("TEXT_Tutorial_Revenge_Intro1"));
		Until(() => FEScreenManager.Instance().IsAtScreen("AttackBaseResults") && BattleController.Instance().IsBaseDestroyed());
		Until(InLocalBase);
		Assert.Equal(("Base", 2), (Steps()["CurrentPhase"], Lesson()));

		Start("device");
		RunUntil(InLocalBase);
		Assert.Equal("Base", Steps()["CurrentPhase"]);
		Until(() => Showing("TEXT_Tutorial_Turret_Intro1"));
		Start("device");
		RunUntil(InLocalBase);
		Assert.Equal(4, Lesson());
		new GameObject("TutorialTap").AddComponent<TutorialTap>();
		Until(() => Lesson() == 9);
		Assert.True(PlayerData.GetResourceInventory().GetOil() >= 27000);
		Until(() => Lesson() == 11);
		Assert.Equal(3, PlayerData.GetBuildingInventory().m_buildings.FindAll(b => b.m_type == eBuildingType.GARRISON).Count);
		Until(() => InChooseBase() && FEScreenManager.Instance().IsAtScreen("WelcomeChooseLocation"));

		Start("device");
		RunUntil(() => InChooseBase() && FEScreenManager.Instance().IsAtScreen("WelcomeChooseLocation"));
		Assert.Equal(("ChooseBase", 13), (Steps()["CurrentPhase"], Lesson()));
		new GameObject("TutorialTap").AddComponent<TutorialTap>();
		ChooseSpot(50.8216f, -0.1475f);
		Until(() => Lesson() == 1000 && Steps()["TutorialFinished"] != null);
		Assert.Equal(50.8216f, PlayerData.GetBaseData().GetLocationCoords().Latitude, 0.001f);
		// The silo, left building, is finished in its time.
		Later(60);
		Assert.Equal(new[] { "FARM_OIL_LV0", "SILO_OIL_LV0", "TANK_FACTORY_LV0" }, PlayerData.GetBuildingInventory().m_buildings.ConvertAll(b => b.m_defID).OrderBy(id => id));

		Start("device");
		RunUntil(InLocalBase);
		Assert.True(TutorialController.Instance().IsFinished());
		Assert.Equal(1000, Lesson());
		// The ready-made base's rival went with it; then the leaderboard hint is read (its arrows press the attack menu and the
		// map button), back to the base, before the leaderboards' tap given beside it walks them.
		Assert.Empty(PlayerData.GetBattleData().GetRivals());
		new GameObject("TutorialTap").AddComponent<TutorialTap>();
		LeaderboardTap leaderboard = new GameObject("LeaderboardTap").AddComponent<LeaderboardTap>();
		leaderboard.m_leaderboard = true;
		Until(() => Steps()["Contextual_Leaderboard"] != null && leaderboard == null && InLocalBase() && FEScreenManager.Instance().IsAtScreen("ViewBase"));
	}
}
