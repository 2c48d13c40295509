// The start's part for the base's actions: the screens that place, upgrade and finish buildings, build units, research
// them and buy builders, the shops' items, and the dialogs that say what cannot be afforded, each with the children and
// inspector values it looks up, and no art.
using System;
using UnityEngine;

public static partial class GameHost
{
	// The circle a building being placed shows its placement with, which passes the drags on; and the wrecks a beaten
	// attacker leaves on the base to be picked up.
	static void RegisterActions()
	{
		GameObject circle = Template("Buildings/Placement/PlacementCircle", typeof(GOStateMachine));
		Part<UIForwardEvents>(circle, "Collision");
		Widgets(circle, "UI_Good", "UI_Bad");
		Template("Buildings/Salvage/OilSalvagePickup", typeof(SalvagePickup));
		Template("Buildings/Salvage/MetalSalvagePickup", typeof(SalvagePickup));
		// Where a farm's harvest pops up from, found when the farm wakes, before its widget is put on.
		Widgets(Resources.Load("Buildings/Templates/FARM") as GameObject, "UI/UI_Farming", "UI/UI_Full");
	}

	static void ActionScreens(GameObject root)
	{
		GameObject confirm = BaseScreen(root, "ConfirmBuilding", typeof(ConfirmBuildingScreen));
		Widgets(confirm, "ConfirmButton", "CODE_ReasonLabel#");
		Part<TutorialTarget>(confirm, "CancelButton");
		Part<PanelAnchoredToGameObject>(confirm, "Buttons");
		Widgets(BaseScreen(root, "ConfirmationDialog", typeof(ConfirmationScreen)), "Title#", "Message#");
		Widgets(BaseScreen(root, "UnableToAffordDialog", typeof(UnableToAffordDialog), typeof(GoToGemsShopConfirmationScreen)), "Message#");
		UpgradeScreen(root);
		TankFactoryScreen(root);
		ResearchLabScreen(root);
		GameObject unlock = BaseScreen(root, "UnitUnlock", typeof(UnitUnlockScreen), typeof(UIDataDictionary), typeof(GOStateMachine));
		Widgets(unlock, "CODE_UnitNode");
		GameObject builders = BaseScreen(root, "ConstructionTanks", typeof(ConstructionTanksScreen));
		Widgets(builders, "ErrorMessage_Label#", "FlavourText_Label#");
		for (int i = 0; i < 3; i++)
		{
			GameObject slot = Part<SimpleStateMachine>(builders, "Builders/" + i).gameObject;
			Widgets(slot, "ACTIVE/AnimNode/CostLabel#", "ACTIVE/Timer/TimeLabel#", "AVAILABLE", "AVAILABLECONTINUE", "AVAILABLETOBUY/Amount#", "UNAVAILABLE");
			slot.AddComponent<BuyBuilderOnClick>();
		}
		// The shop, its buttons named as the tutorial finds them: the top level's open the pages, whose items buy a
		// building, a builder or a silo fill; the towers by what they do.
		GameObject shop = BaseScreen(root, "ShopTopLevel");
		ShopButton<PushScreenOnClick>(shop, "MilitaryButton").m_screenName = "ShopMilitary";
		ShopButton<PushScreenOnClick>(shop, "ResourcesButton").m_screenName = "ShopResources";
		ShopButton<PushScreenOnClick>(shop, "DefencesButton").m_screenName = "ShopDefences";
		ShopButton<GoToGemsShopConfirmationScreen>(shop, "JewelsButton").gameObject.AddComponent<UIButtonMessage>().functionName = "EnterGemsScreen";
		ShopButton<PopScreenOnClick>(shop, "BackButton");
		ShopPage(root, "ShopMilitary", "TankFactory=TANK_FACTORY_LV0", "Garrison=GARRISON_LV0", "ResearchLab=RESEARCH_LAB_LV0", "PowerupLab=POWERUP_LAB_LV0");
		ShopButton<BuyBuilderFromShopOnClick>(root.transform.Find("ShopMilitary").gameObject, "ConstructionTank");
		ShopPage(root, "ShopResources", "MetalFactory=FARM_METAL_LV0", "OilFactory=FARM_OIL_LV0", "MetalStorage=SILO_METAL_LV0", "OilStorage=SILO_OIL_LV0");
		ShopButton<FillSilosButton>(root.transform.Find("ShopResources").gameObject, "Fill_Up_Metal");
		ShopButton<FillSilosButton>(root.transform.Find("ShopResources").gameObject, "Fill_Up_Oil");
		ShopPage(root, "ShopDefences", "Turret=ANTI_TANK_TOWER_LV0", "MiniGun=ANTI_SCOUT_TOWER_LV0", "Howitzer=ANTI_ARTILLERY_TOWER_LV0", "Mine=MINE_LV0", "RoadBlock=ROADBLOCK_LV0");
		ShopButton<TutorialTarget>(root.transform.Find("ShopDefences").gameObject, "ComingSoon");
	}

