extern alias server;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

// A new player's base actions, tapped on the base's screens and map objects, against the server stand-in; each test ends
// with the next start reading back from the server the base it left.
public class BaseActionTests : GameRun
{
	private static void At(string screen)
	{
		RunUntil(() => Idle() && FEScreenManager.Instance().IsAtScreen(screen));
	}

	// A tap on a button (by its path) of the screen on top, or on the screen's own handler.
	private static void Tap(string screen, string button, string message = "OnClick")
	{
		At(screen);
		Transform at = FEScreenManager.Instance().FindScreen(screen).transform;
		(button.Length > 0 ? at.Find(button) : at).SendMessage(message);
		RunUntil(Idle);
	}

	// The notice of units a new building brings, read and closed.
	private static void Seen()
	{
		RunUntil(Idle);
		while (FEScreenManager.Instance().IsAtScreen("UnitUnlock"))
		{
			Tap("UnitUnlock", "", "OnNextClicked");
		}
	}

	private static void Click(Component mapObject)
	{
		At("ViewBase");
		mapObject.SendMessage("OnClick");
		RunUntil(Idle);
	}

	private static void Click(BuildingInstance building)
	{
		Click(BuildingsController.Instance().GetBuildingWithInstanceID(building.ID));
	}

	private static void Shop(string page, string item)
	{
		Tap("ViewBase", "", "OnShopClicked");
		Tap("ShopTopLevel", page + "Button");
		Tap("Shop" + page, item);
	}

	// Bought in the shop and put down where it was first shown.
	private static void Place(string page, string item)
	{
		Shop(page, item);
		Tap("ConfirmBuilding", "", "OnConfirmClicked");
	}

	private static BuildingInventory Buildings()
	{
		return PlayerData.GetBuildingInventory();
	}

	private static void Resources(int oil, int metal, int gems)
	{
		ResourceInventory held = PlayerData.GetResourceInventory();
		Assert.Equal((oil, metal, gems), (held.GetOil(), held.GetMetal(), held.GetGems()));
	}

	private static string Base()
	{
		BaseData data = PlayerData.GetBaseData();
		ResourceInventory held = data.GetResourceInventory();
		string text = held.GetOil() + " oil " + held.GetMetal() + " metal " + held.GetGems() + " gems level " + data.GetBaseLevel() + " builders " + data.GetBuildersOwned() + " damaged " + data.IsDamaged() + " losses " + data.GetBattleData().GetTotalLostOil() + " salvage " + data.GetBattleData().GetSalvage().Count;
		foreach (BuildingInstance building in Buildings().m_buildings.OrderBy(b => b.ID))
		{
			text += ", " + building.ID + " " + building.m_defID + " at " + building.m_coords.Latitude.ToString("F5") + " " + building.m_coords.Longitude.ToString("F5") + (building.IsUpgrading() ? " upgrading" : "") + (building.IsDamaged() ? " damaged" : "") + (building.IsBusyWithBuildingAction() ? " busy" : "");
		}
		text += string.Concat(Buildings().m_constructions.Select(c => ", site " + c.m_instanceID + " " + c.m_defID));
		text += string.Concat(Buildings().m_garrisons.Select(g => ", spawns " + (g.IsSpawnTypeSet() ? g.GetSpawnType().ToString() : "any")));
		text += string.Concat(Buildings().m_tankFactories.Select(f => ", building " + f.GetNumTanksBuilding()));
		text += string.Concat(Buildings().m_powerupLabs.Select(l => ", powerup " + (l.IsPowerupAssigned() ? l.GetPowerup().m_powerupType + " " + l.GetPowerup().m_level : "none")));
		TankInventory units = PlayerData.GetTankInventory();
		return text + string.Concat(units.m_definitions.Select(d => ", " + units.GetNumOfType(d.m_type) + " " + d.ID));
	}

	// The next start of the game reads the base back from the server as this one has it.
	private void AgreesWithTheServer()
	{
		RunUntil(Idle);
		string here = Base();
		Start("phone");
		RunUntil(() => InLocalBase() && Idle());
		Assert.Equal(here, Base());
	}

