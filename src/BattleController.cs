/*
 * Runs one tank battle from countdown to result: it spawns attacker and defender tanks and adds
 * their components, runs the countdown, battle and airstrike timers, counts spent and lost units,
 * and ends the battle by submitting results or showing the point-of-interest results screen.
 * StartOfBattle resets the per-battle state. The first attacker spawn or the end of the countdown
 * then calls BattleStarted, and all end paths go through m_battleFinished so the ending runs only
 * once. Spawns, battle start, end of battle and multipliers are recorded as replay events: each
 * public method records a method name and a parameter list, then runs that private method with the
 * same list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using TanksLSConstants;
using Algorithms;
using Math = System.Math;

public class BattleController : MonoBehaviour
{
	/// <summary>
	/// Seconds of real time added to the start time in StoreBattleStartTime to make the abort
	/// deadline. 900 s is 15 minutes, after which UpdateBattleTimer abandons a recorded battle that
	/// is past the tutorial.
	/// </summary>
	private const float REALTIME_THRESHOLD_ABORT_BATTLE = 900.0f;

	public AttackTankSelectionPanelV3	m_attackTankPanel;

	/// <summary>
	/// Set by Awake, so the most recent Awake wins and Instance() returns null before any Awake has
	/// run.
	/// </summary>
	private static BattleController	g_instance;

	/// <summary>
	/// An empty name means a point-of-interest attack: defenders forward input to the AttackPoi
	/// screen and EndOfBattle shows POI results. A name equal to the player ID is treated as
	/// attacking one's own base.
	/// </summary>
	public string m_defenderName;
	/// <summary>
	/// When set, StartOfBattle takes the battle time from m_baseBattleTimes by base level. When
	/// null, it uses m_poi, which then must be set.
	/// </summary>
	public BaseData	m_baseData;
	public MapPOI m_poi;

	/// <summary>
	/// Starts true, so the timers in Update do nothing and SpawnAttacker returns null until
	/// StartOfBattle clears it.
	/// </summary>
	private bool m_battleFinished = true;
	/// <summary>
	/// Total battle length. It grows by m_timePerBuilding together with m_battleTimeLeft, so
	/// GetTimeElapsed (total minus left) is not changed by time bonuses.
	/// </summary>
	private float m_battleTime = 120.0f;
	public float m_preBattleTime = 30.0f;

	/// <summary>
	/// Destroyed building ids; OnBuildingDestroyed keeps them unique. Construction ids are added
	/// without a duplicate check.
	/// </summary>
	private List<int> m_destroyedBuildings = new List<int>();
	private List<int> m_destroyedConstructions = new List<int>();

	/// <summary>
	/// These objects are sent to tanks through OnSetMultipliers and updated in place by
	/// SetPowerupEffects and SetBattleMultipliers; they are never replaced.
	/// </summary>
	private BattleController.PowerupMultipliers m_attackerMultipliers = new BattleController.PowerupMultipliers();
	private BattleController.PowerupMultipliers m_defenderMultipliers = new BattleController.PowerupMultipliers();

	private ReplayableObject m_replayable;
	private FinishBattleLogic m_finishBattleLogic;

	private float m_battleTimeLeft;
	private float m_preBattleTimeLeft;
	/// <summary>
	/// Real-time stamp of the previous timer update. UpdateBattleTimer measures the frame from it
	/// instead of from Time.deltaTime.
	/// </summary>
	private	float m_realtimeLastFrame;

	public float m_airstrikeCooldown = 10.0f;
	/// <summary>
	/// Counts down in UpdateAirstrikeTimer; an airstrike launch is allowed only once it is zero or
	/// below.
	/// </summary>
	private float m_airstrikeCooldownLeft;

	/// <summary>
	/// Both tables are indexed by level and clamped to the last entry. With 4 entries, level 6 uses
	/// index 3.
	/// </summary>
	public float[] m_poiBattleTimes;
	public float[] m_baseBattleTimes;

	public int m_timePerBuilding = 20;

	private bool m_baseDestroyed;
	/// <summary>
	/// Taken from the whole tank inventory at StartOfBattle and lowered by one for each lost tank
	/// or finished airstrike. At zero the battle ends, or during the tutorial 5 tanks are added.
	/// </summary>
	private int m_attackerTankCount;

	/// <summary>
	/// Set only by OnRetreat. It chooses the POI result text and is stored in the end-of-battle
	/// replay event.
	/// </summary>
	private bool m_retreated = false;

	private BatchLineRenderer m_pathRenderer;

	/// <summary>
	/// Real-time deadline set by StoreBattleStartTime and checked while the battle clock runs.
	/// </summary>
	private float m_battleAbortRealtime;

	/// <summary>
	/// A value type held in a public field. Members changed through m_battleAnalytics update the
	/// field itself, but a copy read by a caller does not follow later changes.
	/// </summary>
	public struct BattleAnalytics
	{
		public int manualLocationOrders;
		public int manualTargetOrders;

		public float maxDamageAttemptedAttacker;
		public float maxDamageAttemptedDefender;

		/// <summary>
		/// Elapsed battle seconds at the moment OnBaseDestroyed ran.
		/// </summary>
		public float baseDestroyBattleTime;

		public void Reset()
		{
			manualLocationOrders = 0;
			manualTargetOrders = 0;
			maxDamageAttemptedAttacker = 0.0f;
			maxDamageAttemptedDefender = 0.0f;
			baseDestroyBattleTime = 0.0f;
		}
	}

	public BattleAnalytics m_battleAnalytics = new BattleAnalytics();

	/// <summary>
	/// 1.0 is neutral. SetPowerupEffects sets armour to 1 minus a damage reduction, and damage and
	/// speed to 1 plus an increase.
	/// </summary>
	public class PowerupMultipliers
	{
		public float damage		= 1.0f;
		public float armour		= 1.0f;
		public float speed		= 1.0f;
	}

	/// <summary>
	/// Number of UseUnit calls this battle. Every third call submits the tank usage, and zero at
	/// time-up makes the battle cancel instead of end.
	/// </summary>
	private int m_totalUnitsUsed;

	/// <summary>
	/// Per-definition use counts. Each increment stores a new SecureInt built from the old value
	/// plus one.
	/// </summary>
	private Dictionary<TankDefinition, SecureInt> m_usedTanks = new Dictionary<TankDefinition, SecureInt>();

	/// <summary>
	/// A float compared with the int count by equality. Because the count moves by one, 10f is
	/// matched exactly when the tenth tank is active.
	/// </summary>
	public float m_maxActiveAttackers = 10f;
	/// <summary>
	/// Rises in SpawnAttacker only after a tank really spawns, and falls in OnTankDestroyed.
	/// </summary>
	private int m_numActiveAttackers;

	// Singleton
	public	static BattleController	Instance()
	{
		return g_instance;
	}
	
	// Use this for initialization
	void Awake()
	{
		// Registers the singleton, creates the drag-path renderer prefab as a child of this
		// object, and adds the ReplayableObject that every recorded event here is tied to.
		g_instance	= this;
		
		GameObject rendererPrefab = Resources.Load("Effects/DragPathRenderer") as GameObject;
		GameObject rendererObj = Instantiate(rendererPrefab) as GameObject;
		rendererObj.transform.parent = transform;

		m_pathRenderer = rendererObj.GetComponent<BatchLineRenderer>();
		m_replayable = gameObject.AddComponent<ReplayableObject>();
	}

	void Start()
	{
		// Subscribes in Start rather than Awake, so BattleRewardsController.Instance() has to
		// exist by Start.
		BattleRewardsController.Instance().m_starRewardedEvent += OnStarRewarded;
	}

	public void SetActiveTank(TankDefinition tankDef)
	{
		// A missing panel counts as having tanks. Launch is allowed only for an Air tank with
		// stock left and no cooldown running.
		bool hasTanks = (m_attackTankPanel != null) ? m_attackTankPanel.HasTanksOfCurrentType() : true;
		bool isAirstrikeTank = (tankDef.m_type == TankDefinition.TankType.Air);
		AirstrikeController.Instance().SetIsLaunchAllowed(isAirstrikeTank && hasTanks && m_airstrikeCooldownLeft <= 0.0f);

		foreach (AttackerSpawner spawner in TrackedObject<AttackerSpawner>.GetInstances())
		{
			spawner.SendMessage("OnSetTankDefinition", tankDef);
		}

		UpdateSpawnPointAvailability();
	}

	/// <summary>
	/// Spawn points are available only for a ground tank type with stock left while fewer than the
	/// maximum attackers are active. All spawners get the same value.
	/// </summary>
	private void UpdateSpawnPointAvailability()
	{
		bool atMaxActiveUnits = (m_maxActiveAttackers == m_numActiveAttackers);
		bool hasTanks = m_attackTankPanel.HasTanksOfCurrentType();
		bool currentTankIsAirLaunched = (m_attackTankPanel.GetCurrentTankDefinition().m_type == TankDefinition.TankType.Air);

		foreach (AttackerSpawner spawner in TrackedObject<AttackerSpawner>.GetInstances())
		{
			spawner.SetAvailable(!currentTankIsAirLaunched && hasTanks && !atMaxActiveUnits);
		}
	}

	/// <summary>
	/// Shared by attacker and defender spawning. It takes a pooled instance, registers the uid, and
	/// adds pathing, team, health, target and HUD components. The prefab must already have a
	/// ProjectileWeapon, because it is read without a null check. It returns null only when the
	/// pool gives nothing back.
	/// </summary>
	private GameObject SpawnTank(TankDefinition tankDefinition, Vector3 pos, int tank_uid)
	{
		GameObject	unit	= GameObjectPoolController.Instance().Instantiate(tankDefinition.ID, pos, Quaternion.identity);
		if (unit == null)
		{
			Debug.LogWarning("Unable to create tank of type: " + tankDefinition.ID);
			return null;
		}

		// track UID per spawned tank
		UnitsContainer.Instance().AddUnit(unit, tank_uid);

		Seeker seeker	= unit.AddComponent<Seeker>();
		seeker.startEndModifier.addPoints = true;

		unit.AddComponent<PathToObject>();

		if (unit.GetComponent<TeamObject>() == null)
		{
			unit.AddComponent<TeamObject>();
		}

		unit.AddComponent<Health>();

		ProjectileWeapon weapon	= unit.GetComponent<ProjectileWeapon>();
		// Tanks on either team never damage targets of type Mine.
		weapon.m_canDamageTargetFunc = delegate(BattleTarget a)		{ return a.m_type != BattleTarget.Type.Mine; };

		unit.AddComponent<BattleTarget>();

		// Only Tank, Scout and Artillery get a target chooser; other types, such as Air, get none.
		switch (tankDefinition.m_type)
		{
		case TankDefinition.TankType.Tank:
			{
				unit.AddComponent<TankTargetChooser>();
				break;
			}
		case TankDefinition.TankType.Scout:
			{
				unit.AddComponent<ScoutTargetChooser>();
				break;
			}
		case TankDefinition.TankType.Artillery:
			{
				unit.AddComponent<ArtilleryTargetChooser>();
				break;
			}
		}

		unit.AddComponent<SquashOnOverlap>();
		unit.AddComponent<BattleTargetHud>();

		return unit;
	}
	
	private void SetBattleTime(float time)
	{
		m_battleTimeLeft	= time;
	}

	/// <summary>
	/// The checks run in this order: a finished battle returns null, and a spawn during the
	/// countdown starts the battle at once, even if the spawn is then refused because no stock is
	/// left or an Air tank is selected.
	/// </summary>
	public GameObject SpawnAttacker(Vector3 pos, Vector3[] vectorPath=null)
	{
		if (m_battleFinished)
		{
			return null;
		}

		if (m_preBattleTimeLeft > 0.0f)
		{
			BattleStarted();
		}

		TankDefinition tankDefinition = m_attackTankPanel.GetCurrentTankDefinition();
		if (m_attackTankPanel.HasTanksOfCurrentType() == false || tankDefinition.m_type == TankDefinition.TankType.Air)
		{
			return null;
		}

		// The uid is the number of units registered so far, so with 7 units already present the
		// new tank gets uid 7.
		int tankUid = UnitsContainer.Instance().GetNumUnits();

		List<object> parameters = new List<object>();
		parameters.Add(tankDefinition);
		parameters.Add(pos);
		parameters.Add(tankUid);
		
		// The path is appended only when given, so DoSpawnAttacker tells the two layouts apart by
		// the list having 3 or 4 items.
		if (vectorPath != null)
		{
			parameters.Add(vectorPath);
		}
		
		// Recorded with the current elapsed time before spawning, so the event holds exactly the
		// list that DoSpawnAttacker receives.
		ReplayManager.Instance().RecordEvent(GetTimeElapsed(), m_replayable, "DoSpawnAttacker", parameters);

		GameObject tank = DoSpawnAttacker(parameters);
		if (tank == null)
		{
			return null;
		}
		// Player powerup components are added here, outside DoSpawnAttacker, so they are not part
		// of the recorded spawn event.
		PowerupData.Powerup powerup = PlayerData.GetPowerupData().GetPowerup(ePowerupType.ARMOUR);
		if (powerup != null)
		{
			PowerupUsedOnTakeDamage onTakeDamage = tank.AddComponent<PowerupUsedOnTakeDamage>();
			onTakeDamage.Init(powerup);
		}
		powerup = PlayerData.GetPowerupData().GetPowerup(ePowerupType.STRENGTH);
		if (powerup != null)
		{
			PowerupUsedOnCausedDamage damageCaused = tank.AddComponent<PowerupUsedOnCausedDamage>();
			damageCaused.Init(powerup);
		}
		powerup = PlayerData.GetPowerupData().GetPowerup(ePowerupType.TANK_SPEED);
		if (powerup != null)
		{
			PowerupUsedOnMovement movement = tank.AddComponent<PowerupUsedOnMovement>();
			movement.Init(powerup);
		}

		// When the count reaches the limit, spawn points are switched off and the panel is told
		// the limit is hit. OnTankDestroyed undoes this when the count drops back to one below.
		m_numActiveAttackers++;
		if (m_numActiveAttackers == m_maxActiveAttackers)
		{
			UpdateSpawnPointAvailability();
			m_attackTankPanel.SetAtMaxActiveTankLimit(true);
		}

		return tank;
	}

	/// <summary>
	/// Raises the per-definition and total counts. Outside playback and after the tutorial, every
	/// third unit (3, 6, 9...) submits the cumulative counts of all definitions in a new
	/// DestroyTanksLogic.
	/// </summary>
	private void UseUnit(TankDefinition tankDefinition)
	{
		SecureInt usedCount;
		if (m_usedTanks.TryGetValue(tankDefinition, out usedCount))
		{
			m_usedTanks[tankDefinition] = new SecureInt(usedCount + 1, "used tanks " + tankDefinition.ID);
		}
		else
		{
			m_usedTanks[tankDefinition] = new SecureInt(1, "used tanks " + tankDefinition.ID);
		}

		m_totalUnitsUsed++;

		if (ReplayManager.Instance().Mode != ReplayManager.eMode.PLAYBACK && TutorialController.Instance().IsFinished())
		{
			// Asserts that the defender is not the local player before usage is submitted.
			Assert.Test(m_defenderName != PlayerData.GetPlayerID(), "Destroying own tanks in replay");

			if (m_totalUnitsUsed % 3 == 0)
			{
				DestroyTanksLogic	logic	= new DestroyTanksLogic();

				foreach(KeyValuePair<TankDefinition, SecureInt> kvp in m_usedTanks)
				{
					logic.SetUsedTanks(kvp.Key, (int)kvp.Value);
				}

				logic.Submit(null);
			}
		}
	}

	/// <summary>
	/// Parameter layout: [0] definition, [1] position, [2] uid, [3] optional path. It uses the
	/// panel stock and counts the unit before the tank is created.
	/// </summary>
	private GameObject DoSpawnAttacker(List<object> parameters)
	{
		TankDefinition tankDefinition = (TankDefinition)parameters[0];
		Vector3 pos = (Vector3)parameters[1];
		int tank_uid = (int)parameters[2];
		Vector3[] vectorPats = (parameters.Count > 3) ? (Vector3[])parameters[3] : null;

		if (m_attackTankPanel != null)
		{
			m_attackTankPanel.ConsumeTank();

			// Spawn points are rechecked only when this type just ran out, which turns them off.
			if (!m_attackTankPanel.HasTanksOfCurrentType())
			{
				UpdateSpawnPointAvailability();
			}
		}

		UseUnit(tankDefinition);

		GameObject tank = SpawnTank(tankDefinition, pos, tank_uid);
		if (tank == null)
		{
			return null;
		}
		tank.name = "A - " + tank.name;

		// A child trigger sphere of radius 15, raised 5 units and scaled from 1 to 1.5 as the
		// camera zooms, forwards press and drag to the tank so a touch near the tank reaches it.
		GameObject collisionInput = new GameObject("InputCollision");
		collisionInput.transform.parent = tank.transform;
		collisionInput.transform.localPosition = Vector3.zero;
		collisionInput.transform.localRotation = Quaternion.identity;
		collisionInput.layer = LayerMask.NameToLayer("ScalableCollision");

		SphereCollider inputCollider = collisionInput.AddComponent<SphereCollider>();
		inputCollider.center = new Vector3(0f, 5f, 0f);
		inputCollider.radius = 15f;
		inputCollider.isTrigger = true;

		TransformOnBaseCameraZoom zoomScaler = collisionInput.AddComponent<TransformOnBaseCameraZoom>();
		zoomScaler.m_inScale = 1f;
		zoomScaler.m_outScale = 1.5f;
		zoomScaler.m_inYPos = 0f;
		zoomScaler.m_outYPos = 0f;

		UIForwardEvents inputForwarder = collisionInput.AddComponent<UIForwardEvents>();
		inputForwarder.target = tank;
		inputForwarder.onPress = true;
		inputForwarder.onDrag = true;

		// When the tank is squashed, its input sphere is switched off.
		DisableTargetOnSquash squashDisabler = tank.AddComponent<DisableTargetOnSquash>();
		squashDisabler.m_target = collisionInput;

		// Drag paths shorter than 15 units do not count as a path.
		DragToDefinePath dragger = tank.AddComponent<DragToDefinePath>();
		dragger.startOnNavPoint = false;
		dragger.m_minDistForPath = 15.0f;
		dragger.m_cancelOrderText = "TEXT_Continue_Order";

		tank.AddComponent<KillTankOnDestroyed>();
		tank.AddComponent<AttackerUnit>();
		// add Threat component to spawned units
		tank.AddComponent<RangedThreat>();

		tank.AddComponent<StopAndEngageOnClick>();

		// Sent after every component is added, so all of them receive the definition and the
		// attacker multipliers. A component without a handler is ignored.
		tank.SendMessage("OnSetTankDefinition", tankDefinition, SendMessageOptions.DontRequireReceiver);
		tank.SendMessage("OnSetMultipliers", m_attackerMultipliers, SendMessageOptions.DontRequireReceiver);
		tank.GetComponent<TeamObject>().SetIsAttackerTeam(true);
		tank.layer = LayerMask.NameToLayer("Attacker");

		if (vectorPats != null)
		{
			tank.SendMessage("OnManualPath", vectorPats);
		}

		// Spawn invincibility is given last, after the team, layer and path are set.
		tank.GetComponent<Health>().GiveSpawnInvincibility();

		return tank;
	}
	
	/// <summary>
	/// Returns the Air definition that was used, or null. Unlike SpawnAttacker, it checks the stock
	/// before starting the battle, so a refused airstrike does not start it.
	/// </summary>
	public TankDefinition SpawnAirstrike()
	{
		TankDefinition tankDefinition = m_attackTankPanel.GetCurrentTankDefinition();
		if (m_attackTankPanel.HasTanksOfCurrentType() == false || tankDefinition.m_type != TankDefinition.TankType.Air)
		{
			return null;
		}

		if (m_preBattleTimeLeft > 0.0f)
		{
			BattleStarted();
		}

		UseUnit(tankDefinition);

		m_attackTankPanel.ConsumeTank();

		// Launching is blocked right away. The cooldown, with the panel shown as fully cooling
		// (1.0), starts only if more Air tanks remain; otherwise launching stays blocked.
		AirstrikeController.Instance().SetIsLaunchAllowed(false);
		if (m_attackTankPanel.HasTanksOfCurrentType())
		{
			m_airstrikeCooldownLeft = m_airstrikeCooldown;
			m_attackTankPanel.SetAirstrikeCooldown(1.0f);
		}

		PlayerData.GetAchievements().AirstikeUsed();

		return tankDefinition;
	}

	/// <summary>
	/// Sends OnUnitDestroyed to the components on this object, so a finished airstrike counts as
	/// one lost attacker unit.
	/// </summary>
	public void AirstrikeEnded()
	{
		SendMessage("OnUnitDestroyed");
	}

	/// <summary>
	/// Records [definition, position, uid] in the same layout as attacker spawns, then spawns
	/// through DoSpawnDefender with that list.
	/// </summary>
	public GameObject SpawnDefender(TankDefinition tankDefinition, Vector3 pos, GarrisonInGame garrison)
	{
		int tank_uid = UnitsContainer.Instance().GetNumUnits();

		List<object> parameters = new List<object>();
		parameters.Add(tankDefinition);
		parameters.Add(pos);
		parameters.Add(tank_uid);
		
		ReplayManager.Instance().RecordEvent(GetTimeElapsed(), m_replayable, "DoSpawnDefender", parameters);

		return DoSpawnDefender(parameters);
	}

	/// <summary>
	/// Defenders get no player powerup components. Besides the input sphere, the tank itself
	/// forwards click, press and drag to the attack screen.
	/// </summary>
	private GameObject DoSpawnDefender(List<object> parameters)
	{
		TankDefinition tankDefinition = (TankDefinition)parameters[0];
		Vector3 pos = (Vector3)parameters[1];
		int tank_uid = (int)parameters[2];

		GameObject tank = SpawnTank(tankDefinition, pos, tank_uid);
		if (tank == null)
		{
			return null;	// early exit
		}
		tank.name = "D - " + tank.name;

		tank.AddComponent<DefenderUnit>();

		// add Threat component to spawned units
		tank.AddComponent<RangedThreat>();
		
		GameObject collisionInput = new GameObject("InputCollision");
		collisionInput.transform.parent = tank.transform;
		collisionInput.transform.localPosition = Vector3.zero;
		collisionInput.transform.localRotation = Quaternion.identity;
		collisionInput.layer = LayerMask.NameToLayer("ScalableCollision");
		
		SphereCollider inputCollider = collisionInput.AddComponent<SphereCollider>();
		inputCollider.center = new Vector3(0f, 5f, 0f);
		inputCollider.radius = 15f;
		inputCollider.isTrigger = true;
		
		TransformOnBaseCameraZoom zoomScaler = collisionInput.AddComponent<TransformOnBaseCameraZoom>();
		zoomScaler.m_inScale = 1f;
		zoomScaler.m_outScale = 1.5f;
		zoomScaler.m_inYPos = 0f;
		zoomScaler.m_outYPos = 0f;

		UIForwardEvents inputForwarder = collisionInput.AddComponent<UIForwardEvents>();
		inputForwarder.target = tank;
		inputForwarder.onPress = true;
		inputForwarder.onDrag = true;
		
		UIForwardEvents forwarder = tank.AddComponent<UIForwardEvents>();
		forwarder.onClick = true;
		forwarder.onPress = true;
		forwarder.onDrag = true;
		// An empty defender name means a POI attack, so input goes to the AttackPoi screen;
		// otherwise it goes to AttackEnemyBase.
		if (m_defenderName != string.Empty)
		{
			forwarder.target = FEScreenManager.Instance().FindScreen("AttackEnemyBase").gameObject;
		}
		else
		{
			forwarder.target = FEScreenManager.Instance().FindScreen("AttackPoi").gameObject;
		}

		tank.SendMessage("OnSetTankDefinition", tankDefinition, SendMessageOptions.DontRequireReceiver);
		tank.SendMessage("OnSetMultipliers", m_defenderMultipliers, SendMessageOptions.DontRequireReceiver);
		tank.GetComponent<TeamObject>().SetIsAttackerTeam(false);
		tank.layer = LayerMask.NameToLayer("Defender");

		return tank;
	}

	/// <summary>
	/// Must run before spawns and timers: it clears the finished flag, counters, used-tank and
	/// destroyed lists, and the analytics, and sets the battle length by level. For example, with 5
	/// base times and base level 8, index 4 is used.
	/// </summary>
	public void StartOfBattle()
	{
		m_numActiveAttackers = 0;

		m_battleFinished = false;
		m_retreated = false;

		if (m_baseData != null)
		{
			m_battleTime = m_baseBattleTimes[Mathf.Min(m_baseData.GetBaseLevel(), m_baseBattleTimes.Length - 1)];
		}
		else
		{
			m_battleTime = m_poiBattleTimes[Mathf.Min(m_poi.m_state.m_level, m_poiBattleTimes.Length - 1)];
		}

		SetBattleTime(m_battleTime);

		m_preBattleTimeLeft = m_preBattleTime;
		
		// Stamping real time here keeps the first timer frame from including time spent before the
		// battle.
		m_realtimeLastFrame = Time.realtimeSinceStartup;
		
		m_totalUnitsUsed = 0;
		m_usedTanks.Clear();

		m_destroyedBuildings.Clear();
		m_destroyedConstructions.Clear();
		m_baseDestroyed = false;

		// A new FinishBattleLogic each battle collects salvage during play and the results at the
		// end.
		m_finishBattleLogic = new FinishBattleLogic(m_defenderName);

		m_attackerTankCount = 		PlayerData.GetTankInventory().GetTotalNumOfTanks();
		
		m_battleAnalytics.Reset();

		AirstrikeController.Instance().StartOfBattle();
	}

	/// <summary>
	/// Recorded at time 0 with the battle length, applied at once, and then unit positions are
	/// recorded.
	/// </summary>
	private void BattleStarted()
	{
		List<object> parameters = new List<object>();
		parameters.Add(m_battleTime);
		
		ReplayManager.Instance().RecordEvent(0.0f, m_replayable, "OnBattleStarted", parameters);

		OnBattleStarted(parameters);

		UnitsContainer.Instance().RecordUnitPositions();
	}
	
	private void OnBattleStarted(List<object> parameters)
	{
		// Ends the countdown and resets the remaining time to the full length.
		m_battleTime = (float)parameters[0];
		
		m_preBattleTimeLeft = 0.0f;
		SetBattleTime(m_battleTime);
		FEScreenManager.Instance().GetCurrentScreen().SendMessage("OnBattleStart", SendMessageOptions.DontRequireReceiver);

		MusicManager.Instance().PlayMusic("BattleMusic");

		BattleHUDController.Instance().OnBattleStarted();

		FramerateTracker.Instance().Begin();
	}

	/// <summary>
	/// Adds salvage at the map position, counts a lost unit, and lowers the active count. The drop
	/// from the maximum to one below (10 to 9) turns spawning back on.
	/// </summary>
	public void OnTankDestroyed(GameObject tank, TankDefinition definition, Vector3 worldPos)
	{
		if (m_finishBattleLogic != null)
		{
			m_finishBattleLogic.AddSalvageTank(definition, MapUtils.WorldToMapPos(worldPos));
		}

		OnUnitDestroyed();

		m_numActiveAttackers--;
		if (m_numActiveAttackers == m_maxActiveAttackers - 1)
		{
			UpdateSpawnPointAvailability();
			m_attackTankPanel.SetAtMaxActiveTankLimit(false);
		}
	}

	/// <summary>
	/// Does nothing in playback. When the last attacker is lost, the battle ends, or during the
	/// tutorial 5 more of the first stocked type are given.
	/// </summary>
	public void OnUnitDestroyed()
	{
		if (ReplayManager.Instance().Mode == ReplayManager.eMode.PLAYBACK)
		{
			return;
		}

		m_attackerTankCount--;

		if (m_attackerTankCount == 0)
		{
			if (TutorialController.Instance().IsFinished())
			{
				DebugUtils.LogDan("EndOfBattle - No attacker tanks left");
				EndOfBattle();
			}
			else
			{
				// In the tutorial, we give them another 5 units when they run out
				// otherwise they can end up not having enough units to take down the base, leading to a very bad experience
				TankDefinition tankDef = null;
				TankInventory tankData = PlayerData.GetTankInventory();
				// Looks only at the first four inventory slots and stops at the first one with a
				// positive count; if none has stock, nothing is added.
				for (int i = 0; i < 4 && tankDef == null; i++)
				{
					if (((int)tankData.m_unitCounts[i]) > 0)
					{
						tankDef = tankData.m_definitions[i];
					}
				}
				if (tankDef != null)
				{
					m_attackTankPanel.AddTanks(tankDef, 5);
					m_attackerTankCount = 5;

					if (!FEScreenManager.Instance().IsScreenOnStack("TutorialOverlay"))
					{
						TutorialMessageScreen tutorial = FEScreenManager.Instance().FindScreen("TutorialOverlay").GetComponent<TutorialMessageScreen>();
						tutorial.Init(Localization.Get("TEXT_Tutorial_Reinforcements"), 1f, 3f, TutorialMessage.eAlign.TL, null, false);
						FEScreenManager.Instance().PushScreen("TutorialOverlay");
					}
				}
			}
		}
	}

	public void OnBuildingDestroyed(KillBuildingOnDestroyed killedBuilding)
	{
		// A duplicate id is ignored, so each building gives the time bonus once.
		if (!m_destroyedBuildings.Contains(killedBuilding.m_buildingInstanceId))
		{
			m_destroyedBuildings.Add(killedBuilding.m_buildingInstanceId);

			CheckForTimeBonus(killedBuilding.transform.position);
		}
	}

	public void OnConstructionDestroyed(KillConstructionOnDestroyed killedConstruction)
	{
		m_destroyedConstructions.Add(killedConstruction.m_buildingInstanceId);

		CheckForTimeBonus(killedConstruction.transform.position);
	}

	/// <summary>
	/// Does nothing after the battle is finished. It adds m_timePerBuilding to both total and
	/// remaining time: 120 total and 50 left (70 elapsed) becomes 140 and 70, still 70 elapsed. The
	/// floating reward shows only after the tutorial.
	/// </summary>
	private void CheckForTimeBonus(Vector3 position)
	{
		if (m_battleFinished)
		{
			return;
		}

		m_battleTime += m_timePerBuilding;
		m_battleTimeLeft += m_timePerBuilding;

		if (TutorialController.Instance().IsFinished())
		{
			GameObject timeReward = GameObjectPoolController.Instance().Instantiate("RewardTime", position, Quaternion.identity);

			if (timeReward != null)
			{
				TimeReward reward = timeReward.GetComponent<TimeReward>();
				reward.Go(m_timePerBuilding);
			}
		}
	}

	public void OnBaseDestroyed(KillBaseOnDestroyed destroyedBase)
	{
		// Stores elapsed seconds for analytics and notifies the current screen; it does not end
		// the battle itself.
		m_battleAnalytics.baseDestroyBattleTime = GetTimeElapsed();
		m_baseDestroyed = true;
		FEScreenManager.Instance().GetCurrentScreen().SendMessage("OnBaseDestroyed", SendMessageOptions.DontRequireReceiver);
	}

	public bool IsBaseDestroyed()
	{
		return m_baseDestroyed;
	}

	/// <summary>
	/// Marks the battle finished at once so the timers stop and other end paths return early. After
	/// the delay it clears the flag again so EndOfBattle's guard lets the real ending run.
	/// </summary>
	IEnumerator EndBattleAfterDelay(float delay)
	{
		if (m_battleFinished)
		{
			yield break;
		}

		SetBattleFinished();

		yield return new WaitForSeconds(delay);
		m_battleFinished = false;

		EndOfBattle();
	}

	/// <summary>
	/// Acts only on the third star: attacker team objects are sent OnLastEnemyDead, and outside
	/// playback the end is scheduled 2.5 seconds later.
	/// </summary>
	void OnStarRewarded(int stars, BattleRewardsController.eStarReward reason)
	{
		// It's possible that the base review has already awarded 3 stars when the base is reviewed after
		// too much time in battle has elapsed.  If all units died the last building would also not be dead but
		// we wouldn't need to do any of the following.
		if (stars == 3)
		{
			// If there are still enemies, make sure they're killed so that we can
			// actually exit the battle
			foreach (TeamObject team in TrackedActiveObject<TeamObject>.GetInstances())
			{
				if (team.m_isAttacker)
				{
					team.SendMessage("OnLastEnemyDead");
				}
			}

			// Don't do done details on a replay
			if (ReplayManager.Instance().Mode == ReplayManager.eMode.PLAYBACK)
			{
				return;
			}

			DebugUtils.LogDan("EndOfBattle - Last building destroyed");

			StartCoroutine(EndBattleAfterDelay(2.5f));
		}
	}

	/// <summary>
	/// Frame tracking stops even in a replay. The finished flag is set before any other work, so
	/// further calls return early, including the self-attack case.
	/// </summary>
	public void EndOfBattle()
	{
		FramerateTracker.Instance().End();

		// Early exit if this is a replay
		if (ReplayManager.Instance().Mode == ReplayManager.eMode.PLAYBACK || FEScreenManager.Instance().GetCurrentScreen().name == "ReplayScreen")
		{
			return;
		}

		// Early exit - we've already handled the end of battle
		if (m_battleFinished)
		{
			return;
		}

		SetBattleFinished();

		// Should never happen, but don't want something going majorly wrong
		if (m_defenderName == PlayerData.GetPlayerID())
		{
			Debug.LogError("Attacking self");
			return;
		}

		// True while the tutorial is running. The recording is then stopped without the upload
		// flag.
		bool inCSA = !TutorialController.Instance().IsFinished();


		// The order oil, metal, medals, stars at indexes 2 to 5 must match what ReplayEndOfBattle
		// reads.
		List<object> parameters = new List<object>();
		parameters.Add(m_retreated);
		parameters.Add(m_baseDestroyed);
		parameters.Add(BattleRewardsController.Instance().GetOilCaptured());
		parameters.Add(BattleRewardsController.Instance().GetMetalCaptured());
		parameters.Add(BattleRewardsController.Instance().GetMedalsCaptured());
		parameters.Add(BattleRewardsController.Instance().GetStars());
		ReplayManager.Instance().RecordEvent(GetTimeElapsed(), m_replayable, "ReplayEndOfBattle", parameters);
		ReplayManager.Instance().StopRecording(GetTimeElapsed(), !inCSA);

		// Reaches OnBattleFinished handlers on this same GameObject only.
		gameObject.SendMessage("OnBattleFinished", SendMessageOptions.DontRequireReceiver);

		// Zeroed after the replay times above, so from here GetTimeElapsed returns the full battle
		// length.
		m_battleTimeLeft = 0.0f;
		
		UnitsContainer.Instance().OnBattleEnd();
		
		GameObjectUtils.SendMessageToChildren(SpawnPointsContainer.Instance().transform, "OnBattleEnd", false);
		foreach (Transform child in MiscObjectsContainer.Instance().transform)
		{
			Missile missile = child.GetComponent<Missile>();
			if (missile)
			{
				missile.enabled = false;
			}
		}

		AirstrikeController.Instance().FreezeAirstrike();

		// A named defender means a base attack: the results are collected and submitted, and the
		// results screen waits for FinishBattleResponse.
		if (m_defenderName != string.Empty)
		{
			foreach (KeyValuePair<TankDefinition, SecureInt> kvp in m_usedTanks)
			{
				m_finishBattleLogic.SetUsedTanks(kvp.Key, (int)kvp.Value);
			}

			m_finishBattleLogic.SetResult(m_baseDestroyed,
										BattleRewardsController.Instance().GetOilCaptured(),
										BattleRewardsController.Instance().GetMetalCaptured(),
										BattleRewardsController.Instance().GetMedalsCaptured(),
										BattleRewardsController.Instance().GetStars());

			foreach (int buildingId in m_destroyedBuildings)
			{
				m_finishBattleLogic.AddDestroyedBuilding(buildingId);
			}

			foreach (int constructionId in m_destroyedConstructions)
			{
				m_finishBattleLogic.AddDestroyedConstruction(constructionId);
			}

			if (m_baseDestroyed)
			{
				PlayerData.GetAchievements().BattleWon();
			}

			m_finishBattleLogic.Submit();
			BusyTransactionDialog.Show(m_finishBattleLogic, FinishBattleResponse);
		}
		else
		{
			AttackPoiResultsScreen poiResultsScreen = FEScreenManager.Instance().FindScreenComponent<AttackPoiResultsScreen>("AttackPoiResults");
			// Text is chosen in priority order: destroyed, then all units lost, then retreated,
			// then time up.
			if (m_baseDestroyed)
			{
				poiResultsScreen.SetResultText(Localization.Get("TEXT_You_Win_Destroyed"));
			}
			else if (m_attackerTankCount == 0)
			{
				poiResultsScreen.SetResultText(Localization.Get("TEXT_You_Lose_All_Units_Lost"));
			}
			else if (m_retreated)
			{
				poiResultsScreen.SetResultText(Localization.Get("TEXT_You_Lose_Base_Not_Destroyed"));
			}
			else
			{
				poiResultsScreen.SetResultText(Localization.Get("TEXT_Time_Up_Not_Destroyed"));
			}
			poiResultsScreen.SetResults(m_baseDestroyed);

			FEScreenManager.Instance().ReturnToScreen("AttackPoi");
			FEScreenManager.Instance().TransitionToNewScreen("AttackPoiResults", false);
		}

		m_pathRenderer.Clear();
		
	}

	/// <summary>
	/// Applies the recorded end of battle in playback. If playback captured less than was recorded,
	/// it adds the difference. For example, recorded oil 500 and metal 300 against 420 and 300 so
	/// far adds 80 oil and 0 metal, and medals are topped up the same way.
	/// </summary>
	private void ReplayEndOfBattle(List<object> parameters)
	{
		SetBattleFinished();

		m_retreated = (bool)parameters[0];
		m_baseDestroyed = (bool)parameters[1];

		
		int oilCaptured = (int)parameters[2];
		int metalCaptured = (int)parameters[3];
		int	medalsCaptured = (int)parameters[4];
		int stars = (int)parameters[5];


		int replayOilCaptured = BattleRewardsController.Instance().GetOilCaptured();			
		int replayMetalCaptured = BattleRewardsController.Instance().GetMetalCaptured();
		int replayMedalsCaptured = BattleRewardsController.Instance().GetMedalsCaptured();
		if (replayOilCaptured < oilCaptured || replayMetalCaptured < metalCaptured)
		{
			BattleRewardsController.Instance().RewardsCaptured(oilCaptured - replayOilCaptured, metalCaptured - replayMetalCaptured);
		}
		if (replayMedalsCaptured < medalsCaptured)
		{
			BattleRewardsController.Instance().MedalsCaptured(medalsCaptured - replayMedalsCaptured);
		}


		ReplayAttackScreen screen = FEScreenManager.Instance().FindScreenComponent<ReplayAttackScreen>("ReplayScreen");
		screen.OnBattleEnded(oilCaptured, metalCaptured, medalsCaptured, stars);
	}
	
	/// <summary>
	/// Shows the base results only when the transaction succeeded; a failure does nothing here.
	/// </summary>
	private void FinishBattleResponse(TransactionLogic logic)
	{
		if (logic.HasSucceded())
		{
			FinishBattleLogic finishBattle = (FinishBattleLogic)logic;
			FinishBattleLogic.Results battleResults = finishBattle.GetResults();
			
			AttackBaseResultsScreen resultsScreen = FEScreenManager.Instance().FindScreenComponent<AttackBaseResultsScreen>("AttackBaseResults");
			resultsScreen.SetResults(m_baseData, m_baseDestroyed, battleResults);
			
			FEScreenManager.Instance().ReturnToScreen("AttackEnemyBase");
			FEScreenManager.Instance().TransitionToNewScreen("AttackBaseResults", false);
		}
	}

	/// <summary>
	/// The flag is set before EndOfBattle so the recorded event and POI text show a retreat.
	/// </summary>
	public void OnRetreat()
	{
		m_retreated = true;
		DebugUtils.LogDan("EndOfBattle - Retreat");
		EndOfBattle();
	}

	/// <summary>
	/// Submits a cancel unless the defender is the player, then returns to the local base without
	/// showing results.
	/// </summary>
	public void OnCancelBattle()
	{
		SetBattleFinished();

		if (m_defenderName != PlayerData.GetPlayerID())
		{
			CancelBattleLogic logic = new CancelBattleLogic();
			logic.Submit();
		}

		GameStateController.Instance().SwitchToState(GameStateController.eState.LocalBase);
	}

	void Update()
	{
		// The airstrike timer runs before the battle timer, and both return early once the battle
		// is finished.
		UpdateAirstrikeTimer();
		UpdateBattleTimer();
	}

	/// <summary>
	/// Uses scaled Time.deltaTime. The panel gets the remaining fraction, for example 2.5 of 10
	/// seconds gives 0.25, and launch permission is checked again once the cooldown ends.
	/// </summary>
	private void UpdateAirstrikeTimer()
	{
		if (m_battleFinished)
		{
			return;
		}
		if (m_airstrikeCooldownLeft > 0.0f)
		{
			m_airstrikeCooldownLeft -= Time.deltaTime;
			
			m_attackTankPanel.SetAirstrikeCooldown(Mathf.Clamp01(m_airstrikeCooldownLeft / m_airstrikeCooldown));

			if (m_airstrikeCooldownLeft <= 0.0f)
			{
				bool hasTanks = m_attackTankPanel.HasTanksOfCurrentType();
				bool isAirstrikeTank = (m_attackTankPanel.GetCurrentTankDefinition().m_type == TankDefinition.TankType.Air);
				AirstrikeController.Instance().SetIsLaunchAllowed(isAirstrikeTank && hasTanks);
			}
		}
	}

	/// <summary>
	/// Runs only while time remains. It takes real time multiplied by timeScale, so 0.02 s at
	/// timeScale 2 advances 0.04 s and timeScale 0 freezes the clock.
	/// </summary>
	private void UpdateBattleTimer()
	{
		// Without this early check, the code below might lead to EndOfBattle being called multiple times
		if (m_battleFinished)
		{
			return;
		}
		
		if (m_battleTimeLeft > 0.0f)
		{
			// The abort applies only when recording after the tutorial. It drops the recording
			// without upload and restores the pre-battle stats.
			if (Time.realtimeSinceStartup > m_battleAbortRealtime &&
				ReplayManager.Instance().Mode == ReplayManager.eMode.RECORD && TutorialController.Instance().IsFinished())
			{
				Debug.Log("Abandoning battle since too much realtime elapsed since battle start");

				// End the recording instead of faking some end battle conditions because we could end up wanting to
				// replay the following attacks.  Simpler to just nuke this aborted attack
				ReplayManager.Instance().StopRecording(GetTimeElapsed(), upload:false);

				SetBattleFinished();
				PlayerData.GetAchievements().RestorePreBattleStats();
				GameStateController.Instance().SwitchToState(GameStateController.eState.LocalBase);
			}
			else
			{
				float	currentRealtime		= Time.realtimeSinceStartup;
				float	realTimePassed		= (currentRealtime - m_realtimeLastFrame) * Time.timeScale;
				m_realtimeLastFrame			= currentRealtime;

				if (m_preBattleTimeLeft > 0.0f)
				{
					// The countdown pauses while the tutorial overlay is open.
					if (!FEScreenManager.Instance().IsScreenOnStack("TutorialOverlay"))
					{
						m_preBattleTimeLeft		-= realTimePassed;
					}

					if (m_preBattleTimeLeft <= 0.0f)
					{
						// The overshoot is negative and carries into the new battle clock: a
						// countdown at -0.03 leaves 119.97 of 120 seconds.
						float excess = m_preBattleTimeLeft;
						BattleStarted();
						m_battleTimeLeft += excess;
					}
					else if (m_preBattleTimeLeft < 5.0f)
					{
						// The countdown is sent to the screen only in its last 5 seconds.
						FEScreenManager.Instance().GetCurrentScreen().SendMessage("OnBattleCountdown", m_preBattleTimeLeft, SendMessageOptions.DontRequireReceiver);
					}
				}
				else if (ReplayManager.Instance().Mode == ReplayManager.eMode.PLAYBACK)
				{
					m_battleTimeLeft	-= realTimePassed;
					if (m_battleTimeLeft < 0.0f)
					{
						// In playback a clock below zero is set to the battle length minus the
						// replay duration.
						m_battleTimeLeft = m_battleTime - ReplayManager.Instance().GetReplayDuration();
					}
				}
				else if (TutorialController.Instance().IsFinished())
				{
					m_battleTimeLeft -= realTimePassed;
					
					if (m_battleTimeLeft <= 0.0f)
					{
						DebugUtils.LogDan("EndOfBattle - Time up");

						if (HasSpentAnyAttackers())
						{
							EndOfBattle();
						}
						else
						{
							OnCancelBattle();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Resets timeScale to 1 so a speed-up does not last past the battle.
	/// </summary>
	private void SetBattleFinished()
	{
		m_battleFinished = true;

		Time.timeScale = 1.0f;
	}

	public float GetBattleTime()
	{
		return m_battleTimeLeft;
	}

	public float GetPreBattleTime()
	{
		return m_preBattleTimeLeft;
	}

	/// <summary>
	/// Zero during the countdown, because StartOfBattle sets remaining time equal to total time.
	/// </summary>
	public float GetTimeElapsed()
	{
		return m_battleTime - m_battleTimeLeft;
	}

	public TankDefinition GetCurrentTankDefinition()
	{
		return (m_attackTankPanel != null) ? m_attackTankPanel.GetCurrentTankDefinition() : null;
	}

	public bool IsAtActiveUnitLimit()
	{
		return m_numActiveAttackers == m_maxActiveAttackers;
	}

	/// <summary>
	/// Returns the live dictionary, so callers see and share later changes.
	/// </summary>
	public Dictionary<TankDefinition, SecureInt> GetUsedTanks()
	{
		return m_usedTanks;
	}

	private void OnApplicationPause(bool pause)
	{
	}
	public BatchLineRenderer dragPathRenderer 
	{ 
		get 
		{ 
			return m_pathRenderer; 
		} 
	}

	/// <summary>
	/// Resets the chosen team's multipliers to 1, then applies each powerup. For example, an armour
	/// reduction of 0.2 gives 0.8. A null list leaves them neutral, and a later entry of the same
	/// type overrides an earlier one.
	/// </summary>
	public void SetPowerupEffects(bool attackerTeam, List<PowerupData.Powerup> powerups)
	{
		PowerupMultipliers	pMult	= attackerTeam ? m_attackerMultipliers : m_defenderMultipliers;

		// Initialise all multipliers
		pMult.armour	= 1.0f;
		pMult.damage	= 1.0f;
		pMult.speed		= 1.0f;

		if (powerups == null)
		{
			return;
		}

		foreach (PowerupData.Powerup powerup in powerups)
		{
			PowerupDef powerupDefinition = GameParams.Instance().m_powerups.GetPowerupDefinition(powerup.m_powerupType);

			switch (powerup.m_powerupType)
			{
				case ePowerupType.ARMOUR:
				{
					pMult.armour = 1.0f - ((ArmourPowerupDef)powerupDefinition).GetDamageReduction(powerup.m_level);
					break;
				}
				case ePowerupType.STRENGTH:
				{
					pMult.damage = 1.0f + ((StrengthPowerupDef)powerupDefinition).GetDamageIncrease(powerup.m_level);
					break;
				}
				case ePowerupType.TANK_SPEED:
				{
					pMult.speed = 1.0f + ((TankSpeedPowerupDef)powerupDefinition).GetSpeedIncrease(powerup.m_level);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Records attacker then defender values in the order armour, damage, speed at time 0;
	/// SetBattleMultipliers reads them at the same indexes.
	/// </summary>
	public void RecordBattleMultipliers()
	{
		List<object> parameters = new List<object>();
		parameters.Add(m_attackerMultipliers.armour);
		parameters.Add(m_attackerMultipliers.damage);
		parameters.Add(m_attackerMultipliers.speed);
		parameters.Add(m_defenderMultipliers.armour);
		parameters.Add(m_defenderMultipliers.damage);
		parameters.Add(m_defenderMultipliers.speed);

		ReplayManager.Instance().RecordEvent(0.0f, m_replayable, "SetBattleMultipliers", parameters);
	}

	/// <summary>
	/// Writes into the existing multiplier objects instead of replacing them.
	/// </summary>
	public void SetBattleMultipliers(List<object> parameters)
	{
		m_attackerMultipliers.armour = (float)parameters[0];
		m_attackerMultipliers.damage = (float)parameters[1];
		m_attackerMultipliers.speed = (float)parameters[2];
		m_defenderMultipliers.armour = (float)parameters[3];
		m_defenderMultipliers.damage = (float)parameters[4];
		m_defenderMultipliers.speed = (float)parameters[5];
	}

	public bool IsBattleFinished()
	{
		return m_battleFinished;
	}

	public bool HasSpentAnyAttackers()
	{
		return m_totalUnitsUsed > 0;
	}

	/// <summary>
	/// For example, a call at 30 s real time sets the deadline to 930 s.
	/// </summary>
	public void StoreBattleStartTime()
	{
		m_battleAbortRealtime = Time.realtimeSinceStartup + REALTIME_THRESHOLD_ABORT_BATTLE;
	}

	public Transform GetBattleScreen()
	{
		return BattleHUDController.Instance().transform.parent;
	}

	/// <summary>
	/// Stops the timers and clears any airstrike cooldown without going through the end-of-battle
	/// steps.
	/// </summary>
	public void EnsureBattleNotRunning()
	{
		SetBattleFinished();
		m_airstrikeCooldownLeft = 0.0f;
	}

	public BattleController.PowerupMultipliers GetAttackerPowerupMultipliers()
	{
		return m_attackerMultipliers;
	}

	public BattleController.PowerupMultipliers GetDefenderPowerupMultipliers()
	{
		return m_defenderMultipliers;
	}

	public void ManualLocationOrder()
	{
		m_battleAnalytics.manualLocationOrders++;
	}

	public void ManualTargetOrder()
	{
		m_battleAnalytics.manualTargetOrders++;
	}

	/// <summary>
	/// Keeps the largest single damage amount seen for each side this battle.
	/// </summary>
	public void DamageAttempted(float damage, bool isAttacker)
	{
		if (isAttacker)
		{
			if (damage > m_battleAnalytics.maxDamageAttemptedAttacker)
			{
				m_battleAnalytics.maxDamageAttemptedAttacker = damage;
			}
		}
		else
		{
			if (damage > m_battleAnalytics.maxDamageAttemptedDefender)
			{
				m_battleAnalytics.maxDamageAttemptedDefender = damage;
			}
		}
	}
}
