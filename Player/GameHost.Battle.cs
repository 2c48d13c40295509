// The start's part for battles: the screens of an attack with the children they look up, the battle's controllers in the map
// scene, and the units, towers, missiles, explosions and markers the battle loads by name, each with the components the code
// looks for there and no art.
using System;
using UnityEngine;

public static partial class GameHost
{
	// The missile and its explosion that every unit's and tower's weapon fires; the names are the prefabs'.
	const string SHELL = "Shell";
	const string SHELL_BLAST = "ShellExplosion";

	// Prefabs that need no parameter file. Buildings sit on the defenders' layer, where the attackers' targeting and
	// missiles look for them; a tower's template carries the weapon its model's settings are copied to.
	static void RegisterBattle()
	{
		foreach (string name in new string[] { SHELL, "AirstrikeBomb" })
		{
			Template("Missiles/" + name, typeof(Missile)).GetComponent<Missile>().speed = 150f;
		}
		foreach (string name in new string[] { SHELL_BLAST, "AirStrikeExplosion", "AirStrikeExplosionMid", "AirStrikeExplosionLarge", "UnitExplosion", "BuildingExplosion" })
		{
			GameObject explosion = Template("Explosions/" + name);
			Widgets(explosion, "States/Ground", "States/Unit", "States/Building");
			explosion.transform.Find("States").gameObject.AddComponent<SimpleStateMachine>();
			explosion.AddComponent<Explosion>();
		}
		Widgets(Template("Effects/RewardTime", typeof(TimeReward)), "Label#");
		foreach (string name in new string[] { "AttackerHealthOverlay", "DefenderHealthOverlay", "BuildingHealthOverlay" })
		{
			GameObject overlay = Template("UI/" + name);
			Part<UISlider>(overlay, "HealthBar");
			Widgets(overlay, "Warning", "Shield");
			overlay.AddComponent<UnitHealthOverlay>();
		}
		foreach (string name in new string[] { "LocationMarker", "TargetReticule" })
		{
			Part<Animation>(Template("UI/" + name), "Anim");
		}
		// The airstrike's confirm marker: its clip's last frame raises TriggerAirstrike, which the sender passes on.
		AnimationClip confirm = new AnimationClip { length = 1f };
		confirm.AddEvent(new AnimationEvent { time = 1f, functionName = "SendAnimationEvent", stringParameter = "TriggerAirstrike" });
		Template("UI/ConfirmAirstrike", typeof(AnimationEventSender), typeof(Animation)).GetComponent<Animation>().AddClip(confirm, "ConfirmAirstrike");
		Template("Buildings/Templates/POI", typeof(GOStateMachine), typeof(DraggableBuildingPlacer), typeof(PoiMapObject));
		foreach (string path in new string[] { "Buildings/Templates/ANTI_TANK_TOWER", "Buildings/Templates/ANTI_SCOUT_TOWER", "Buildings/Templates/ANTI_ARTILLERY_TOWER" })
		{
			Weapon((Resources.Load(path) as GameObject).AddComponent<ProjectileWeapon>());
		}
		foreach (eBuildingType type in Enum.GetValues(typeof(eBuildingType)))
		{
			if (type != eBuildingType.NUM)
			{
				(Resources.Load("Buildings/Templates/" + type) as GameObject).layer = LayerManager.g_defenderLayer;
				(Resources.Load("Buildings/CONSTRUCTION/" + type) as GameObject).layer = LayerManager.g_defenderLayer;
			}
		}
		(Resources.Load("Buildings/Templates/BASE") as GameObject).layer = LayerManager.g_defenderLayer;
		(Resources.Load("Buildings/Templates/POI") as GameObject).layer = LayerManager.g_defenderLayer;
	}

	static void Weapon(ProjectileWeapon weapon)
	{
		weapon.m_missilePrefabName = SHELL;
		weapon.m_missileExplosionInAirPrefab = SHELL_BLAST;
	}

	// The models the parameter files name: each unit type's, each tower's, and the base's of each level (with its flag).
	static void RegisterBattleModels()
	{
		foreach (TankDefinition tank in TankStore.Instance().GetAllDefinitions())
		{
			if (tank.m_type == TankDefinition.TankType.Air)
			{
				Template("Units/" + tank.m_modelName, typeof(Bomber));
				continue;
			}
			GameObject unit = Template("Units/" + tank.m_modelName);
			unit.AddComponent<SphereCollider>().radius = tank.m_unitRadius;
			Weapon(unit.AddComponent<ProjectileWeapon>());
		}
		for (int level = 0; level < GameParams.Instance().m_baseParams.m_params.Length; level++)
		{
			Part<PlayerFlag>(Template("Buildings/BASE/BASE_LV" + level), "Flag");
			foreach (BuildingDefinition building in BuildingStore.Instance().GetBuildingsUnlockedAtLevel(level))
			{
				if (building is TurretDefinition)
				{
					Weapon(Template("Buildings/" + building.m_type + "/" + building.ID).AddComponent<ProjectileWeapon>());
				}
			}
		}
	}

