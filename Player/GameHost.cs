// The start's part of the built game: the prefabs and scenes the game loads by name, each made of the real components the code looks for there, and the boot object.
using System;
using UnityEngine;

public static partial class GameHost
{
	public static void Register()
	{
		// GameData reads the parameter files into the stores when it starts, so they sit beside it.
		PlayerLoop.RegisterPrefab("Prefabs/GameManagement", Prefab("GameManagement", typeof(ServerController), typeof(ServerTransactionController), typeof(GameStateController), typeof(TimeSequencer), typeof(TutorialController)));
		PlayerLoop.RegisterPrefab("Prefabs/GameData", Prefab("GameData", typeof(TankStore), typeof(BuildingStore), typeof(GameParams), typeof(SegmentParams), typeof(GameTweaks), typeof(GameData)));
		PlayerLoop.RegisterPrefab("Prefabs/PlayerData", Prefab("PlayerData", typeof(PlayerData)));
		RegisterAudio();
		RegisterReplays();
		RegisterBase();
		RegisterActions();
		RegisterBattle();
		PlayerLoop.RegisterScene("Frontend", BuildFrontend);
		PlayerLoop.RegisterScene("R2Map", BuildMap);
	}

	// The boot object, and beside it the start's log of what the game has reached.
	public static void Boot()
	{
		new GameObject("BootGame").AddComponent<BootGame>();
		new GameObject("StartLog").AddComponent<StartLog>();
	}

	static GameObject Prefab(string name, params Type[] components)
	{
		GameObject prefab = PlayerLoop.CreatePrefab(name);
		foreach (Type type in components)
		{
			prefab.AddComponent(type);
		}
		return prefab;
	}

	// The screens are put together under the inactive root, so that they all wake when it is activated.
	static void BuildFrontend()
	{
		GameObject root = new GameObject("Frontend");
		root.SetActive(false);
		root.AddComponent<FEScreenManager>().m_initialScreen = "BootScreen";
		root.AddComponent<FEScreenManagerInput>();
		Screen(root, "BootScreen", typeof(BootScreen));
		Screen(root, "LoginStartScreen", typeof(LoginStartScreen));
		Screen(root, "CreateLoginScreen");
		Screen(root, "MessageDialog", typeof(MessageDialog));
		Screen(root, "LoadingTips");
		Screen(root, "Loading_01");
		Screen(root, "Loading_02");
		Screen(root, "Loading_03");
		Screen(root, "WelcomeChooseLocation", typeof(WelcomeChooseLocation));
		// ChooseBaseScreen finds these children when it wakes.
		GameObject chooseBase = Screen(root, "ChooseBaseLocation", typeof(ChooseBaseScreen));
		Child(chooseBase, "Title").AddComponent<UILabel>();
		foreach (string name in new string[] { "GpsButton", "ClickPrompt", "YesNoPrompt", "UpdatingCogs" })
		{
			Child(chooseBase, name);
		}
		ReplayScreens(root);
		BaseScreens(root);
		ActionScreens(root);
		ShopScreens(root);
		NoticeScreens(root);
		AchievementScreens(root);
		BattleScreens(root);
		EventScreens(root);
		LeaderboardScreens(root);
		TutorialScreens(root);
		root.SetActive(true);
	}

	// The R2Map scene: the world map (GameHost.Map.cs).
	static void BuildMap()
	{
		BuildWorldMap();
		BaseObjects(MapController.Instance().gameObject);
		BattleMap(MapController.Instance().gameObject);
		ReplayMap();
	}

	static GameObject Screen(GameObject root, string name, params Type[] scripts)
	{
		GameObject screen = Child(root, name);
		screen.AddComponent<FEScreen>();
		foreach (Type type in scripts)
		{
			screen.AddComponent(type);
		}
		return screen;
	}

	// Buttons ("Screen/Path=Handler") that send their screen's handler when clicked, on the screens the start has.
	static void Buttons(GameObject root, params string[] buttons)
	{
		foreach (string button in buttons)
		{
			string[] path = button.Split('=', '/');
			if (root.transform.Find(path[0]) != null)
			{
				UIButtonMessage message = At(root, button.Split('=')[0]).AddComponent<UIButtonMessage>();
				message.target = root.transform.Find(path[0]).gameObject;
				message.functionName = path[path.Length - 1];
			}
		}
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}
}
