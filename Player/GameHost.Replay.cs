// The start's part for replays: the replay manager beside the game manager, the replay screen and the battle HUD with the
// children they look up when they wake, and the replay's log in the map scene.
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class GameHost
{
	// ReplayManager finds its AmazonS3 on its own object, and must be up before BattleController
	// registers its ReplayableObject, so it goes in with the game manager at boot.
	static void RegisterReplays()
	{
		GameObject manager = Resources.Load("Prefabs/GameManagement") as GameObject;
		manager.AddComponent<AmazonS3>();
		manager.AddComponent<ReplayManager>();
		PlayerLoop.RegisterPrefab("Effects/DragPathRenderer", Prefab("DragPathRenderer", typeof(MeshFilter), typeof(MeshRenderer), typeof(BatchLineRenderer)));
	}

	static void ReplayScreens(GameObject root)
	{
		GameObject replay = Screen(root, "ReplayScreen", typeof(GOStateMachine), typeof(ReplayAttackScreen));
		ReplayLabels(replay, "CODE_PlayerName", "CODE_AttackDate", "CODE_OilLabel", "CODE_MetalLabel");
		Child(replay, "Flag").AddComponent<PlayerFlag>();
		ReplayLabels(Child(replay, "CODE_MedalsWon"), "CODE_MedalLabel");
		ReplayLabels(Child(replay, "CODE_MedalsLost"), "CODE_MedalLabel");
		if (Object.FindObjectOfType<BattleHUDController>() == null)
		{
			ReplayBattleHud();
		}
	}

	// The HUD the battle screens take under them at their transition; it hides itself when it wakes.
	static void ReplayBattleHud()
	{
		GameObject hud = new GameObject("BattleHUD");
		hud.SetActive(false);
		GameObject messages = Child(hud, "Messages");
		foreach (string name in new string[] { "CODE_PrimaryMessage", "CODE_SecondaryMessage", "CODE_NegativeMessage" })
		{
			GameObject message = Child(messages, name);
			message.AddComponent<Animation>();
			ReplayLabels(message, "Label");
			message.AddComponent<HUDMessage>();
		}
		GameObject stars = Child(messages, "StarWon");
		stars.AddComponent<Animation>();
		ReplayLabels(stars, "CODE_StarMessage");
		foreach (string name in new string[] { "StarFull1", "StarFull2", "StarFull3" })
		{
			Child(stars, name);
		}
		stars.AddComponent<HUDStarWonMessage>();
		messages.AddComponent<BattleHUDMessages>();
		GameObject resources = Child(hud, "Resources");
		foreach (string name in new string[] { "CODE_OilBar", "CODE_MetalBar", "CODE_MedalBar" })
		{
			GameObject bar = Child(resources, name);
			bar.AddComponent<UISlider>();
			bar.AddComponent<UILabel>();
			bar.AddComponent<UILabelNumberTicker>();
		}
		ReplayLabels(resources, "CODE_NegMedalsLabel", "CODE_PlayerName", "CODE_Location");
		resources.AddComponent<BattleHUDResources>();
		GameObject powerups = Child(hud, "Powerups");
		for (int i = 0; i < 3; i++)
		{
			GameObject slot = Child(powerups, "Powerup_" + i);
			slot.AddComponent<Animation>();
			Child(slot, "Frame").AddComponent<UISprite>();
		}
		powerups.AddComponent<BattleHUDPowerups>();
		hud.AddComponent<BattleHUDController>();
		hud.SetActive(true);
	}

	// The battle's controllers, which the Replay state's base building and battle call on, come with the
	// battle's part of the map (BattleMap).
	static void ReplayMap()
	{
		new GameObject("ReplayLog").AddComponent<ReplayLog>();
	}

	static void ReplayLabels(GameObject parent, params string[] names)
	{
		foreach (string name in names)
		{
			Child(parent, name).AddComponent<UILabel>();
		}
	}
}
