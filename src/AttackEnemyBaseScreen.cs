/*
 * Sets up and tears down an attack on another player's base on the live map. OnBuildBase repairs
 * the base data, centres and locks the map on the base, switches map features to manual updates
 * and requests road and AI generation. When AI generation finishes, OnAIBuilt trims the spawn
 * points, spawns the base, starts replay recording and the battle, and sets baseBuilt.
 * OnDestroyBase removes what the build created. Touch gestures are forwarded to the airstrike
 * controller and rebroadcast as gesture messages, and battle-phase messages update the pre-battle
 * label and swap the exit and retreat buttons.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AttackEnemyBaseScreen : MonoBehaviour
{
	private BaseData m_baseData;
	private GetAttackDataLogic.AttackResults m_rewards;
	/// <summary>
	/// The floor and ceiling of this value bound the allowed zoom. The default of 18 locks zoom at
	/// exactly 18, while 18.5 would allow 18 to 19.
	/// </summary>
	public float zoomLevel = 18;
	/// <summary>
	/// False from the start of OnBuildBase until the end of OnAIBuilt, so it stays false while map
	/// features are still generating.
	/// </summary>
	public bool baseBuilt;
	
	private UILabel m_preBattleLabel;
	
	private GameObject m_exitButton;
	private GameObject m_retreatButton;

    private GameObject m_appExitButton;
	
	void Awake()
	{
		m_preBattleLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "PreBattleLabel");
		m_exitButton = GameObjectUtils.FindChildGameObject(transform, "CODE_ExitButton");
		m_retreatButton = GameObjectUtils.FindChildGameObject(transform, "CODE_RetreatButton");
		m_appExitButton = GameObjectUtils.FindChildGameObject(transform, "CODE_AppExitButton");
	}
	
	public void Init(BaseData baseData, GetAttackDataLogic.AttackResults results)
	{
		m_baseData = baseData;
		m_rewards = results;

		ShowExitButton(true);
        // The app exit button is shown only during a tutorial lesson.
        m_appExitButton.SetActive(TutorialController.Instance().IsInLesson());
	}
	
	void ShowExitButton(bool toggle)
	{
		m_exitButton.SetActive(toggle);
		m_retreatButton.SetActive(!toggle);
	}

	public void OnBuildBase()
	{
		BaseBorder.Instance().SwitchOff();
		baseBuilt = false;
		
		AirstrikeController.Instance().Init();

		m_baseData.Repair();
		
		MapCoord coord = m_baseData.GetLocationCoords();
		
		TileManager.Instance().SetTileRendering(false);
		
		MapPOI poi = MapController.Instance().CreatePOI(coord, m_baseData.GetPlayerID(), true);
		MapController.Instance().SetPoiFocus(poi);
		MapController.Instance().SetShouldCachePois(false);
		
		MapController.Instance().SetZoomExtents(Mathf.Floor(zoomLevel), Mathf.Ceil(zoomLevel));
		MapController.Instance().SetZoom(zoomLevel, true);
		MapController.Instance().SetCoords(coord.Latitude, coord.Longitude);
		
		MapController.Instance().SetFeatureUpdateFrequency(MapController.Feature.POI, MapController.UpdateFrequency.Manual);
		MapController.Instance().SetFeatureUpdateFrequency(MapController.Feature.Roads, MapController.UpdateFrequency.Manual);
		MapController.Instance().SetFeatureUpdateFrequency(MapController.Feature.AI, MapController.UpdateFrequency.Manual);
		
		MapAiPathGenerator.Instance().createSpawnPointGameObjects = true;
		MapAiPathGenerator.Instance().m_buildAstarPathfinding = true;
		MapAiPathGenerator.Instance().m_reconnectGraphAfterCreateSpawnpoints = true;
		
		IngamePoolManager.Instance().InitPools(PlayerData.GetTankInventory());

		// The callback is registered before BuildAI is called, so a callback fired during that
		// call is still received; OnAIBuilt unregisters it.
		MapController.Instance().AddFeatureGeneratedCallback(MapController.Feature.AI, OnAIBuilt);

		MapController.Instance().BuildScrollableFeatures();
		MapController.Instance().BuildRoads();
		MapController.Instance().BuildAI();
		
		// force the camera to a tilted keyframe
		CameraUseChildrenAsKeyframes.Instance().SetKeyframe("Tilted");
		
		OnPreBattleState();
	}
	
	void SetupBuilding(BuildingMapObject building)
	{
		BuildingInstance instance = building.GetBuildingInstance();
		BuildingDefinition def = BuildingStore.Instance().FindBuilding(instance.m_defID);
		// Buildings take their health from their building definition, while constructions below
		// always get health 1.
		BuildingsController.AddBattleComponents(building.gameObject, 12, def.m_health);
	}

	void SetupConstruction(ConstructionMapObject building)
	{
		BuildingsController.AddBattleComponents(building.gameObject, 12, 1);
	}
	
	void OnAIBuilt()
	{
		BaseParams.BaseDefinition def = GameParams.Instance().m_baseParams.m_params[m_baseData.GetBaseLevel()];
		
		int maxSpawnPoints = def.m_maxSpawnPoints;
		
		// the choice of spawn points changes weekly for record version 8, otherwise hourly
		if (ReplayManager.Instance().GetRecordVersion() == 8)
		{
			int dayCount = (int) ServerTime.GetCurrentTimeInDays();
			UnityEngine.Random.seed = dayCount / 7;
		}
		else
		{
			int minutes = (int) ServerTime.GetCurrentTimeInMinutes();
			UnityEngine.Random.seed = minutes / 60;
		}
		
		List<AttackerSpawner> spawnPoints = new List<AttackerSpawner>(TrackedObject<AttackerSpawner>.GetInstances());
		
		// Random spawners are destroyed until at most maxSpawnPoints remain. Each one is also
		// dropped from the local list so the random index stays in range. When there are already
		// few enough, nothing is removed.
		while (spawnPoints.Count > maxSpawnPoints)
		{
			int index = UnityEngine.Random.Range(0, spawnPoints.Count);
			
			GameObject.Destroy(spawnPoints[index].gameObject);
			
			spawnPoints.RemoveAt(index);
		}
		
		
		// tell the buildings that they are on the same team
		BuildingsController.Instance().ForceBuildingsToNeutral(true, true);
		
		// Unregistering here keeps a later AI generation from running this whole setup a second
		// time.
		MapController.Instance().RemoveFeatureGeneratedCallback(MapController.Feature.AI, OnAIBuilt);
		
		// spawn the base
		BuildingsController controller = BuildingsController.Instance();
		GameObject gameBase = controller.CreateBase(m_baseData, false);
		
		// Recording starts only once the base exists, and captures the base, the attacker, the
		// inventory and the available rewards before StartOfBattle.
		ReplayManager.Instance().StartRecording();
		ReplayManager.Instance().RecordBaseData(m_baseData);
		ReplayManager.Instance().RecordAttackerData(PlayerData.GetPlayerID(), PlayerData.GetRegionData().GetCountryID(), PlayerData.GetTankInventory());
		ReplayManager.Instance().RecordAvailableRewards(m_rewards);
		BattleController.Instance().RecordBattleMultipliers();
		
		gameBase.AddComponent<KillBaseOnDestroyed>();
		gameBase.AddComponent<InformAlliesOfThreat>();
		BuildingsController.AddBattleComponents(gameBase, 12, def.m_health);
		
		// start the battle
		BattleController.Instance().StartOfBattle();
		
		// setup the buildings
		foreach (BuildingMapObject building in controller.m_buildings)
		{
			SetupBuilding(building);
		}
		
		foreach (ConstructionMapObject building in controller.m_constructions)
		{
			SetupConstruction(building);
		}
		
		// setup the garrison
		foreach (GarrisonInGame garrison in TrackedObject<GarrisonInGame>.GetInstances())
		{
			garrison.StartAttackMode();
		}
		
		// change the parent of the attack units
		foreach (AttackerSpawner spawner in (TrackedObject<AttackerSpawner>.GetInstances()))
		{
			// Reparenting the spawners under the shared container is what lets OnDestroyBase find
			// and destroy them later.
			spawner.transform.parent = SpawnPointsContainer.Instance().transform;
		}
		
		IncidentalDecorationGenerator.Instance().GenerateDecorationPositions();
		
		BattleRewardsController.Instance().Init(m_baseData, m_rewards);
		
		baseBuilt = true;
	}
	
	private void OnTransitionToScreenStarted()
	{
		AchievementNotificationWidget.Instance().Init(transform);
		BattleHUDController.Instance().Init(transform, true);
	}
	
	public void OnDestroyBase()
	{
		AirstrikeController.Instance().CancelAirstrike(true);
		BuildingsController.Instance().DestroyAll();
		UnitsContainer.Instance().DestroyAll();
		
		// remove all of the attack units
		foreach (Transform child in SpawnPointsContainer.Instance().transform)
		{
			// Unity's GameObject.Destroy takes effect at the end of the frame, so the child
			// collection does not change while this loop iterates it.
			GameObject.Destroy(child.gameObject);
		}
		
		IngamePoolManager.Instance().DestroyPools();
		
		IncidentalDecorationGenerator.Instance().Clear();
	}
	
	// touch input
	void OnDrag(Vector2 delta)
	{
		// DontRequireReceiver avoids an error if the airstrike controller has no handler. The
		// plain SendMessage on the next line expects some component on this object to handle
		// OnDragGesture.
		AirstrikeController.Instance().SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
		
		SendMessage("OnDragGesture", delta);
	}
	
	void OnZoomStart()
	{
		// Any zoom gesture cancels a pending airstrike before the gesture is rebroadcast.
		AirstrikeController.Instance().CancelAirstrike(false);
		
		SendMessage("OnZoomGestureStart");
	}
	
	void OnZoom(float zoom)
	{
		AirstrikeController.Instance().CancelAirstrike(false);
		
		SendMessage("OnZoomGesture", zoom);
	}
	
	void OnPress(bool press)
	{
		AirstrikeController.Instance().SendMessage("OnPress", press, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnClick()
	{
		AirstrikeController.Instance().SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
	
	void OnRetreat()
	{
		// Retreat is ignored during tutorial lessons.
		if (TutorialController.Instance().IsInLesson())
		{
			return;
		}
		
		// Once any attacker has been spent, the dialog offers ending the battle; otherwise it
		// offers cancelling it. The matching BattleController handler is passed to the dialog.
		if (BattleController.Instance().HasSpentAnyAttackers())
		{
			ConfirmationScreen.ShowDialog(Localization.Get("TEXT_EndBattle"), 
				Localization.Get("TEXT_EndBattle_Text"), 
				BattleController.Instance().OnRetreat);
		}
		else
		{
			ConfirmationScreen.ShowDialog(Localization.Get("TEXT_CancelBattle"), 
				Localization.Get("TEXT_CancelBattle_Text"), 
				BattleController.Instance().OnCancelBattle);
		}
	}
	
	void OnPreBattleState()
	{
		m_preBattleLabel.text = Localization.Get("TEXT_Deploy_Units_Label");
	}

	void OnBattleCountdown(float timeLeft)
	{
		// The countdown rounds up, so 2.3 seconds left shows 3.
		m_preBattleLabel.text = Localization.Get("TEXT_Battle_Starting_In_Seconds", Mathf.CeilToInt(timeLeft));
	}

	void OnBattleStart()
	{
		m_preBattleLabel.text = string.Empty;
		
		// After the battle starts, only the retreat button is visible; OnBaseDestroyed brings the
		// exit button back.
		ShowExitButton(false);
	}

	void OnBaseDestroyed()
	{
		ShowExitButton(true);
	}
}
