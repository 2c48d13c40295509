/*
 * Follows the world map from account creation: map tiles and road vectors kept in each device's
 * TileCache folder, the road graph built from nav points, places and nearby bases fetched through
 * server logics, and travel tickets paid for in oil. Several tests start the same device a second
 * time to show that tiles, roads, oil and tickets come back from disk or the server without being
 * downloaded again.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using DalvoVik.OSM;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

// The world map from the start: tiles, roads and the road graph, the places and bases around, and travel.
public class MapTests : GameRun
{
	private static int TilesShown()
	{
		// A tile counts as shown only when its renderer is enabled and has a texture loaded.
		return TileManager.Instance().GetComponentsInChildren<MapTile>().Count(t => t.renderer.enabled && t.renderer.material.mainTexture != null);
	}

	private static int Tickets()
	{
		// The ticket store is private, so it is read by reflection and counted as an ICollection.
		return ((ICollection)typeof(TicketData).GetField("m_tickets", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(PlayerData.GetTicketData())).Count;
	}

	/// <summary>
	/// Submits the logic, steps frames until it finishes, fails the test unless it succeeded, and
	/// returns it so its results can be read.
	/// </summary>
	private static T Finished<T>(T logic) where T : TransactionLogic
	{
		logic.Submit();
		RunUntil(logic.IsFinished);
		Assert.True(logic.HasSucceded());
		return logic;
	}

	[Fact]
	public void TheBasesMapHasItsRoadsDrawnAndTheirGraphBuiltAndTheNextStartReadsThemFromTheDisk()
	{
		EnterNewBase("phone", "Ann");
		// The tiles of the chosen spot were shown at the base's zoom, and kept.
		Assert.NotEmpty(Directory.GetFiles(Path.Combine(m_dir, "phone", "TileCache", "GameMap", "cache", "18"), "*.png", SearchOption.AllDirectories));
		Assert.Contains(PoiVectorRenderer.Instance().GetComponentsInChildren<BatchLineRenderer>(), r => r.GetComponent<MeshFilter>().mesh.vertices.Length > 0);
		NavPointManager.Connection[] roads = NavPointManager.Instance().GetGoodConnections();
		Assert.Contains(roads, c => c.a.GetStreetName(c.b) == "High Street");
		int points = NavPointManager.Instance().GetPoints().Length;
		// The first A* graph has exactly one node per nav point.
		Assert.Equal(points, AstarPath.active.graphs[0].nodes.Length);
		Assert.Single(Directory.GetFiles(Path.Combine(m_dir, "phone", "TileCache", "vector"), "BASE_ANN_*.vec"));
		// The way service's tile (OSM XML of highways) holds roads, not land-use areas.
		MapUtils.GetTiles(PlayerData.GetBaseData().GetLocationCoords(), 13, out int x, out int y);
		// This fetches the way service's tile at zoom 13 for the base's location.
		WWW ways = new WWW(MapSettings.GetTileWaysUrl(x, y, 13));
		RunUntil(() => ways.isDone);
		MapTileWays tile = new MapTileWays(x, y, 13);
		// The downloaded bytes are handed straight to the tile as a successful download.
		tile.WaysDownloaded(true, ways.bytes);
		Assert.NotEmpty(tile.Ways.Values);
		Assert.All(tile.Ways.Values, w => Assert.Equal(MapWay.eAreaFlag.NONE, w.areaFlag));

		Start("phone");
		bool downloaded = false;
		RunUntil(() =>
		{
			// The flag is ORed on every frame, so a busy vector loader in any frame before the
			// base is reached counts as a download.
			downloaded |= R2Vector.Instance().IsBusy();
			return InLocalBase();
		});
		Assert.False(downloaded);
		// Road and node counts match the first start, so the graph was rebuilt from the cached
		// vectors.
		Assert.Equal(roads.Length, NavPointManager.Instance().GetGoodConnections().Length);
		Assert.Equal(points, AstarPath.active.graphs[0].nodes.Length);
	}

	[Fact]
	public void TheNextStartReadsTheTilesFromTheDiskCache()
	{
		CreateAccount("phone", "Bob");
		// At ChooseBase the map shows 25 tiles, all of them downloaded on this first start.
		RunUntil(() => TilesShown() == 25);
		Assert.Equal(25, MapTileDownloader.Instance().TotalTilesDownloaded);
		Start("phone");
		RunUntil(() => InChooseBase() && TilesShown() == 25);
		// The second start shows the same 25 tiles with no downloads, so each came from the disk
		// cache.
		Assert.Equal(0, MapTileDownloader.Instance().TotalTilesDownloaded);
	}

	[Fact]
	public void ThePlacesAndTheOtherPlayersBasesAroundAreListed()
	{
		EnterNewBase("tablet", "Rival");
		// Novice keeps no medals; only Rival is given 40, which is what the opponents check below
		// expects.
		EnterNewBase("laptop", "Novice", 50.8264f, -0.1403f);
		m_server.SetMedals("RIVAL", 40);
		CreateAccount("phone", "Cyd");
		MapCoord here = MapController.Instance().GetCoords();
		int x, y;
		MapUtils.GetTiles(here, MapSettings.POI_TILE_ZOOM, out x, out y);
		GetLocalPOIStatesLogic states = Finished(new GetLocalPOIStatesLogic(x, y, 0));
		MapPOI pub = Assert.Single(states.GetPOIs(), p => p.name == "The Anchor");
		Assert.Equal(MapPOI.eType.PUB, pub.type);
		Assert.Equal(states.GetPOIs().Length, states.GetPOIStates().Count);
		// Both logics list the same place IDs in the same order.
		Assert.Equal(states.GetPOIs().Select(p => p.id), Finished(new GetLocalPOIListLogic(x, y)).GetPOIs().Select(p => p.id));
		Finished(new CreatePOILogic(pub.id));
		Finished(new GetLocalBaseListLogic());
		// Bases with fewer than 5 medals are left out.
		GetOpponentsInAreaLogic opponents = Finished(new GetOpponentsInAreaLogic(new MapCoord(here.Latitude - 0.01f, here.Longitude - 0.01f), new MapCoord(here.Latitude + 0.01f, here.Longitude + 0.01f), 30));
		LiteBaseData rival = Assert.Single(opponents.m_bases);
		Assert.Equal("RIVAL", rival.m_playerID);
		Assert.Equal(40, rival.m_medals);
	}

	[Fact]
	public void ATicketToAnotherCityIsPaidForInOil()
	{
		CreateAccount("phone", "Dina");
		GetTravelDataLogic travel = Finished(new GetTravelDataLogic("GB"));
		string eastcliff = travel.m_regionInfo.Values.Single(r => r.m_name == "Eastcliff").m_regionID;
		Finished(new BuyTravelTicketLogic(eastcliff, 500));
		// The starting 1500 oil less the 500 ticket leaves 1000.
		Assert.Equal(1000, PlayerData.GetResourceInventory().GetOil());
		Assert.Equal(1, Tickets());
		Start("phone");
		RunUntil(InChooseBase);
		// After a restart the server's account still holds 1000 oil and one ticket.
		Assert.Equal(1000, PlayerData.GetResourceInventory().GetOil());
		Assert.Equal(1, Tickets());
	}

	[Fact]
	public void ATicketIsRefusedWithTooLittleOil()
	{
		CreateAccount("phone", "Eddy");
		// Three tickets to the same city (each replacing the last) take the 1500 oil, so the fourth is refused.
		foreach (string city in new string[] { "GB:ENG:1001", "GB:ENG:1001", "GB:ENG:1001", "GB:ENG:1002" })
		{
			Finished(new BuyTravelTicketLogic(city, 500));
		}
		Assert.Equal(1, Tickets());
		// The client spends the oil before the reply; the server, which refused, kept what was left.
		Start("phone");
		RunUntil(InChooseBase);
		Assert.Equal(0, PlayerData.GetResourceInventory().GetOil());
		// Only one ticket is kept because each purchase replaces the last.
		Assert.Equal(1, Tickets());
	}
}
