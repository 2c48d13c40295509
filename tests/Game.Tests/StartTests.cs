extern alias server;

using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

// The program's start as Program.Main joins it, signing in to the server stand-in run in-process on a free port.
public class StartTests : IDisposable
{
	readonly server::GameServer m_server;
	readonly string m_dir = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));

	public StartTests()
	{
		int port = FreePort();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port + "/");
		m_server = new server::GameServer(port, ServerData(), false);
		m_server.Start();
	}

	public void Dispose()
	{
		m_server.Stop();
		PlayerLoop.Reset();
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
		Directory.Delete(m_dir, true);
	}

	static string ServerData([CallerFilePath] string here = "")
	{
		return Path.Combine(Path.GetDirectoryName(here), "..", "..", "stubs", "GameServer", "data");
	}

	static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	// One run of the program on a device whose data is in the named folder.
	void Start(string device)
	{
		PlayerLoop.Reset();
		// The boot flag outlives a start within one process.
		typeof(BootGame).GetField("g_gamebooted", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(m_dir, device));
		GameHost.Register();
		GameHost.Boot();
	}

	static void RunUntil(Func<bool> done)
	{
		for (int frame = 0; frame < 2000 && !done(); frame++)
		{
			PlayerLoop.Step();
			Thread.Sleep(2);
		}
		Assert.True(done());
	}

	static void Tap(string button, string name, string password)
	{
		RunUntil(() => FEScreenManager.Instance() != null && FEScreenManager.Instance().IsAtScreen("LoginStartScreen") && !FEScreenManager.Instance().IsTransitioning());
		LoginStartScreen screen = FEScreenManager.Instance().FindScreenComponent<LoginStartScreen>("LoginStartScreen");
		screen.m_playerName = name;
		screen.m_password = password;
		screen.SendMessage(button);
	}

	static bool InChooseBase()
	{
		GameStateController game = GameStateController.Instance();
		return game != null && game.GetTargetState() == GameStateController.eState.ChooseBase && !game.IsStateSwitchInProgress();
	}

	void CreateAccount(string device, string name)
	{
		Start(device);
		Tap("OnCreateAccountClicked", name, "Secret");
		RunUntil(InChooseBase);
	}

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
		Start("tablet");
		Tap("OnLoginClicked", "Carol", "Wrong");
		RunUntil(() => FEScreenManager.Instance().IsAtScreen("MessageDialog"));
		Assert.Equal(GameStateController.eState.Login, GameStateController.Instance().GetTargetState());
		Assert.Equal(string.Empty, PlayerData.GetPlayerToken());
	}

	[Fact]
	public void WithNoServerTheConnectivityStateSaysSo()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + FreePort() + "/");
		Start("phone");
		RunUntil(() => ServerController.Instance() != null && ServerController.Instance().GetState() == ServerController.eConnectivityState.NOT_CONNECTED);
	}
}
