using System;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

// Boot and sign-in, from the start.
public class StartTests : GameRun
{
	[Fact]
	public void ANewAccountSignsInWithTheParameterFilesAndGoesToChooseBase()
	{
		CreateAccount("phone", "Alice");
		Assert.Equal("ALICE", PlayerData.GetPlayerID());
		Assert.NotEmpty(TankStore.Instance().GetAllDefinitions());
		Assert.NotEmpty(GameParams.Instance().m_baseParams.m_params);
		Assert.NotEqual(-1, GameData.Instance().GetBuildingsVersion());
		Assert.True(FEScreenManager.Instance().IsAtScreen("WelcomeChooseLocation"));
	}

	[Fact]
	public void TheNextStartSignsInByItselfWithTheCachedParameterFiles()
	{
		CreateAccount("phone", "Bob");
		int version = GameData.Instance().GetTanksVersion();
		Start("phone");
		RunUntil(() => GameData.Instance() != null && GameData.Instance().IsReady());
		Assert.Equal(version, GameData.Instance().GetTanksVersion());
		int files = 0;
		// Counts the replies that deliver the five parameter files; a count of zero shows that
		// sign-in used the cached copies.
		foreach (string id in new string[] { "setTankDefinitions", "setBuildingDefinitions", "setGameParams", "setSegmentParams", "setGameTweaks" })
		{
			ServerTransactionController.Instance().RegisterResponse(id, (json, sent, received, type) => files++);
		}
		RunUntil(InChooseBase);
		Assert.Equal("BOB", PlayerData.GetPlayerID());
		Assert.Equal(0, files);
		Assert.NotEmpty(TankStore.Instance().GetAllDefinitions());
	}

	[Fact]
	public void AWrongPasswordIsRefusedAndSaidSo()
	{
		CreateAccount("phone", "Carol");
		// A different device name, so the sign-in is entered by hand for an account created
		// elsewhere.
		Start("tablet");
		Tap("OnLoginClicked", "Carol", "Wrong");
		RunUntil(() => FEScreenManager.Instance().IsAtScreen("MessageDialog"));
		Assert.Equal(GameStateController.eState.Login, GameStateController.Instance().GetTargetState());
		// A refused login leaves the player token empty.
		Assert.Equal(string.Empty, PlayerData.GetPlayerToken());
	}

	[Fact]
	public void WithNoServerTheConnectivityStateSaysSo()
	{
		// A free local port with nothing listening makes every request fail to connect.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + FreePort() + "/");
		Start("phone");
		RunUntil(() => ServerController.Instance() != null && ServerController.Instance().GetState() == ServerController.eConnectivityState.NOT_CONNECTED);
	}
}