	[Fact]
	public void ABuildingIsPlacedBuiltFinishedEarlyWithGemsAndUpgraded()
	{
		EnterNewBase("phone", "Ada");
		Place("Military", "TankFactory");
		// With the only builder busy, the next building waits for it: paid to finish at once, a minute's work is a gem.
		Shop("Military", "Garrison");
		Tap("ConstructionTanks", "Builders/0");
		Assert.Equal("TANK_FACTORY_LV0", Buildings().m_buildings.Last().m_defID);
		Tap("ConfirmBuilding", "", "OnConfirmClicked");
		Seen();
		Later(60);
		Assert.Empty(Buildings().m_constructions);
		FarmInstance farm = Buildings().m_farms[0];
		Click(farm);
		Tap("ViewBase", "", "OnUpgradeButton");
		Tap("UpgradeScreen", "", "OnUpgrade");
		Assert.True(farm.IsUpgrading());
		// Five minutes left are three gems.
		Click(farm);
		Tap("ViewBase", "", "OnFinishButton");
		Assert.Equal("FARM_METAL_LV1", farm.m_defID);
		// The other farm's upgrade is left to finish in its own time, and the garrison is moved along the road.
		FarmInstance other = Buildings().m_farms[1];
		Click(other);
		Tap("ViewBase", "", "OnUpgradeButton");
		Tap("UpgradeScreen", "", "OnUpgrade");
		Later(5 * 60);
		Assert.Equal("FARM_OIL_LV1", other.m_defID);
		GarrisonInstance garrison = Buildings().m_garrisons[0];
		MapCoord from = new MapCoord(garrison.m_coords);
		Click(garrison);
		Tap("ViewBase", "", "OnRepositionButton");
		DraggableBuildingPlacer placer = BuildingsController.Instance().GetBuildingWithInstanceID(garrison.ID).GetComponent<DraggableBuildingPlacer>();
		placer.LookForGoodLocationNearOrigin(placer.transform.position + new Vector3(40f, 0f, 0f), 10f, 50);
		Tap("ConfirmBuilding", "", "OnConfirmClicked");
		Assert.NotEqual((from.Latitude, from.Longitude), (garrison.m_coords.Latitude, garrison.m_coords.Longitude));
		Resources(1500 - 300, 1500 - 100 - 100 - 300, 500 - 1 - 3);
		AgreesWithTheServer();
	}

	[Fact]
	public void AFarmIsCollectedUpToWhatTheSilosHold()
	{
		EnterNewBase("phone", "Bea");
		FarmInstance oil = Buildings().m_farms.First(f => f.GetFarmType() == eResourceType.OIL);
		// Five a minute: an hour brings 300; three more fill the farm's 500, of which the 2000-oil silo has room for 200.
		Later(3600);
		Click(oil);
		Resources(1800, 1500, 500);
		Later(3 * 3600);
		Click(oil);
		Resources(2000, 1500, 500);
		Assert.Equal(0, PlayerData.GetResourceInventory().GetRemainingStorage(eResourceType.OIL));
		AgreesWithTheServer();
	}

	[Fact]
	public void TanksAreBuiltCollectedAndDefendTheGarrison()
	{
		EnterNewBase("phone", "Cal");
		Place("Military", "TankFactory");
		Later(60);
		Seen();
		Place("Military", "Garrison");
		Later(60);
		TankFactoryInstance factory = Buildings().m_tankFactories[0];
		Click(factory);
		Tap("ViewBase", "", "OnBuildingActionButton");
		Tap("TankFactory", "UnitSelection/0");
		Tap("TankFactory", "UnitSelection/0");
		Tap("TankFactory", "", "OnBuild");
		Tap("TankFactory", "", "OnBackButton");
		// Two tanks take two minutes; a click on the factory then collects them into the garrison.
		Later(120);
		Click(factory);
		Assert.Equal(2, PlayerData.GetTankInventory().GetNumOfType(TankDefinition.TankType.Tank));
		Assert.Equal(2, Buildings().m_garrisons[0].GetNumDefendingTanks());
		new SetGarrisonSpawnTypeLogic(Buildings().m_garrisons[0], TankDefinition.TankType.Tank).Submit();
		// One more finished at once for a gem, and one stopped for its price back.
		Click(factory);
		Tap("ViewBase", "", "OnBuildingActionButton");
		Tap("TankFactory", "UnitSelection/0");
		Tap("TankFactory", "", "OnBuild");
		Tap("TankFactory", "", "OnPayToComplete");
		Tap("TankFactory", "UnitSelection/0");
		Tap("TankFactory", "", "OnBuild");
		Tap("TankFactory", "", "OnCancel");
		Assert.Equal(3, PlayerData.GetTankInventory().GetNumOfType(TankDefinition.TankType.Tank));
		// The base's 10 units of space and the garrison's 5 hold 12 more beside the 3, and no 13th.
		for (int i = 0; i < 13; i++)
		{
			Tap("TankFactory", "UnitSelection/0");
		}
		At("MessageDialog");
		Tap("MessageDialog", "", "OnConfirm");
		Assert.Equal("12", FEScreenManager.Instance().FindScreen("TankFactory").transform.Find("QueueLabel").GetComponent<UILabel>().text);
		Resources(1500, 1500 - 200 - 3 * 50, 500 - 1);
		AgreesWithTheServer();
	}

