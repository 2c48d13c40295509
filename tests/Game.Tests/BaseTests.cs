/*
 * Drives a new account from choosing a spot on the map to standing in its base, then checks the
 * stored location, the starting buildings, the oil and the screen. A second device choosing the
 * first device's default spot is refused and stays in ChooseBase. A restart of the same device
 * must bring back the same location and building list, compared through Buildings().
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

// Choosing a spot, creating the base and entering it, from the start.
public class BaseTests : GameRun
{
	private static List<string> Buildings()
	{
		List<string> ids = new List<string>();
		// Each entry has the form defID@latitude,longitude, in the controller's list order, so
		// comparing two lists checks types, positions and order together.
		BuildingsController.Instance().m_buildings.ForEach(b => ids.Add(b.GetBuildingInstance().m_defID + "@" + b.GetBuildingInstance().m_coords.Latitude + "," + b.GetBuildingInstance().m_coords.Longitude));
		return ids;
	}

	[Fact]
	public void ANewPlayerChoosesASpotAndEntersTheCreatedBase()
	{
		EnterNewBase("phone", "Erin");
		BaseData data = PlayerData.GetBaseData();
		Assert.True(data.IsBaseCreated());
		// The screen moves the click to a place by the roads, within the visible map.
		Assert.InRange(data.GetLocationCoords().Latitude, 50.8190f, 50.8242f);
		Assert.InRange(data.GetLocationCoords().Longitude, -0.1515f, -0.1435f);
		Assert.NotNull(BuildingsController.Instance().m_base);
		// The order is asserted exactly: the metal and oil silos first, then the two farms.
		Assert.Equal(new[] { "SILO_METAL_LV0", "SILO_OIL_LV0", "FARM_METAL_LV0", "FARM_OIL_LV0" }, BuildingsController.Instance().m_buildings.ConvertAll(b => b.GetBuildingInstance().m_defID));
		Assert.Equal(1500, PlayerData.GetResourceInventory().GetOil());
		Assert.True(FEScreenManager.Instance().IsAtScreen("ViewBase"));
		// A template without a BuildingMapObject gives the map no entry, and the lookups go on.
		BuildingInstance silo = PlayerData.GetBuildingInventory().m_silos[0];
		// The prefab carries a state machine and a placer but no BuildingMapObject, and it is
		// registered under the silo's template path so that CreateBuilding picks it up.
		GameObject bare = PlayerLoop.CreatePrefab("Bare");
		bare.AddComponent<GOStateMachine>();
		bare.AddComponent<DraggableBuildingPlacer>();
		PlayerLoop.RegisterPrefab("Buildings/Templates/" + silo.m_type, bare);
		BuildingsController.Instance().CreateBuilding(silo, false);
		// The count stays at the four starting buildings, so the bare template added nothing.
		Assert.Equal(4, BuildingsController.Instance().m_buildings.Count);
		Assert.Null(BuildingsController.Instance().GetBuildingWithInstanceID(-2));
	}

	[Fact]
	public void ASpotNextToAnotherBaseIsRefusedAndTheUserChoosesAgain()
	{
		EnterNewBase("phone", "Finn");
		CreateAccount("tablet", "Gail");
		// Gail's spot is the default one EnterNewBase gave Finn.
		BaseTap tap = ChooseSpot(50.8216f, -0.1475f);
		// The tap object is destroyed when it is done, so waiting on null waits for the server's
		// answer.
		RunUntil(() => tap == null);
		Assert.False(PlayerData.GetBaseData().IsBaseCreated());
		Assert.True(InChooseBase());
		Assert.True(FEScreenManager.Instance().IsAtScreen("WelcomeChooseLocation"));
	}

	[Fact]
	public void AReturningPlayerEntersTheStoredBase()
	{
		EnterNewBase("phone", "Hana");
		MapCoord at = PlayerData.GetBaseData().GetLocationCoords();
		List<string> buildings = Buildings();
		// Start resets the loop and boots again on the same device folder, so the checks below see
		// what the new run loaded.
		Start("phone");
		RunUntil(InLocalBase);
		Assert.Equal(at.Latitude, PlayerData.GetBaseData().GetLocationCoords().Latitude);
		Assert.Equal(at.Longitude, PlayerData.GetBaseData().GetLocationCoords().Longitude);
		Assert.Equal(buildings, Buildings());
	}
}
