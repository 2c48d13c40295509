/*
 * Sets up and plays back a recorded attack on a base. Init stores the attack's data and fills the
 * header labels. OnBuildBase puts the map into a fixed, single-base mode and starts road and AI
 * generation. OnAIBuilt runs once the AI feature exists: it creates the base, trims the spawn
 * points, adds battle components and starts the battle. The screen-transition callbacks then start
 * ReplayManager playback, and Update advances it with the battle's elapsed time until it reports
 * the end. OnBattleEnded fills the result labels, and OnDestroyBase removes what the build
 * created.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ReplayAttackScreen : MonoBehaviour
{
	private BaseData 				m_baseData;
	/// <summary>
	/// Kept from Init and used twice: BattleRewardsController is initialised with it, and its medal
	/// cost is shown when the base survives.
	/// </summary>
	private GetAttackDataLogic.AttackResults m_rewards;

	private TankInventory 				m_attackerTankInventory;
	private UILabel 				m_attackerName;
	private UILabel 				m_attackDate;
	private PlayerFlag				m_attackerFlag;
	private UILabel					m_oilLostLabel;
	private UILabel					m_metalLostLabel;
	private	GameObject				m_medalsWon;
	private	GameObject				m_medalsLost;

	/// <summary>
	/// Switched to "ReplayStart" when the screen slides in and to "ReplayEnd" when the battle ends.
	/// </summary>
	private GOStateMachine			m_stateMachine = null;

	/// <summary>
	/// Used for both zoom bounds as well as the zoom itself. At 18.0 the extents are 18..18, which
	/// locks the zoom; at 18.5 they would be 18..19.
	/// </summary>
	public float zoomLevel = 18.0f;
	/// <summary>
	/// Cleared at the start of OnBuildBase and set only at the end of OnAIBuilt, so it is true only
	/// after the whole base and its battle components exist.
	/// </summary>
	public bool baseBuilt = false;
	/// <summary>
	/// Gates replay updates and gesture forwarding. It becomes true two seconds after playback
	/// starts and false when playback reports the end or the battle ends.
	/// </summary>
	private bool m_playing;

	/// <summary>
	/// Treated as seconds by the seed arithmetic in OnAIBuilt.
	/// </summary>
	private int 					m_attackTime;

	void Awake()
	{
		// Child lookups by fixed object names, so renaming those objects in the prefab breaks
		// these references.
		m_stateMachine = gameObject.GetComponent<GOStateMachine>();
		m_attackerName = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_PlayerName");
		m_attackDate = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_AttackDate");
		m_attackerFlag = GameObjectUtils.GetChildComponent<PlayerFlag>(transform, "Flag");
		m_oilLostLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_OilLabel");
		m_metalLostLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_MetalLabel");
		m_medalsWon = GameObjectUtils.FindChildGameObject( transform, "CODE_MedalsWon" );
		m_medalsLost = GameObjectUtils.FindChildGameObject( transform, "CODE_MedalsLost" );
	}

	/// <summary>
	/// Must run after Awake and before OnBuildBase, which reads the base data and tank inventory
	/// stored here; attackTime also seeds spawn-point culling.
	/// </summary>
	public void Init(BaseData baseData, GetAttackDataLogic.AttackResults rewards, string attackerName, string attackerCountry, int attackTime, TankInventory inventory)
	{
		m_baseData = baseData;
		m_playing = false;

		m_attackerTankInventory = inventory;

		m_attackerName.text = attackerName;
		m_attackTime = attackTime;
		m_attackDate.text = NGUIUtils.GetNiceDateTime(attackTime);
		m_attackerFlag.Init(attackerCountry);
		m_rewards = rewards;
	}

	// Create the enemy base (and indicate that it is to be attacked)
	public void OnBuildBase()
	{
		// Turning tile rendering off and focusing a single POI keeps the map to the attacked base
		// only.
		BaseBorder.Instance().SwitchOff();
		// surity
		baseBuilt = false;
		// @@BATTLESTART
		AirstrikeController.Instance().Init();

		// set damage for base objects from saved state
		m_baseData.Repair();

		MapCoord baseCoords = m_baseData.GetLocationCoords();
		Debug.Log("BaseScreen: Base " + baseCoords);

		TileManager.Instance().SetTileRendering(false);
		// POI caching is switched off right after the base POI is created and focused.
		MapPOI baseMapPoi = MapController.Instance().CreatePOI(baseCoords, m_baseData.GetPlayerID(), true);
		MapController.Instance().SetPoiFocus(baseMapPoi);
		MapController.Instance().SetShouldCachePois(false);

		MapController.Instance().SetCoords(baseCoords.Latitude, baseCoords.Longitude);
		// Floor and ceiling of the same value give a zoom range that is at most one level wide.
		MapController.Instance().SetZoomExtents(Mathf.Floor(zoomLevel), Mathf.Ceil(zoomLevel));
		MapController.Instance().SetZoom(zoomLevel, true);
		// POI, road and AI features are set to manual updates, so they are built only by the
		// explicit Build calls below.
		MapController.Instance().SetFeatureUpdateFrequency(MapController.Feature.POI, MapController.UpdateFrequency.Manual);
		MapController.Instance().SetFeatureUpdateFrequency(MapController.Feature.Roads, MapController.UpdateFrequency.Manual);
		MapController.Instance().SetFeatureUpdateFrequency(MapController.Feature.AI, MapController.UpdateFrequency.Manual);

		MapAiPathGenerator.Instance().createSpawnPointGameObjects = true;
		MapAiPathGenerator.Instance().m_buildAstarPathfinding = true;
		MapAiPathGenerator.Instance().m_reconnectGraphAfterCreateSpawnpoints = true;

		// Pools are sized from the attacker's tank inventory that Init stored, so Init must have
		// run first.
		IngamePoolManager.Instance().InitPools(m_attackerTankInventory);

		// The callback is registered before BuildAI so it is in place when the AI feature
		// finishes. OnAIBuilt removes it again, so it fires only once per build.
		MapController.Instance().AddFeatureGeneratedCallback(MapController.Feature.AI, OnAIBuilt);
		MapController.Instance().BuildScrollableFeatures();

		MapController.Instance().BuildRoads();
		MapController.Instance().BuildAI();

		CameraUseChildrenAsKeyframes.Instance().SetKeyframe("Tilted");
	}

	private void SetupBuilding(BuildingMapObject building)
	{
		BuildingInstance instance = building.GetBuildingInstance();
		BuildingDefinition defintion = BuildingStore.Instance().FindBuilding(instance.m_defID);
		// Gives each building battle components with the health taken from its own definition.
		BuildingsController.AddBattleComponents(building.gameObject, 12, defintion.m_health);
	}

	private void SetupConstruction(ConstructionMapObject building)
	{
		BuildingsController.AddBattleComponents(building.gameObject, 12, 1);		// We give them a health of 1, becase it triggers the construction animation
	}

	private void OnAIBuilt()
	{
		BuildingsController.Instance().ForceBuildingsToNeutral(true, true);
		// Unregistering here keeps a later AI rebuild from creating a second base.
		MapController.Instance().RemoveFeatureGeneratedCallback( MapController.Feature.AI, OnAIBuilt );

		BuildingsController buildingsManager = BuildingsController.Instance();
		GameObject baseObject = buildingsManager.CreateBase(m_baseData, false);

		// The base level indexes the base parameter table, which supplies both the spawn-point cap
		// and the base health.
		BaseParams.BaseDefinition baseDefinition = GameParams.Instance().m_baseParams.m_params[m_baseData.GetBaseLevel()];
		int maxSpawnPoints = baseDefinition.m_maxSpawnPoints;
		// The seed makes spawn-point culling depend only on the attack time and the order of the
		// spawner list. Playback version 8 uses whole weeks: 1,209,600 s is 14 days, which gives a
		// seed of 2. This also resets Unity's global random state for everything after it.
		if(ReplayManager.Instance().GetPlaybackVersion() == 8)
		{
			Debug.LogWarning("Old replay version. Using old spawn point random seed");
			int seedTime = (int)(m_attackTime * (1.0f / 86400.0f));
			Random.seed = seedTime / 7;	//One week
		}
		else
		{
			// Newer versions use whole hours of attackTime, e.g. 60,000 s (1,000 min) gives seed
			// 16.
			int seedTime = m_attackTime / 60;
			Random.seed = seedTime / 60;	//One hour
		}

		List<AttackerSpawner> spawnPoints = new List<AttackerSpawner>(TrackedObject<AttackerSpawner>.GetInstances());
		// Random spawners are destroyed until at most maxSpawnPoints remain. The random range's
		// upper bound is exclusive for ints, so the index is always valid. Nothing is removed when
		// the count is already at or below the cap.
		while(spawnPoints.Count > maxSpawnPoints)
		{
			int index = Random.Range(0, spawnPoints.Count);
			Object.Destroy(spawnPoints[index].gameObject);
			spawnPoints.RemoveAt(index);
		}

		BuildingsController.AddBattleComponents(baseObject, 12, baseDefinition.m_health);
		// The base gets the same battle components as other buildings, plus handlers for its own
		// destruction and for alerting allies.
		baseObject.AddComponent<KillBaseOnDestroyed>();

		baseObject.AddComponent<InformAlliesOfThreat>();

		foreach (BuildingMapObject building in buildingsManager.m_buildings)
		{
			SetupBuilding(building);
		}
		foreach (ConstructionMapObject building in buildingsManager.m_constructions)
		{
			SetupConstruction(building);
		}

		foreach(AttackerSpawner spawner in TrackedObject<AttackerSpawner>.GetInstances())
		{
			// Reparenting the surviving spawners under one container lets OnDestroyBase remove
			// them all by iterating that container.
			spawner.transform.parent = SpawnPointsContainer.Instance().transform;
		}
			
		IncidentalDecorationGenerator.Instance().GenerateDecorationPositions();

		BattleRewardsController.Instance().Init(m_baseData, m_rewards);

		baseBuilt = true;
		// The battle is started only after the base, buildings and spawners are ready.
		BattleController.Instance().StartOfBattle();

		// customise garrison behaviour once gameplay starts
		foreach(GarrisonInGame garrison in TrackedObject<GarrisonInGame>.GetInstances())
			garrison.StartAttackMode();
	}

	private void OnTransitionToScreenStarted()
	{
		BattleHUDController.Instance().Init(transform, true);

		// Sets the replay HUD and the start state as the screen begins to appear. Playback itself
		// waits for the transition to finish.
		m_stateMachine.SetState("ReplayStart");
	}

	private void OnTransitionToScreenFinished()
	{
		StartCoroutine(StartPlayingReplay());
	}

	void OnTransitionAwayFromScreenStarted()
	{
		// Restores normal game speed whenever the screen is left.
		Time.timeScale = 1.0f;
	}

	IEnumerator StartPlayingReplay()
	{
		ReplayManager.Instance().StartPlayback();
		yield return new WaitForSeconds(2.0f);		// wait for the screen to slide off

		m_playing = true; 
	}

	void Update()
	{
		if(m_playing)
		{
			// UpdatePlayback's result decides whether playback continues. Once it returns false,
			// updates stop until playback is started again.
			m_playing = ReplayManager.Instance().UpdatePlayback(BattleController.Instance().GetTimeElapsed());
		}
	}

	public void OnDestroyBase()
	{
		// Undoes OnBuildBase and OnAIBuilt in one go: airstrike, buildings, units, spawners, pools
		// and decorations.
		AirstrikeController.Instance().CancelAirstrike(true);
		BuildingsController.Instance().DestroyAll();
		UnitsContainer.Instance().DestroyAll();
		foreach(Transform spawner in SpawnPointsContainer.Instance().transform)
		{
			// Object.Destroy is deferred to the end of the frame, so removing children while
			// iterating the container's transform does not disturb the loop.
			Object.Destroy(spawner.gameObject);
		}
		IngamePoolManager.Instance().DestroyPools();
		IncidentalDecorationGenerator.Instance().Clear();
	}

	private void OnDrag(Vector2 delta)
	{
		if(m_playing)
		{
			SendMessage("OnDragGesture", delta);		// Broadcasting doesn't work on disabled scripts, so manually do it here
		}
	}

	private void OnZoomStart()
	{
		if(m_playing)
		{
			SendMessage("OnZoomGestureStart");		// Broadcasting doesn't work on disabled scripts, so manually do it here
		}
	}

	private void OnZoom(float zoom)		// Zoom is the zoom scale, 1 when th efingers are first put down
	{
		if(m_playing)
		{
			SendMessage("OnZoomGesture", zoom);		// Broadcasting doesn't work on disabled scripts, so manually do it here
		}
	}

	private void OnExit()
	{
		Time.timeScale = 1.0f;
		// The time scale is reset before playback stops and the game returns to the local base
		// state.
		ReplayManager.Instance().StopPlayback();
		GameStateController.Instance().SwitchToState( GameStateController.eState.LocalBase );
	}

	public void OnBattleEnded(int oilCaptured, int metalCaptured , int medalsCaptured, int starsCaptured)
	{
		// Captured oil and metal are shown as what the defender lost.
		m_oilLostLabel.text = NGUIUtils.GetNiceNumber(oilCaptured);
		m_metalLostLabel.text = NGUIUtils.GetNiceNumber(metalCaptured);
		
		bool baseDestroyed = BattleController.Instance().IsBaseDestroyed();
		// reward description
		if( baseDestroyed )
		{
			m_medalsWon.SetActive( false );
			// When the base was destroyed, the "lost" panel shows the captured medals negated: 25
			// is shown as "-25".
			m_medalsLost.SetActive( true );

			UILabel label = GameObjectUtils.GetChildComponent<UILabel>(m_medalsLost.transform, "CODE_MedalLabel");
			label.text = (-medalsCaptured).ToString();
		}
		else
		{
			m_medalsWon.SetActive( true );
			m_medalsLost.SetActive( false );

			UILabel label = GameObjectUtils.GetChildComponent<UILabel>(m_medalsWon.transform, "CODE_MedalLabel");
			// When the base survived, the "won" panel shows the reward medal cost with a plus sign
			// instead of the captured count.
			label.text = "+" + m_rewards.m_medalCost;
		}

		m_stateMachine.SetState("ReplayEnd");
		// Stops Update from advancing playback after the end state is shown.
		m_playing = false;
	}
}