	// A page's items ("Button=DEFID"), and its back and exit buttons.
	static void ShopPage(GameObject root, string name, params string[] items)
	{
		GameObject page = BaseScreen(root, name);
		foreach (string item in items)
		{
			ShopButton<BuyBuildingOnClick>(page, item.Split('=')[0]).m_buildingID = item.Split('=')[1];
		}
		ShopButton<PopScreenOnClick>(page, "BackButton");
		ShopButton<ReturnToScreenOnClick>(page, "ExitButton").m_screenName = "ViewBase";
	}

	// A button with the looks the tutorial switches between; an item also shows its price, or the level it waits for.
	static T ShopButton<T>(GameObject page, string name) where T : Component
	{
		GameObject button = At(page, name);
		Widgets(button, "AVAILABLE", "TUTORIAL");
		if (typeof(T) == typeof(BuyBuildingOnClick) || typeof(T) == typeof(BuyBuilderFromShopOnClick))
		{
			Widgets(button, "AVAILABLE/MetalLabel#", "AVAILABLE/OilLabel#", "AVAILABLE/GemsLabel#", "LOCKED/LockedLabel#");
		}
		else if (typeof(T) != typeof(FillSilosButton) && typeof(T) != typeof(TutorialTarget))
		{
			button.AddComponent<TutorialTarget>();
		}
		return button.AddComponent<T>();
	}

	static void UpgradeScreen(GameObject root)
	{
		GameObject screen = BaseScreen(root, "UpgradeScreen");
		if (screen.GetComponent<UpgradeScreen>() != null)
		{
			return;
		}
		Widgets(screen, "Title#", "BuildingLabel#", "Time#", "BuildingModel", "NoUnlocks", "Unlocks/Grids/BuildingsGrid", "Unlocks/Grids/UnitsGrid", "4_Slots/PropertyValue#");
		foreach (string state in new string[] { "Cost_Oil", "Cost_Metal", "NeedBaseUpgrade" })
		{
			Widgets(screen, "UpgradeButton/" + state + "/Label#");
		}
		foreach (string stat in new string[] { "1_Health", "2_Capacity", "3_Rate", "5_UnitLimit", "6_Damage", "7_Range", "8_FireRate" })
		{
			Widgets(screen, stat + "/PropertyValue#", stat + "/MetalIcon", stat + "/OilIcon");
			Part<UISlider>(screen, stat + "/OldAmount");
		}
		for (int i = 0; i < 4; i++)
		{
			Part<UISprite>(screen, "4_Slots/" + i);
		}
		screen.transform.Find("UpgradeButton").gameObject.AddComponent<SimpleStateMachine>();
		screen.transform.Find("Unlocks/Grids").gameObject.AddComponent<SimpleStateMachine>();
		Part<SRUIGrid>(screen, "Stats");
		Part<DraggableList>(screen, "Unlocks/Grids/BuildingsGrid");
		Part<DraggableList>(screen, "Unlocks/Grids/UnitsGrid");
		UpgradeScreen upgrade = screen.AddComponent<UpgradeScreen>();
		upgrade.m_unlockPanel = screen.transform.Find("Unlocks").gameObject;
		upgrade.m_noUnlockPanel = screen.transform.Find("NoUnlocks").gameObject;
		upgrade.timeCostLabel = screen.transform.Find("Time").GetComponent<UILabel>();
	}