	// The attack screens. A unit panel on each battle screen, with a button template for its list; in the HUD (put in by
	// GameHost.Replay.cs), which goes under whichever battle screen comes in, the markers of manual orders and airstrikes, and
	// the clip of a star won.
	static void BattleScreens(GameObject root)
	{
		GameObject target = Screen(root, "TargetBaseOverview");
		foreach (string side in new string[] { "Attacker", "Defender" })
		{
			Widgets(target, side + "/CODE_BaseLevel#", side + "/CODE_LocationLabel#");
		}
		UnitCounts(target, "Attacker/Units");
		Widgets(target, "CODE_MedalLoseLabel#", "MedalWinLabel#", "OilWinLabel#", "MetalWinLabel#", "DefenderPlayerInfo/CODE_Name#", "DefenderPlayerInfo/CODE_Medals#",
			"DefenderPlayerInfo/CODE_Level#", "AttackButton/Label#");
		Part<PlayerDogTag>(target, "DefenderPlayerInfo");
		Part<PlayerFlag>(target, "DefenderFlag");
		Part<BoxCollider>(target, "AttackButton");
		target.AddComponent<TargetBaseOverviewScreen>().attackButton = target.transform.Find("AttackButton").gameObject;

		GameObject poi = Screen(root, "TargetPoiOverview");
		Title(poi);
		Widgets(poi, "Loading#", "AwardBackground", "Reward#", "PowerupIcon", "CODE_PowerupInfoLabel#", "AttackButton/Immune/CODE_TimeLabel#", "AttackButton/PleaseWait",
			"AttackButton/Available");
		for (int i = 0; i < 3; i++)
		{
			Widgets(poi, "Leaderboard/" + i + "/NameLabel#", "Leaderboard/" + i + "/MedalsLabel#");
		}
		Part<SimpleStateMachine>(poi, "AttackButton");
		TargetPoiOverview overview = poi.AddComponent<TargetPoiOverview>();
		overview.m_loadingLabel = poi.transform.Find("Loading").GetComponent<UILabel>();
		overview.m_leaderboardObject = poi.transform.Find("Leaderboard").gameObject;
		overview.m_rewardMedalsLabel = poi.transform.Find("Reward").GetComponent<UILabel>();
		overview.m_powerupIcon = poi.transform.Find("PowerupIcon").gameObject.AddComponent<UISprite>();

		GameObject ai = Screen(root, "TargetAiOverview");
		Title(ai);
		UnitCounts(ai, "Attacker/Units");
		UnitCounts(ai, "Defender/Units");
		GameObject powerups = At(ai, "Attacker/Powerups");
		for (int i = 1; i <= 3; i++)
		{
			Part<UISprite>(powerups, "Powerup" + i);
		}
		powerups.AddComponent<PreAttackPowerupPanel>();
		Widgets(ai, "POI_Node");
		ai.AddComponent<TargetAiOverviewScreen>();

		foreach (string name in new string[] { "AttackEnemyBase", "AttackPoi" })
		{
			GameObject battle = Screen(root, name);
			Widgets(battle, "PreBattleLabel#", "CODE_ExitButton", "CODE_RetreatButton", "CODE_AppExitButton");
			UnitPanel(battle);
		}
		root.transform.Find("AttackEnemyBase").gameObject.AddComponent<AttackEnemyBaseScreen>();
		// Garrisons are put on free ground within this square around the point (a tile is 200 units).
		GenerateGarrisons garrisons = root.transform.Find("AttackPoi").gameObject.AddComponent<GenerateGarrisons>();
		garrisons.min = new Vector3(-150f, 0f, -150f);
		garrisons.max = new Vector3(150f, 0f, 150f);
		root.transform.Find("AttackPoi").gameObject.AddComponent<AttackPoiScreen>();

		ResultsScreen(root);
		Screen(root, "AttackPoiResults", typeof(AttackPoiResultsScreen));

		Transform hud = BattleHUDController.Instance().transform;
		// The markers are placed through the camera above them (the UI's, which draws no layer here).
		GameObject markers = Child(hud.gameObject, "ManualPathTargetUi");
		Camera ui = markers.AddComponent<Camera>();
		ui.orthographic = true;
		ui.cullingMask = 0;
		markers.AddComponent<ManualPathTargetUi>();
		// The message of a star won plays its intro clip (a length, no curves) for each star.
		hud.Find("Messages/StarWon").GetComponent<Animation>().AddClip(new AnimationClip { length = 1f }, "HUD_Star_IN1");
	}