	// The base's next level allows a second builder, a research lab and a powerup lab; the armour powerup costs 1000 oil
	// there, and an hour more of it 8 gems.
	[Fact]
	public void AnUpgradedBaseGetsABuilderAResearchedVehicleAndAPowerup()
	{
		EnterNewBase("phone", "Dee");
		Click(BuildingsController.Instance().m_base);
		Tap("ViewBase", "", "OnUpgradeButton");
		Tap("UpgradeScreen", "", "OnUpgrade");
		Click(BuildingsController.Instance().m_base);
		Tap("ViewBase", "", "OnFinishButton");
		Assert.Equal(1, PlayerData.GetBaseData().GetBaseLevel());
		Shop("Military", "ConstructionTank");
		Tap("MessageDialog", "", "OnConfirm");
		Tap("ShopTopLevel", "BackButton");
		Place("Military", "TankFactory");
		Later(100 * 60);
		Seen();
		Buildings().m_farms.ForEach(Click);
		Resources(2000, 900, 500 - 11 - 250);
		Place("Military", "ResearchLab");
		Place("Military", "PowerupLab");
		Later(15 * 60);
		ResearchLabInstance lab = Buildings().m_researchLabs[0];
		Click(lab);
		Tap("ViewBase", "", "OnBuildingActionButton");
		Tap("ResearchLab", "States/AVAILABLE/List/ResearchButton0");
		Tap("ResearchLab", "", "OnResearchStart");
		FEScreenManager.Instance().PopScreen();
		Later(30 * 60);
		Click(lab);
		Assert.Equal("TANK_LV1", PlayerData.GetTankInventory().m_definitions[(int)TankDefinition.TankType.Tank].ID);
		Tap("UnitUnlock", "", "OnNextClicked");
		PowerupLabInstance powerups = Buildings().m_powerupLabs[0];
		new BuyPowerupLogic(powerups, ePowerupType.ARMOUR).Submit();
		new BoostPowerupTimeLogic(ePowerupType.ARMOUR).Submit();
		RunUntil(Idle);
		Assert.Equal(ePowerupType.ARMOUR, powerups.GetPowerup().m_powerupType);
		Resources(0, 900 - 800, 500 - 11 - 250 - 8);
		new CancelPowerupLogic(powerups).Submit();
		Assert.False(powerups.IsPowerupAssigned());
		AgreesWithTheServer();
	}

	// Another player beats the base: the loss comes off at the repair, and the wrecks left are picked up.
	[Fact]
	public void AnAttackedBaseIsRepairedAndItsSalvageClaimed()
	{
		EnterNewBase("phone", "Eli");
		MapCoord at = PlayerData.GetBaseData().GetBaseCoords();
		int farm = Buildings().m_farms[0].ID;
		CreateAccount("tablet", "Fay");
		GetAttackDataLogic attack = new GetAttackDataLogic("ELI");
		attack.Submit();
		RunUntil(attack.IsFinished);
		FinishBattleLogic battle = new FinishBattleLogic("ELI");
		battle.SetResult(false, attack.GetResults().m_oilAvailable, attack.GetResults().m_metalAvailable, 0, 1);
		battle.AddDestroyedBuilding(farm);
		battle.AddSalvageTank(TankStore.Instance().GetTankAtLevel(TankDefinition.TankType.Tank, 0), at);
		battle.AddSalvageTank(TankStore.Instance().GetTankAtLevel(TankDefinition.TankType.Air, 0), at);
		battle.Submit();
		RunUntil(battle.IsFinished);
		Start("phone");
		RunUntil(() => InLocalBase() && Idle());
		Assert.True(Buildings().FindBuilding(farm).IsDamaged());
		// The report of the attack read and left, the repair screen comes up: a fifth of what the base held was lost.
		Assert.Equal("FAY", FEScreenManager.Instance().FindScreen("YouHaveBeenAttackedV2").transform.Find("CODE_PlayerName").GetComponent<UILabel>().text);
		Tap("YouHaveBeenAttackedV2", "CloseButton");
		Tap("RepairBase", "RepairButton");
		At("ViewBase");
		Resources(1200, 1200, 500);
		Click(SalvageController.Instance().GetComponentInChildren<SalvagePickup>());
		RunUntil(() => !SalvageController.Instance().IsClaiming() && Idle());
		Resources(1200 + 40, 1200 + 10, 500);
		AgreesWithTheServer();
		// The attack was seen: the next start goes to the base.
		At("ViewBase");
	}

	// Two levels waiting, each claimed on its own screen with its reward, and the base follows.
	[Fact]
	public void LevelsReachedAreClaimedWithTheirRewards()
	{
		EnterNewBase("phone", "Lia");
		m_server.SetPoints("LIA", 3, 1, new Hashtable { { "gems", 5 } }, new Hashtable { { "oil", 100 } });
		Start("phone");
		RunUntil(InLocalBase);
		Tap("LevelUp", "ClaimButton");
		Assert.Equal("3", FEScreenManager.Instance().FindScreen("LevelUp").transform.Find("CODE_Level").GetComponent<UILabel>().text);
		Tap("LevelUp", "ClaimButton");
		At("ViewBase");
		Resources(1500 + 100, 1500, 500 + 5);
		AgreesWithTheServer();
		At("ViewBase");
	}

	[Fact]
	public void AnUnaffordableBuildIsRefusedAndSaidSo()
	{
		EnterNewBase("phone", "Gus");
		Click(BuildingsController.Instance().m_base);
		Tap("ViewBase", "", "OnUpgradeButton");
		Tap("UpgradeScreen", "", "OnUpgrade");
		Later(30 * 60);
		Assert.Equal(1, PlayerData.GetBaseData().GetBaseLevel());
		// The lab's 800 metal is more than the 500 left.
		Shop("Military", "ResearchLab");
		At("UnableToAffordDialog");
		Assert.Empty(Buildings().m_constructions);
		Resources(1500, 500, 500);
		AgreesWithTheServer();
	}
}
