// The start's part for choosing, creating and entering the home base: the base's containers in the map scene, the
// screens of the home base, and the building templates and widgets the base's map objects load, with no art.
using System;
using UnityEngine;

public static partial class GameHost
{
	// Tweakables sit on the game's management object. A base, a building and a construction site are loaded from a
	// template of their type, with the map object of the type and the state machine it sets; the models are art.
	static void RegisterBase()
	{
		(Resources.Load("Prefabs/GameManagement") as GameObject).AddComponent<Tweakables>();
		Widgets(Template("Buildings/Templates/BASE", typeof(GOStateMachine), typeof(BaseMapObject)), "UI/TimeLabel#");
		foreach (eBuildingType type in Enum.GetValues(typeof(eBuildingType)))
		{
			if (type != eBuildingType.NUM)
			{
				Widgets(Template("Buildings/Templates/" + type, typeof(GOStateMachine), typeof(BuildingMapObject), MapObjectOf(type)), "UI/TimeLabel#");
				Widgets(Template("Buildings/CONSTRUCTION/" + type, typeof(GOStateMachine), typeof(ConstructionMapObject)), "UI/TimeLabel#");
			}
		}
		// A farm's widget brings its progress bar and the icon that collects the harvest, and its particles the label that
		// counts the harvest up.
		foreach (string resource in new string[] { "OIL", "METAL" })
		{
			GameObject widget = Template("Buildings/Widgets/FarmingWidget_" + resource);
			Widgets(widget, "UI_Farming/Slider", "UI_Full");
			widget.transform.Find("UI_Farming/Slider").gameObject.AddComponent<UISlider>();
			Part<UIButtonMessage>(widget, "UI_Farming/FarmingIcon").functionName = "OnCollectClicked";
			GameObject particles = Template("Buildings/Widgets/FarmPopParticles_" + resource);
			Child(particles, "FarmedAmountLabel").AddComponent<UILabelNumberTicker>();
		}
		// The model whose part the collect-oil lesson's arrow finds by name, to point at its farm's icon; no art.
		Child(Template("Buildings/FARM/FARM_OIL_LV4"), "FARM_OIL_LV4");
	}

	static Type MapObjectOf(eBuildingType type)
	{
		switch (type)
		{
		case eBuildingType.FARM: return typeof(FarmMapObject);
		case eBuildingType.TANK_FACTORY: return typeof(TankFactoryMapObject);
		case eBuildingType.GARRISON: return typeof(GarrisonMapObject);
		case eBuildingType.RESEARCH_LAB: return typeof(ResearchLabMapObject);
		case eBuildingType.MINE: return typeof(MineMapObject);
		case eBuildingType.HAMMER: return typeof(HammerMapObject);
		case eBuildingType.ANTI_TANK_TOWER: return typeof(AntiTankMapObject);
		case eBuildingType.ANTI_SCOUT_TOWER: return typeof(AntiScoutMapObject);
		case eBuildingType.ANTI_ARTILLERY_TOWER: return typeof(AntiArtilleryMapObject);
		case eBuildingType.ANTI_AIR_TOWER: return typeof(AntiAirMapObject);
		default: return null;
		}
	}

	static GameObject Template(string path, params Type[] components)
	{
		GameObject prefab = PlayerLoop.CreatePrefab(path.Substring(path.LastIndexOf('/') + 1));
		foreach (Type type in components)
		{
			if (type != null)
			{
				prefab.AddComponent(type);
			}
		}
		PlayerLoop.RegisterPrefab(path, prefab);
		return prefab;
	}

	// Under the map's root, so that they scroll with it.
	static void BaseObjects(GameObject map)
	{
		Child(map, "MiscObjects").AddComponent<MiscObjectsContainer>();
		GameObject buildings = Child(map, "Buildings");
		buildings.AddComponent<BuildingsController>();
		buildings.AddComponent<LayoutBuildingsInBase>();
		Child(map, "Salvage").AddComponent<SalvageController>();
		Child(map, "Decorations").AddComponent<DecorationsContainer>();
		// No decorations to place: they are art.
		IncidentalDecorationGenerator decorations = Child(map, "DecorationGenerator").AddComponent<IncidentalDecorationGenerator>();
		decorations.decorations = new IncidentalDecorationGenerator.DecorationList[0];
		decorations.m_debugOptions = new IncidentalDecorationGenerator.DebugOptions();
		Child(map, "BaseBorder").AddComponent<BaseBorder>();
		// The camera over the base, which the base's screens move.
		Camera.main.gameObject.AddComponent<BaseMapCamera>();
		new GameObject("BaseLog").AddComponent<BaseLog>();
	}