	// The factory's screen with a unit button for each type, numbered as the tutorial points at them.
	static void TankFactoryScreen(GameObject root)
	{
		GameObject screen = BaseScreen(root, "TankFactory", typeof(TankFactoryScreen));
		Widgets(screen, "BuildButton", "BUSY", "PayButton", "CollectButton", "QueueLabel#", "OilRequired#", "MetalRequired#", "BuildTime#", "SpaceLabel#", "TimeToFinish#", "GemsToFinish#");
		foreach (TankDefinition.TankType type in Enum.GetValues(typeof(TankDefinition.TankType)))
		{
			GameObject unit = At(screen, "UnitSelection/" + (int)type);
			Widgets(unit, "NameLabel#", "OilLabel#", "MetalLabel#");
			Part<UISprite>(unit, "TankIcon");
			unit.AddComponent<BuyTankOnClick>().m_tankType = type;
		}
	}

	// The lab's screen: its states, the stat bars of its inspector, and the list of unit types built from a button template.
	static void ResearchLabScreen(GameObject root)
	{
		GameObject screen = BaseScreen(root, "ResearchLab");
		if (screen.GetComponent<ResearchLabScreen>() != null)
		{
			return;
		}
		Part<SimpleStateMachine>(screen, "States");
		Widgets(screen, "States/AVAILABLE/OilRequired#", "States/AVAILABLE/BuildTime#", "States/AVAILABLE/BuildButton", "States/AVAILABLE/DetailsOrPrompt/Details",
			"States/AVAILABLE/DetailsOrPrompt/Prompt", "States/BUSY/TimeToFinish#", "States/BUSY/GemsToFinish#", "States/BUSY/TankName#", "States/BUSY/CollectButton",
			"States/BUSY/PayButton", "Title/LevelLabel#");
		Part<SimpleStateMachine>(screen, "States/AVAILABLE/DetailsOrPrompt");
		Part<SRUIGrid>(screen, "States/AVAILABLE/Details");
		Part<UISprite>(screen, "States/BUSY/TankIcon");
		Part<SRUIGrid>(screen, "States/BUSY/CODE_UnitLevel");
		for (int i = 0; i < 3; i++)
		{
			Widgets(screen, "States/BUSY/CODE_UnitLevel/" + i);
		}
		GameObject button = PlayerLoop.CreatePrefab("ResearchButton");
		button.AddComponent<SimpleStateMachine>();
		Widgets(button, "AVAILABLE/NameLabel#", "LOCKED/LockedLabel#", "LOCKED/NameLabel#", "UNKNOWN", "Selected");
		Part<UISprite>(button, "AVAILABLE/TankIcon");
		Part<UISprite>(button, "LOCKED/TankIcon");
		button.AddComponent<SelectResearchOnClick>();
		Part<DraggableList>(screen, "States/AVAILABLE/List").m_buttonTemplate = button;
		ResearchLabScreen lab = screen.AddComponent<ResearchLabScreen>();
		Array stats = Enum.GetValues(typeof(ResearchLabScreen.Stat));
		lab.m_statBars = new ResearchLabScreen.StatBar[stats.Length];
		for (int i = 0; i < stats.Length; i++)
		{
			GameObject bar = At(screen, "States/AVAILABLE/Details/" + stats.GetValue(i));
			Widgets(bar, "CODE_PropertyName#");
			foreach (string amount in new string[] { "OldAmount", "NewAmount" })
			{
				Part<UISlider>(bar, amount).gameObject.AddComponent<UISmoothAnimateSlider>();
			}
			lab.m_statBars[i] = new ResearchLabScreen.StatBar { m_stat = (ResearchLabScreen.Stat)stats.GetValue(i), m_gameObject = bar };
		}
	}

	static GameObject At(GameObject parent, string path)
	{
		Widgets(parent, path);
		return parent.transform.Find(path).gameObject;
	}

	static T Part<T>(GameObject parent, string path) where T : Component
	{
		return At(parent, path).AddComponent<T>();
	}
}
