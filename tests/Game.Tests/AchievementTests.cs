/*
 * Each test enters a new base through GameRun, then sends the messages a user's taps would. Before
 * and after each one it waits with RunUntil until nothing is busy and the expected screen is on
 * top, so no message reaches a screen that is still coming up. Rows opens the achievements list
 * from the base. Shown folds a row's title, progress and claim button into one string for the
 * asserts. Resources checks gems and medals in one assert.
 */
extern alias server;
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

// Achievements raised by the base's actions and claimed on their screen, against the server stand-in.
public class AchievementTests : GameRun
{
	/// <summary>
	/// An empty button path sends the message to the screen itself. The screen's transform is
	/// returned so the caller can read labels on it afterwards, as the reward count is read below.
	/// </summary>
	private static Transform Tap(string screen, string button, string message = "OnClick")
	{
		RunUntil(() => Idle() && FEScreenManager.Instance().IsAtScreen(screen));
		Transform at = FEScreenManager.Instance().FindScreen(screen).transform;
		(button.Length > 0 ? at.Find(button) : at).SendMessage(message);
		RunUntil(Idle);
		return at;
	}

	private static void Click(Component mapObject)
	{
		RunUntil(() => Idle() && FEScreenManager.Instance().IsAtScreen("ViewBase"));
		mapObject.SendMessage("OnClick");
		RunUntil(Idle);
	}

	private static Transform[] Rows()
	{
		// The tap returns the base screen's transform; the achievements screen is found by path
		// from its parent.
		Transform list = Tap("ViewBase", "", "OnAchievementsClicked").parent.Find("AchievementsScreen/List");
		// The list is looked up before that screen is on top, so this waits for it before the rows
		// are read.
		RunUntil(() => Idle() && FEScreenManager.Instance().IsAtScreen("AchievementsScreen"));
		// Inactive rows stay in the list and are left out here.
		return list.Cast<Transform>().Where(row => row.gameObject.activeSelf).ToArray();
	}

	private static string Shown(Transform row)
	{
		// A claimable first level reads, for example, "TEXT_Achievement_buildXUnits_Title 1 / 1
		// claim".
		return row.Find("CODE_AchievementNameLabel").GetComponent<UILabel>().text + " " + row.Find("CODE_ProgressLabel").GetComponent<UILabel>().text
			+ (row.Find("ClaimStates/Claim").gameObject.activeSelf ? " claim" : "");
	}

	private static void Resources(int gems, int medals)
	{
		Assert.Equal((gems, medals), (PlayerData.GetResourceInventory().GetGems(), PlayerData.GetMedals()));
	}

	// The client's repeat of a claim is refused, and the game reloads what the server holds.
	private static void Refused(AchievementType type, int level)
	{
		ClaimAchievementLogic claim = new ClaimAchievementLogic(type, level);
		claim.Submit();
		RunUntil(claim.IsFinished);
		Assert.False(claim.HasSucceded());
		RunUntil(Idle);
	}

	[Fact]
	public void TanksTrainedInANewFactoryReachALevelThatIsClaimedOnce()
	{
		EnterNewBase("phone", "Ada");
		Tap("ViewBase", "", "OnShopClicked");
		Tap("ShopTopLevel", "MilitaryButton");
		Tap("ShopMilitary", "TankFactory");
		Tap("ConfirmBuilding", "", "OnConfirmClicked");
		// A minute lets the factory finish; the unit notices it may bring are closed one by one.
		Later(60);
		while (FEScreenManager.Instance().IsAtScreen("UnitUnlock"))
		{
			Tap("UnitUnlock", "", "OnNextClicked");
		}
		Click(BuildingsController.Instance().GetBuildingWithInstanceID(PlayerData.GetBuildingInventory().m_tankFactories[0].ID));
		Tap("ViewBase", "", "OnBuildingActionButton");
		Tap("TankFactory", "UnitSelection/0");
		Tap("TankFactory", "UnitSelection/0");
		Tap("TankFactory", "", "OnBuild");
		Tap("TankFactory", "", "OnBackButton");
		// Two minutes for the two queued tanks; the next click on the factory collects them.
		Later(120);
		Click(BuildingsController.Instance().GetBuildingWithInstanceID(PlayerData.GetBuildingInventory().m_tankFactories[0].ID));
		// Two units built reach the first level (one unit) of its three; the base's button says there is one to claim.
		Assert.Equal(1, PlayerData.GetAchievements().GetUnlockedLevels(AchievementType.buildXUnits));
		Assert.True(FEScreenManager.Instance().FindScreen("ViewBase").transform.Find("NewAchievementsButton").gameObject.activeSelf);
		Transform row = Rows()[0];
		Assert.Equal("TEXT_Achievement_buildXUnits_Title 1 / 1 claim", Shown(row));
		row.SendMessage("OnClaimClicked");
		// Claiming opens the unlock screen, whose reward count of 10 matches the medals checked
		// below.
		Assert.Equal("10", Tap("AchievementUnlock", "", "OnNextClicked").Find("CODE_RewardCount").GetComponent<UILabel>().text);
		RunUntil(() => Idle() && FEScreenManager.Instance().IsAtScreen("AchievementsScreen"));
		Assert.Equal("1 / 65", FEScreenManager.Instance().FindScreen("AchievementsScreen").transform.Find("CODE_AchievementCount").GetComponent<UILabel>().text);
		Resources(500 + 5, 10);
		// The refused repeat leaves the claim, the progress of 2 and the gems and medals as they
		// were.
		Refused(AchievementType.buildXUnits, 0);
		Assert.True(PlayerData.GetAchievements().IsClaimed(AchievementId.buildXUnits_0));
		Assert.Equal(2, PlayerData.GetAchievements().GetProgress(AchievementType.buildXUnits));
		Resources(500 + 5, 10);
	}

	[Fact]
	public void ALevelNotReachedIsNotClaimed()
	{
		EnterNewBase("phone", "Bea");
		foreach (Transform row in Rows())
		{
			Assert.DoesNotContain("claim", Shown(row));
			// Every claim button is tapped although none has a level reached; the screen must stay
			// up with no server transaction pending.
			row.SendMessage("OnClaimClicked");
		}
		Assert.True(FEScreenManager.Instance().IsAtScreen("AchievementsScreen") && !ServerTransactionController.Instance().IsBusy());
		Refused(AchievementType.buildXUnits, 0);
		Assert.False(PlayerData.GetAchievements().IsClaimed(AchievementId.buildXUnits_0));
		// The new base's 500 gems and no medals.
		Resources(500, 0);
		// Building each turret has one level of the three a type can hold; raising the base has three.
		Assert.False(GameParams.Instance().m_achievementParams.IsMultiLevelAchievement(AchievementType.buildEachTurret));
		Assert.True(GameParams.Instance().m_achievementParams.IsMultiLevelAchievement(AchievementType.upgradeBaseToLevelX));
	}
}