	// The screens the base's states go through, each with the children it looks up; a screen another part of the start
	// has put in already keeps its scripts.
	static void BaseScreens(GameObject root)
	{
		root.transform.Find("ChooseBaseLocation").gameObject.AddComponent<ScrollMapOnDrag>();
		BaseScreen(root, "BusyTransactionDialog", typeof(BusyTransactionDialog));
		GameObject loading = BaseScreen(root, "LoadingAttack_01", typeof(SetLabelsForBattleLocation));
		Widgets(loading, "CODE_PlayerName#", "CODE_Location#", "CODE_Flag");
		if (loading.transform.Find("CODE_Flag").GetComponent<PlayerFlag>() == null)
		{
			loading.transform.Find("CODE_Flag").gameObject.AddComponent<PlayerFlag>();
		}
		GameObject tutorial = BaseScreen(root, "TutorialOverlay", typeof(TutorialMessageScreen));
		Widgets(tutorial, "TopLeft/Text#", "TopRight/Text#", "BottomLeft/Text#", "BottomRight/Text#", "Button", "TutorialArrow");
		GameObject home = BaseScreen(root, "Home", typeof(Animation), typeof(HomeScreen));
		Widgets(home, "Background");
		BaseScreen(root, "CommonBase", typeof(CommonBaseScreen));
		// Singletons the base's screens call on.
		Widgets(root, "AchievementNotification/CODE_AchievementName#", "TanksCharacter", "ManualUnitOrder/MoveOrder/Label#", "ManualUnitOrder/AttackOrder/Label#");
		root.transform.Find("AchievementNotification").gameObject.AddComponent<AchievementNotificationWidget>();
		root.transform.Find("TanksCharacter").gameObject.AddComponent<TanksCharacterController>();
		root.transform.Find("ManualUnitOrder").gameObject.AddComponent<ManualUnitOrderDisplay>();
		// ViewBaseScreen wakes with its inspector's widgets set.
		GameObject view = BaseScreen(root, "ViewBase");
		if (view.GetComponent<ViewBaseScreen>() != null)
		{
			return;
		}
		Widgets(view, "ContextMenu/Background/Scalable", "ContextMenu/Name#", "ContextMenu/Time/Label#", "ContextMenu/Finish/GemAmount#", "RoadLabel#",
			"AttackMenu", "MenuButtons", "3_RivalList/CODE_NumRivals/Label#", "1_Events", "0_Map", "Achievements", "NewAchievementsButton",
			"QuickAction/Retaliate", "QuickAction/War/CODE_TimeRemaining#", "QuickAction/Leaderboard", "QuickAction/Quick");
		foreach (ViewBaseScreen.ContextMenuItems item in Enum.GetValues(typeof(ViewBaseScreen.ContextMenuItems)))
		{
			Widgets(view, "ContextMenu/" + item + "Button");
		}
		view.transform.Find("AttackMenu").gameObject.AddComponent<Animation>();
		view.transform.Find("MenuButtons").gameObject.AddComponent<Animation>();
		view.transform.Find("QuickAction").gameObject.AddComponent<SimpleStateMachine>();
		Transform menu = view.transform.Find("ContextMenu");
		UISprite scalable = menu.Find("Background/Scalable").gameObject.AddComponent<UISprite>();
		ViewBaseScreen viewBase = view.AddComponent<ViewBaseScreen>();
		viewBase.m_contextMenuBackground = menu.Find("Background").gameObject;
		viewBase.m_contextMenuScalableBackground = scalable;
		viewBase.m_contextMenuNameLabel = menu.Find("Name").GetComponent<UILabel>();
		viewBase.m_contextMenuTimeObject = menu.Find("Time").gameObject;
		viewBase.m_finishGemAmountLabel = menu.Find("Finish/GemAmount").GetComponent<UILabel>();
		viewBase.m_retaliateButton = view.transform.Find("QuickAction/Retaliate").gameObject;
		view.AddComponent<DragMapCamera>();
	}

	static GameObject BaseScreen(GameObject root, string name, params Type[] scripts)
	{
		Transform there = root.transform.Find(name);
		return there != null ? there.gameObject : Screen(root, name, scripts);
	}

	// Children by path, made where missing; a trailing # puts a label on the last.
	static void Widgets(GameObject parent, params string[] paths)
	{
		foreach (string path in paths)
		{
			Transform at = parent.transform;
			foreach (string name in path.TrimEnd('#').Split('/'))
			{
				at = at.Find(name) ?? Child(at.gameObject, name).transform;
			}
			if (path.EndsWith("#") && at.GetComponent<UILabel>() == null)
			{
				at.gameObject.AddComponent<UILabel>();
			}
		}
	}
}
