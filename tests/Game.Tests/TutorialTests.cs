using System.Collections;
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

	// The intro's battle is won against the server's first bot, the lesson after it saves the player in the base's phase, and
	// a second start goes to the base and on to the next lesson that applies (the turret; no damage to repair, no salvage), which
	// the user's presses build.
	[Fact]
	public void ANewAccountPlaysTheFirstLessonsAndResumesAtTheSavedStep()
	{
		Start("device");
		Tap("OnCreateAccountClicked", "Tutee", "Secret");
		RunUntil(() => FEScreenManager.Instance().IsAtScreen("TutorialIntro") && "Intro".Equals(Steps()["CurrentPhase"]));
		Assert.Equal(GameStateController.eState.Tutorial, GameStateController.Instance().GetTargetState());
		new GameObject("TutorialTap").AddComponent<TutorialTap>();
		Until(() => Showing("TEXT_Tutorial_Revenge_Intro1"));
		Until(() => FEScreenManager.Instance().IsAtScreen("AttackBaseResults") && BattleController.Instance().IsBaseDestroyed());
		Until(InLocalBase);
		Assert.Equal(("Base", 2), (Steps()["CurrentPhase"], System.Convert.ToInt32(Steps()["CurrentLesson"])));

		Start("device");
		RunUntil(InLocalBase);
		Assert.Equal("Base", Steps()["CurrentPhase"]);
		Until(() => Showing("TEXT_Tutorial_Turret_Intro1"));
		Start("device");
		RunUntil(InLocalBase);
		Assert.Equal(4, System.Convert.ToInt32(Steps()["CurrentLesson"]));
		// The turret bought in the shop the arrow points at, placed, and finished from its menu.
		new GameObject("TutorialTap").AddComponent<TutorialTap>();
		Until(() => PlayerData.GetBuildingInventory().m_antiTankTowers.Count == 1);
	}
}
