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

// The program's start as Program.Main joins it, against the server stand-in run in-process on a free port:
// each test's device keeps its data in a folder of its own.
public abstract class GameRun : IDisposable
{
	protected readonly server::GameServer m_server;
	protected readonly string m_dir = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));

	// Without tutorial, new accounts get no tutorial steps and go from their creation to ChooseBase.
	protected GameRun(bool tutorial = false)
	{
		int port = FreePort();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port + "/");
		Environment.SetEnvironmentVariable("GAME_MAP_URL", "http://127.0.0.1:" + port + "/");
		Environment.SetEnvironmentVariable("GAME_REPLAY_URL", "http://127.0.0.1:" + port + "/replays/");
		m_server = new server::GameServer(port, ServerData(), false, tutorial);
		m_server.Start();
	}

	public void Dispose()
	{
		m_server.Stop();
		server::GameServer.s_clockAhead = 0;
		PlayerLoop.Reset();
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
		if (Directory.Exists(m_dir))
			Directory.Delete(m_dir, true);
	}

	protected static string ServerData([CallerFilePath] string here = "")
	{
		return Path.Combine(Path.GetDirectoryName(here), "..", "..", "stubs", "GameServer", "data");
	}

	protected static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	// One run of the program on a device whose data is in the named folder.
	protected void Start(string device)
	{
		PlayerLoop.Reset();
		// The boot flag and the map cache's folder outlive a start within one process.
		typeof(BootGame).GetField("g_gamebooted", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		typeof(MapSettings).GetField("m_osmMapPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, string.Empty);
		// So does the base's selected map object.
		typeof(BuildingMapObject).GetField("m_activeBuilding", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		ConstructionMapObject.activeConstruction = null;
		BaseMapObject.activeBase = null;
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(m_dir, device));
		GameHost.Register();
		GameHost.Boot();
	}

	protected static void RunUntil(Func<bool> done)
	{
		for (int frame = 0; frame < 2000 && !done(); frame++)
		{
			PlayerLoop.Step();
			Thread.Sleep(2);
		}
		Assert.True(done());
	}

	protected static void Tap(string button, string name, string password)
	{
		RunUntil(() => FEScreenManager.Instance() != null && FEScreenManager.Instance().IsAtScreen("LoginStartScreen") && !FEScreenManager.Instance().IsTransitioning());
		LoginStartScreen screen = FEScreenManager.Instance().FindScreenComponent<LoginStartScreen>("LoginStartScreen");
		screen.m_playerName = name;
		screen.m_password = password;
		screen.SendMessage(button);
	}

	protected static bool InChooseBase()
	{
		GameStateController game = GameStateController.Instance();
		return game != null && game.GetTargetState() == GameStateController.eState.ChooseBase && !game.IsStateSwitchInProgress();
	}

	protected void CreateAccount(string device, string name)
	{
		Start(device);
		Tap("OnCreateAccountClicked", name, "Secret");
		RunUntil(InChooseBase);
	}

	protected static bool InLocalBase()
	{
		GameStateController game = GameStateController.Instance();
		return game != null && game.GetTargetState() == GameStateController.eState.LocalBase && !game.IsStateSwitchInProgress();
	}

	// A new account whose user picks a spot on ChooseBaseLocation (Player's `base LAT LON` tap), by default in the
	// server's town between Church Street, Western Road, Ferry Road and High Street, and is in the created base.
	protected void EnterNewBase(string device, string name, float latitude = 50.8216f, float longitude = -0.1475f)
	{
		CreateAccount(device, name);
		ChooseSpot(latitude, longitude);
		RunUntil(InLocalBase);
	}

	protected static BaseTap ChooseSpot(float latitude, float longitude)
	{
		BaseTap tap = new GameObject("BaseTap").AddComponent<BaseTap>();
		tap.m_latitude = latitude;
		tap.m_longitude = longitude;
		return tap;
	}

	// Time passes: the server's clock goes on, and the game's follows it.
	protected static void Later(double seconds)
	{
		server::GameServer.s_clockAhead += seconds;
		ServerTime.Instance().SetServerTime(server::GameServer.Now());
		PlayerLoop.Step();
		RunUntil(Idle);
	}

	protected static bool Idle()
	{
		return !ServerTransactionController.Instance().IsBusy() && !FEScreenManager.Instance().IsTransitioning() && !GameStateController.Instance().IsStateSwitchInProgress();
	}
}