	// A label for each unit type, in the order of the types.
	static void UnitCounts(GameObject screen, string path)
	{
		GameObject panel = At(screen, path);
		foreach (TankDefinition.TankType type in Enum.GetValues(typeof(TankDefinition.TankType)))
		{
			Widgets(panel, type + "Label#");
		}
		panel.AddComponent<PreAttackUnitCountPanel>();
	}

	static void Title(GameObject screen)
	{
		Widgets(screen, "Title/Label#");
		Part<UISprite>(screen, "Title/Background");
		screen.transform.Find("Title").gameObject.AddComponent<TextWithResizableBackground>();
	}

	static void UnitPanel(GameObject screen)
	{
		GameObject panel = At(screen, "UnitPanel");
		Widgets(panel, "BackgroundSprite", "MaxActiveTanks");
		Part<UISlider>(panel, "AirstrikeCooldown/Slider");
		GameObject button = PlayerLoop.CreatePrefab("UnitButton");
		Widgets(button, "CountLabel#", "Selected");
		Part<UISprite>(button, "TankIcon");
		Part<UIPanel>(button, "Panel");
		button.AddComponent<SelectAttackTankUnitOnClick>();
		panel.AddComponent<DraggableList>().m_buttonTemplate = button;
		panel.AddComponent<AttackTankSelectionPanelV3>();
	}

	// The results of an attack on a base: a node for the base's model of each level, the figures the screen sets by key, and
	// its states, which the screen's animations would move on.
	static void ResultsScreen(GameObject root)
	{
		GameObject results = Screen(root, "AttackBaseResults");
		Widgets(results, "BottomLeft");
		for (int level = 0; level < 10; level++)
		{
			Widgets(results, "CODE_BASE_NODE/LV" + level);
		}
		string[] keys = { "player_name", "defender_name", "medals_won", "medals_lost", "oil_won", "metal_won" };
		UIDataDictionary data = results.AddComponent<UIDataDictionary>();
		data.m_bindings = new UIDataDictionary.Binding[keys.Length];
		for (int i = 0; i < keys.Length; i++)
		{
			Widgets(results, "Figures/" + keys[i] + "#");
			data.m_bindings[i] = new UIDataDictionary.Binding { m_key = keys[i], m_widget = results.transform.Find("Figures/" + keys[i]).gameObject };
		}
		string[] states = { "Win", "Defeat", "Stars", "Revenged", "Events", "End" };
		GOStateMachine machine = results.AddComponent<GOStateMachine>();
		machine.m_states = new GOStateMachine.State[states.Length];
		for (int i = 0; i < states.Length; i++)
		{
			machine.m_states[i] = new GOStateMachine.State { m_name = states[i], m_objects = new GameObject[] { At(results, "View_" + states[i]) } };
		}
		results.AddComponent<PlayCharacterSequenceOnTransitionIn>();
		results.AddComponent<AttackBaseResultsScreen>();
	}

	// The battle's controllers under the map's root, so that they scroll with it, before the replay's part looks for them;
	// each on an object of its own (the containers' children are theirs to destroy). The battle lasts the field's 120 s at
	// every base and point level.
	static void BattleMap(GameObject map)
	{
		RegisterBattleModels();
		foreach (Type type in new Type[] { typeof(BattleRewardsController), typeof(AirstrikeController), typeof(IngamePoolManager), typeof(GameObjectPoolController),
			typeof(UnitsContainer), typeof(SpawnPointsContainer), typeof(FramerateTracker), typeof(ThreatController), typeof(BattleController) })
		{
			GameObject holder = Child(map, type.Name);
			holder.SetActive(false);
			holder.AddComponent(type);
			GameObjectPoolController pools = holder.GetComponent<GameObjectPoolController>();
			if (pools != null)
			{
				pools.m_poolsToCreate = new GameObjectPoolController.CreatePool[0];
			}
			BattleController battle = holder.GetComponent<BattleController>();
			if (battle != null)
			{
				battle.m_baseBattleTimes = new float[] { 120f };
				battle.m_poiBattleTimes = new float[] { 120f };
			}
			holder.SetActive(true);
		}
		new GameObject("BattleLog").AddComponent<BattleLog>();
	}
}
