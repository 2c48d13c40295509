/*
 * Runs the game's top-level state machine as a Unity singleton. SwitchToState starts a
 * DoSwitchState coroutine, which waits for any earlier switch to finish and shows a loading
 * screen. It then leaves the current state, turns decision targets such as ChooseOrLocalBase,
 * ChooseTutorial and TransactionFailure into concrete states, enters the target and transitions to
 * that state's screen. m_stateSwitchInProgress makes switches run one at a time, and m_state
 * changes only at the very end of a switch, so it only ever holds a state that went through the
 * enter step. Failed server transactions are recovered here by retrying login, and resuming the
 * app on the home base can start a damage check that reloads the base.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameStateController : MonoBehaviour
{
	/// <summary>
	/// Declaration order matters: IsLoggedIn compares with &gt;, so Login must stay first.
	/// ChooseOrLocalBase, ChooseTutorial and TransactionFailure are only ever used as targets.
	/// DoSwitchState replaces each of them with a concrete state before entering, so they never end
	/// up in m_state.
	/// </summary>
	public enum eState
	{
		Login,
		ChooseBase,
		LocalBase,
		ChooseOrLocalBase,	// This state indicates that we are both in ChooseBase and in LocalBase.  When we leave, we'll be in one or the other.
		Map,
		EnemyBase,
		Poi,
		TransactionFailure,
		Replay,
		ChooseTutorial,
		Tutorial,

	}

	/// <summary>
	/// m_state is the state last fully entered. m_targetState is set at the start of a switch and
	/// may be rewritten by the decision steps before it is copied into m_state.
	/// </summary>
	private eState	m_state		= eState.Login;
	private eState	m_targetState	= eState.Login;

	/// <summary>
	/// True until the R2Map scene load has been started once, either by PreloadScenes or by the
	/// first DoSwitchState.
	/// </summary>
	private bool							m_needToLoadScenes		= true;
	private bool							m_stateSwitchInProgress	= false;
	/// <summary>
	/// Player data and medal count from the last successful login, held until DecideTutorialState
	/// pushes them into PlayerData; they stay null and -1 until SetPlayerData is called.
	/// </summary>
	private Hashtable						m_playerDataHastable	= null;
	private int								m_medals				= -1;
	/// <summary>
	/// The pending damage check request. It is non-null while a request is outstanding, which stops
	/// CheckDamageState and OnApplicationPause from submitting a second one.
	/// </summary>
	private CheckDamageStateLogic			m_checkDamageStateLogic	= null;
	/// <summary>
	/// The transaction that triggered the failure state; RecoverTransactionFailure reads it and
	/// clears it.
	/// </summary>
	private TransactionLogic				m_failedLogic			= null;
	/// <summary>
	/// Zoom level used for the home base; EnterBaseState uses it for both the zoom and the zoom
	/// extents.
	/// </summary>
	private int								m_baseZoomLevel			= 18;
	/// <summary>
	/// Set by OnAIBuilt once the home base objects exist, and cleared by LeaveBaseState.
	/// EnterBaseState asserts it is false on entry and then waits for it to become true.
	/// </summary>
	private bool							m_baseBuilt				= false;

	// Singleton
	public static GameStateController	Instance()	{ return g_instance; }
	/// <summary>
	/// Set in Awake to the last instance awakened; Instance returns null before that.
	/// </summary>
	private static GameStateController	g_instance	= null;

	//-----------------------------------------------------------------------------
	private void	Awake()
	//-----------------------------------------------------------------------------
	{
		g_instance = this;
	}

	//-----------------------------------------------------------------------------
	private IEnumerator	Start()
	//-----------------------------------------------------------------------------
	{
		// The transaction controller may be created after this object, so this polls each frame
		// until it exists before registering the failure handler.
		while (ServerTransactionController.Instance() == null)
		{
			yield return 0;
		}
		ServerTransactionController.Instance().RegisterTransactionFailedHandler(OnTransactionFailed);
	}

	//-----------------------------------------------------------------------------
	private void	OnTransactionFailed(TransactionLogic logic)
	//-----------------------------------------------------------------------------
	{
		// Failures that arrive while already in, or heading to, the failure state are dropped.
		// This keeps recovery to a single run and stops m_failedLogic being overwritten
		// mid-recovery.
		if (m_state == eState.TransactionFailure || m_targetState == eState.TransactionFailure)
		{
			return;
		}
		else
		{
			m_failedLogic = logic;
			SwitchToState(eState.TransactionFailure);
		}
	}

	//-----------------------------------------------------------------------------
	public void	SwitchToState(eState state)
	//-----------------------------------------------------------------------------
	{
		// Each call starts its own coroutine. Calls made during a switch are not rejected; they
		// wait inside DoSwitchState instead.
		StartCoroutine(DoSwitchState(state));
	}

	//-----------------------------------------------------------------------------
	public bool	IsStateSwitchInProgress()
	//-----------------------------------------------------------------------------
	{
		return m_stateSwitchInProgress;
	}

	//-----------------------------------------------------------------------------
	public bool IsLoggedIn()
	//-----------------------------------------------------------------------------
	{
		// Relies on Login being the first enum value, so every other completed state counts as
		// logged in.
		return m_state > eState.Login;
	}

	//-----------------------------------------------------------------------------
	public eState GetTargetState()
	//-----------------------------------------------------------------------------
	{
		return m_targetState;
	}

	//-----------------------------------------------------------------------------
	public void SetPlayerData(Hashtable ht, int medals)
	//-----------------------------------------------------------------------------
	{
		m_playerDataHastable	= ht;
		m_medals				= medals;
	}

	//-----------------------------------------------------------------------------
	public void PreloadScenes()
	//-----------------------------------------------------------------------------
	{
		// The flag is cleared as soon as loading starts, without waiting for the load to complete.
		// A later DoSwitchState therefore skips LoadScenes and polls for MapController to appear
		// instead.
		if (m_needToLoadScenes == true)
		{
			StartCoroutine(LoadScenes());
			m_needToLoadScenes = false;
		}
	}

	//-----------------------------------------------------------------------------
	private IEnumerator DoSwitchState(eState state)
	//-----------------------------------------------------------------------------
	{
		// Coroutines run on the main thread, and there is no yield between this check and setting
		// the flag. So when the previous switch clears the flag, only one waiting switch can claim
		// it.
		while (m_stateSwitchInProgress == true)
		{
			yield return 0;
		}
		m_stateSwitchInProgress	= true;

		m_targetState = state;
		if (state == eState.LocalBase)
		{
			// When we're switching to our home base, start a request to check if we are damaged.
			// If we go back to the map, we don't want to be damaged because we don't want to be able to attack POIs while damaged.
			// Do this here at the earliest possible time to try to get the results back quickly.
			CheckDamageState();
		}

		// Show a loading screen while the current state is torn down and the target state is built.
		if (m_state == eState.Login)
		{
			// Leaving Login shows the tips screen. Enemy base and home base targets get the attack
			// loading screen with its location labels set, and every other target gets one of
			// three generic loading screens.
			FEScreenManager.Instance().OverlappedTransitionToScreen("LoadingTips");
		}
		else if (state == eState.EnemyBase)
		{
			FEScreenManager.Instance().FindScreenComponent<SetLabelsForBattleLocation>("LoadingAttack_01").InitForBattleLocation();
			FEScreenManager.Instance().OverlappedTransitionToScreen("LoadingAttack_01");
		}
		else if (state == eState.LocalBase)
		{
			FEScreenManager.Instance().FindScreenComponent<SetLabelsForBattleLocation>("LoadingAttack_01").InitForHomeBaseLocation();
			FEScreenManager.Instance().OverlappedTransitionToScreen("LoadingAttack_01");
		}
		else
		{
			string[]	loadingScreens	= new string[] { "Loading_01", "Loading_02", "Loading_03" };
			// Seeding with server time in whole seconds means that switches started within the
			// same second pick the same loading screen.
			UnityEngine.Random.seed		= (int)ServerTime.GetCurrentTimeInSeconds();
			string		loadingScreen	= loadingScreens[UnityEngine.Random.Range(0, loadingScreens.Length)];
			FEScreenManager.Instance().OverlappedTransitionToScreen(loadingScreen);
		}

		// Waits for the loading screen to cover the view before anything is torn down.
		while (FEScreenManager.Instance().IsTransitioning() == true)
		{
			yield return 0;
		}

		// On the first switch this loads the map scene and waits for it. Otherwise the load was
		// started by PreloadScenes and may still be running, so the code waits until MapController
		// exists.
		if (m_needToLoadScenes == true)
		{
			yield return StartCoroutine(LoadScenes());
			m_needToLoadScenes = false;
		}
		else
		{
			while (MapController.Instance() == null)
			{
				yield return 0;
			}
		}

		// Tears down the state being left. The leave methods for Login, ChooseBase and Tutorial
		// are empty, and the decision states never reach this switch because m_state never holds
		// them.
		switch (m_state)
		{
		case eState.Login:
			LeaveLoginState();
			break;
		case eState.ChooseBase:
			LeaveChooseBaseState();
			break;
		case eState.LocalBase:
			LeaveBaseState();
			break;
		case eState.Map:
			LeaveMapState();
			break;
		case eState.EnemyBase:
			LeaveEnemyState();
			break;
		case eState.Poi:
			LeavePoiState();
			break;
		case eState.Replay:
			LeaveReplayState();
			break;
		case eState.Tutorial:
			LeaveTutorialState();
			break;
		default:
			break;
		}

		// Turns decision targets into concrete states. Each of these paths overwrites
		// m_targetState, so the enter switch below only sees concrete states. For example,
		// ChooseOrLocalBase with a created base becomes LocalBase and is entered through
		// EnterBaseState.
		switch (m_targetState)
		{
		case eState.ChooseOrLocalBase:
			DecideChooseOrLocalBaseState();
			break;
		case eState.TransactionFailure:
			// Recovery can take many seconds because of the login retries. It ends with
			// m_targetState set either to Login or to a state chosen by DecideTutorialState.
			yield return StartCoroutine(RecoverTransactionFailure());
			break;
		case eState.ChooseTutorial:
			DecideTutorialState();
			break;
		default:
			break;
		}
        
		// Perform any specific work that the new state needs.  This can include further screen transitions.
		string nextScreen = string.Empty;
		// Every concrete state has a case here and sets a screen name, because the decision step
		// above leaves no decision state behind.
		switch(m_targetState)
		{
		case eState.Login:
			nextScreen = "BootScreen";
			break;
		case eState.ChooseBase:
			yield return StartCoroutine(EnterChooseBaseState());
			// If we have no valid user ID, we must have just failed from a transaction.
			if (string.IsNullOrEmpty(PlayerData.GetPlayerID()) == true)
			{
				nextScreen = "CreateLoginScreen";
			}
			else
			{
				nextScreen = "WelcomeChooseLocation";
			}
			break;
		case eState.LocalBase:
			yield return StartCoroutine(EnterBaseState());
			nextScreen = "Home";
			break;
		case eState.Map:
			yield return StartCoroutine(EnterMapState());
			nextScreen = "LeaderboardScreen";
			break;
		case eState.EnemyBase:
			yield return StartCoroutine(EnterEnemyState());
			nextScreen = "AttackEnemyBase";
			break;
		case eState.Poi:
			yield return StartCoroutine(EnterPoiState());
			nextScreen = "AttackPoi";
			break;
		case eState.Replay:
			yield return StartCoroutine(EnterReplayState());
			nextScreen = "ReplayScreen";
			break;
		case eState.Tutorial:
			yield return StartCoroutine(EnterTutorialState());
			nextScreen = "TutorialIntro";
			break;
		default:
			break;
		}

		FEScreenManager.Instance().OverlappedTransitionToScreen(nextScreen);

		while (FEScreenManager.Instance().IsTransitioning() == true)
		{
			yield return 0;
		}

		// m_state changes only after the destination screen has finished transitioning, so
		// IsLoggedIn and the pause handler see the old state for the whole switch.
		m_state	= m_targetState;

		// Clearing the flag releases the next waiting DoSwitchState, if there is one.
		m_stateSwitchInProgress	= false;
	}

	//-----------------------------------------------------------------------------
	private IEnumerator LoadScenes()
	//-----------------------------------------------------------------------------
	{
		// Waits until game data is ready and PlayerData exists, then loads the map scene only if
		// MapController is not present yet. Repeat calls from the enter methods therefore only
		// wait on these prerequisites.
		while (GameData.Instance() == null)
		{
			yield return 0;
		}
		while (GameData.Instance().IsReady() == false)
		{
			yield return 0;
		}
		
		while (PlayerData.Instance() == null)
		{
			yield return 0;
		}

		if (MapController.Instance() == null)
		{
			// The additive load keeps the current scene's objects, and yielding the AsyncOperation
			// resumes this coroutine once the load is done.
			AsyncOperation async = Application.LoadLevelAdditiveAsync("R2Map");
			yield return async;
		}
    }

	//-----------------------------------------------------------------------------
	private void	DecideChooseOrLocalBaseState()
	//-----------------------------------------------------------------------------
	{
		// Chooses LocalBase if the player already has a base, and ChooseBase otherwise.
		if (PlayerData.GetBaseData().IsBaseCreated() == true)
		{
			m_targetState	= eState.LocalBase;
		}
		else
		{
			m_targetState	= eState.ChooseBase;
		}
	}

	//-----------------------------------------------------------------------------
	private IEnumerator RecoverTransactionFailure()
	//-----------------------------------------------------------------------------
	{
		// Status 401 is checked before anything else, and it skips both the param file fetch and
		// the login retries.
		if (m_failedLogic.GetStatusCode() == 401)	// Authentication failure
		{
			// If we get a failure due to authentication, clear all login details, otherwise we'll just keep failing continuously.
			m_failedLogic	= null;
			PlayerData.Instance().ClearLoginData();
			m_targetState	= eState.Login;
			yield break;
		}

		m_failedLogic	= null;
		TimeSequencer.Instance().Clear();	// We don't know what other stuff might have been queued for the current screen.

		// With a stored token, param files are fetched first. If that request fails, login data is
		// cleared and recovery goes to Login without attempting a login.
		if (String.IsNullOrEmpty(PlayerData.GetPlayerToken()) == false)
		{
			GetParamFilesLogic	getParams	= new GetParamFilesLogic(-1, -1, -1, -1, -1);
			getParams.Submit();
			while (getParams.IsFinished() == false)
			{
				yield return 0;
			}
			if (getParams.HasSucceded() == false)
			{
				PlayerData.Instance().ClearLoginData();
				m_targetState	= eState.Login;
				yield break;
			}
		}
		
		// Allows up to five login attempts, with a five second wait after each failed one. If
		// every attempt fails, retries runs from 0 to 4 with five waits, about 25 seconds plus
		// request time, before falling through to Login.
		int	retries	= 0;
		while (retries < 5)
		{
			LoginLogic		login		= new LoginLogic(PlayerData.GetPlayerID(), PlayerData.GetPlayerPasswordHash());
			login.Submit();
			while (login.IsFinished() == false)
			{
				yield return 0;
			}

			// HasSucceded means the request completed. The login result then decides between
			// restoring the session and starting over at Login, and either way no retry follows.
			if (login.HasSucceded() == true)
			{
				if (login.GetResult() == LoginLogic.eResult.SUCCESS)
				{
					SetPlayerData(login.GetPlayerData(), login.GetMedals());
					// The fresh player data is stored first because DecideTutorialState pushes the
					// stored fields into PlayerData.
					DecideTutorialState();
				}
				else
				{
					PlayerData.Instance().ClearLoginData();
					m_targetState	= eState.Login;
				}
				yield break;
			}
	
			retries++;

	        yield return new WaitForSeconds(5.0f);
		}

		// Transaction failed retries - go to login as the default
		PlayerData.Instance().ClearLoginData();
		m_targetState	= eState.Login;
	}

	//-----------------------------------------------------------------------------
	private void	LeaveLoginState()
	//-----------------------------------------------------------------------------
	{
	}

	//-----------------------------------------------------------------------------
	private void	LeaveBaseState()
	//-----------------------------------------------------------------------------
	{
		// Removes the callback that EnterBaseState registered, so each base entry is paired with
		// one removal.
		MapController.Instance().RemoveFeatureGeneratedCallback(MapController.Feature.AI, OnAIBuilt);
		BuildingsController.Instance().DestroyAll();
		SalvageController.Instance().DestroyAll();
		// Object.Destroy takes effect later in the frame, so the children stay in the transform
		// while this loop walks over them.
		foreach (Transform child in MiscObjectsContainer.Instance().transform)
		{
			GameObject.Destroy(child.gameObject);
		}
        IncidentalDecorationGenerator.Instance().Clear();
		PlayerData.GetBattleData().ClearQuickRevengePlayerID();
		// Reset so that the next EnterBaseState assertion holds and its wait loop blocks until
		// OnAIBuilt runs again.
		m_baseBuilt = false;
	}

	//-----------------------------------------------------------------------------
	private void	LeaveChooseBaseState()
	//-----------------------------------------------------------------------------
	{
	}

	//-----------------------------------------------------------------------------
	private void	LeaveMapState()
	//-----------------------------------------------------------------------------
	{
		BuildingsController.Instance().DestroyAll();
        IncidentalDecorationGenerator.Instance().Clear();
    }

	//-----------------------------------------------------------------------------
	private void	LeaveEnemyState()
	//-----------------------------------------------------------------------------
	{
		// Stops any running battle before the attack screen destroys its base objects.
		BattleController.Instance().EnsureBattleNotRunning();

		AttackEnemyBaseScreen	enemyBaseScreen	= FEScreenManager.Instance().FindScreenComponent<AttackEnemyBaseScreen>("AttackEnemyBase");
		enemyBaseScreen.OnDestroyBase();
	}

	//-----------------------------------------------------------------------------
	private void	LeavePoiState()
	//-----------------------------------------------------------------------------
	{
		// Same teardown as the enemy base, using the POI attack screen.
		BattleController.Instance().EnsureBattleNotRunning();

		AttackPoiScreen	poiScreen	= FEScreenManager.Instance().FindScreenComponent<AttackPoiScreen>("AttackPoi");
		poiScreen.OnDestroyBase();
	}

	//-----------------------------------------------------------------------------
	private void	LeaveReplayState()
	//-----------------------------------------------------------------------------
	{
		// Same teardown as the enemy base, using the replay screen.
		BattleController.Instance().EnsureBattleNotRunning();

		ReplayAttackScreen replay = FEScreenManager.Instance().FindScreenComponent<ReplayAttackScreen>("ReplayScreen");
		replay.OnDestroyBase();
	}

	//-----------------------------------------------------------------------------
	private void	LeaveTutorialState()
	//-----------------------------------------------------------------------------
	{
	}

	//-----------------------------------------------------------------------------
	private IEnumerator	EnterChooseBaseState()
	//-----------------------------------------------------------------------------
	{
		// Waits for GPS to finish initialising and for the map scene. It then initialises the
		// location screen and waits for its m_initialised flag, so the screen is ready before the
		// switch transitions to it.
		while (GPSController.Instance().GetStatus() == GPSController.eStatus.INITIALISING)
		{
			yield return 0;
		}

		yield return StartCoroutine(LoadScenes());

		WelcomeChooseLocation	welcomeScreen	= FEScreenManager.Instance().FindScreenComponent<WelcomeChooseLocation>("WelcomeChooseLocation");
		welcomeScreen.Init();
		while (welcomeScreen.m_initialised == false)
		{
			yield return 0;
		}
	}

	//-----------------------------------------------------------------------------
	private IEnumerator EnterBaseState()
	//-----------------------------------------------------------------------------
	{
		// Base objects must have been torn down by LeaveBaseState before the base is entered
		// again.
		Assert.Test(m_baseBuilt == false, "Base is already built", null);

		// A non-null check here was started either by DoSwitchState for this switch or on resume.
		// It is awaited and then dropped before any building begins.
		if (m_checkDamageStateLogic != null)
		{
			while (m_checkDamageStateLogic.IsFinished() == false)
			{
				yield return 0;
			}
			m_checkDamageStateLogic	= null;
		}

		yield return StartCoroutine(LoadScenes());

		// Builds the home base view: buildings neutral, border off, tile rendering off, and the
		// player's base created as the focused POI.
		BuildingsController.Instance().ForceBuildingsToNeutral(true, true);
		BaseBorder.Instance().SwitchOff();

		MapCoord baseCoords = PlayerData.GetBaseData().GetLocationCoords();

		TileManager.Instance().SetTileRendering(false);

		MapPOI poi = MapController.Instance().CreatePOI(baseCoords, PlayerData.GetBaseData().GetPlayerID(), true);

		MapController.Instance().SetPoiFocus(poi);

		MapController.Instance().SetShouldCachePois(false);
		// m_baseZoomLevel is an int, so floor and ceil both return 18 and the zoom range collapses
		// to that one level.
		MapController.Instance().SetZoomExtents(Mathf.Floor(m_baseZoomLevel), Mathf.Ceil(m_baseZoomLevel));
		MapController.Instance().SetZoom(m_baseZoomLevel, true);
		MapController.Instance().SetCoords(baseCoords.Latitude, baseCoords.Longitude);
		// POI, road and AI features are set to manual updates, so the base area is generated by
		// the explicit build calls below.
		MapController.Instance().SetFeatureUpdateFrequency(MapController.Feature.POI, MapController.UpdateFrequency.Manual);
		MapController.Instance().SetFeatureUpdateFrequency(MapController.Feature.Roads, MapController.UpdateFrequency.Manual);
		MapController.Instance().SetFeatureUpdateFrequency(MapController.Feature.AI, MapController.UpdateFrequency.Manual);

		MapAiPathGenerator.Instance().createSpawnPointGameObjects				= false;
		MapAiPathGenerator.Instance().m_buildAstarPathfinding					= true;
		MapAiPathGenerator.Instance().m_reconnectGraphAfterCreateSpawnpoints	= false;
		// The callback is registered before BuildAI is called. OnAIBuilt then finishes the base
		// and sets m_baseBuilt, which the loop below waits for.
		MapController.Instance().AddFeatureGeneratedCallback(MapController.Feature.AI, OnAIBuilt);
		MapController.Instance().BuildScrollableFeatures();
		MapController.Instance().BuildRoads();

		// Position the camera for tilted HomeBase render
		CameraUseChildrenAsKeyframes.Instance().SetKeyframe("Tilted");

        MapController.Instance().BuildAI();
		while (m_baseBuilt == false)
		{
			yield return 0;
		}

		// We don't want to start if there are still any base bulding asset request e.g. because they're deliberately replaced.
		while (ServerTransactionController.Instance().IsBusy())
		{
			yield return 0;
		}
	}

	//-----------------------------------------------------------------------------
	private void OnAIBuilt()
	//-----------------------------------------------------------------------------
	{
		// Runs once the AI feature has been generated. It creates the base buildings, salvage and
		// decoration positions, then sets the flag that EnterBaseState polls.
		BuildingsController.Instance().CreateBase(PlayerData.GetBaseData(), true);
		SalvageController.Instance().CreateSalvage();
		IncidentalDecorationGenerator.Instance().GenerateDecorationPositions();
		m_baseBuilt = true;
	}

	//-----------------------------------------------------------------------------
	private IEnumerator	EnterMapState()
	//-----------------------------------------------------------------------------
	{
		// Forcibly load any screens that haven't loaded yet.
		LoadScreenProxy("LeaderboardScreen");
		LoadScreenProxy("LeaderboardRegions");
		LoadScreenProxy("LeaderboardPlayers");
		// Nothing here needs to wait, so the coroutine ends on its first step.
		yield break;
	}

	//-----------------------------------------------------------------------------
	private void LoadScreenProxy(string screenName)
	//-----------------------------------------------------------------------------
	{
		FEScreenProxy screenProxy = FEScreenManager.Instance().FindScreenComponent<FEScreenProxy>(screenName);
		// Screens without a proxy component are skipped, and UnityEngine.Object's bool conversion
		// also treats destroyed components as missing.
		if (screenProxy)
		{
			screenProxy.ForceScreenLoad();
		}
	}

	//-----------------------------------------------------------------------------
	private IEnumerator	EnterEnemyState()
	//-----------------------------------------------------------------------------
	{
		// Store the achievement stats before anything has changed.
		// Do it here so that it up to date with all the response processing that's taken place on other screens.
		PlayerData.GetAchievements().StorePreBattleStats();

		// OnBuildBase starts building on the attack screen. The switch does not reach its screen
		// transition until the screen's baseBuilt flag is set.
		AttackEnemyBaseScreen	enemyBase	= FEScreenManager.Instance().FindScreenComponent<AttackEnemyBaseScreen>("AttackEnemyBase");
		enemyBase.OnBuildBase();

		// Wait until the base has been built before proceeding any further.
		while (enemyBase.baseBuilt == false)
		{
			yield return 0;
		}
	}

	//-----------------------------------------------------------------------------
	private IEnumerator	EnterPoiState()
	//-----------------------------------------------------------------------------
	{
		// Same build-and-wait pattern as the enemy base, using the POI attack screen.
		AttackPoiScreen	enemyBase	= FEScreenManager.Instance().FindScreenComponent<AttackPoiScreen>("AttackPoi");
		enemyBase.OnBuildBase();

		// Wait until the base has been built before proceeding any further.
		while (enemyBase.baseBuilt == false)
		{
			yield return 0;
		}
	}

	//-----------------------------------------------------------------------------
	private IEnumerator	EnterReplayState()
	//-----------------------------------------------------------------------------
	{
		// Same build-and-wait pattern as the enemy base, using the replay screen.
		ReplayAttackScreen replayBase = FEScreenManager.Instance().FindScreenComponent<ReplayAttackScreen>("ReplayScreen");
		replayBase.OnBuildBase();

		// Wait until the base has been built before proceeding any further.
		while (replayBase.baseBuilt == false)
		{
			yield return 0;
		}
	}

	//-----------------------------------------------------------------------------
	private void	DecideTutorialState()
	//-----------------------------------------------------------------------------
	{
		// Uses the data stored by SetPlayerData, and starts the tutorial before asking whether a
		// lesson is in progress.
		PlayerData.Instance().SetPlayerData(m_playerDataHastable, m_medals);
		TutorialController.Instance().StartTutorial();

		// Check whether we are in the tutorial.
		if (TutorialController.Instance().IsInLesson() == true)
		{
			Hashtable lastStepsComplete = PlayerData.GetBaseData().GetTutorialSteps();

			if (lastStepsComplete.ContainsKey("CurrentPhase") == true)
			{
				// For example, CurrentPhase "Intro" gives Tutorial and "ChooseBase" gives
				// ChooseBase. Any other value gives LocalBase, including a non-string value that
				// the as cast turns into null.
				string phase = lastStepsComplete["CurrentPhase"] as string;
				if(phase == "Intro")
				{
					m_targetState = eState.Tutorial;
				}
				else if(phase == "ChooseBase")
				{
					m_targetState = eState.ChooseBase;
				}
				else
				{
					// We've been through the intro and we've setup the base.  Go there.
					m_targetState = eState.LocalBase;
				}
			}
			else
			{
				// A lesson with no recorded phase is sent to the Tutorial state.
				m_targetState = eState.Tutorial;
			}
			
		}
		else
		{
			// Outside a lesson, the choice rests only on whether a base exists.
			DecideChooseOrLocalBaseState();
		}
	}

	//-----------------------------------------------------------------------------
	private IEnumerator EnterTutorialState()
	//-----------------------------------------------------------------------------
	{
		// Yields for one frame and does no other setup before the TutorialIntro screen is shown.
		yield return 0;
	}

	//-----------------------------------------------------------------------------
	private void	OnApplicationPause(bool pause)
	//-----------------------------------------------------------------------------
	{
		// Only resuming is handled; pausing does nothing here.
		if (pause == false)
		{
			if (IsStateSwitchInProgress() == true)
			{
				// It doesn't seem worth trying to support this.
				return;
			}
			// A check is started only on the home base, only while the base is not already
			// damaged, and only when no check is outstanding.
			if (m_state == eState.LocalBase && PlayerData.GetBaseData().IsDamaged() == false && m_checkDamageStateLogic == null)
			{
				m_checkDamageStateLogic	= new CheckDamageStateLogic();
				// Pass the function explicitly because button clicks are still queued until the app comes to the foreground.
				// If we don't call immediately, our game will behave as if we're damaged until we return to it.
				m_checkDamageStateLogic.Submit(CheckDamageStateLogicFinished);
			}
		}
	}

	//-----------------------------------------------------------------------------
	private void	CheckDamageState()
	//-----------------------------------------------------------------------------
	{
		// Started from DoSwitchState without a completion callback. EnterBaseState waits for this
		// request to finish and then discards it.
		if (m_checkDamageStateLogic == null && PlayerData.GetBaseData().IsDamaged() == false)
		{
			m_checkDamageStateLogic	= new CheckDamageStateLogic();
			m_checkDamageStateLogic.Submit();
		}
	}

	//-----------------------------------------------------------------------------
	private void	CheckDamageStateLogicFinished(TransactionLogic logic)
	//-----------------------------------------------------------------------------
	{
		// Acts only on a successful request that is still being tracked. A STRONG result reloads
		// the home base through a normal state switch, which waits behind any switch already in
		// progress.
		if (m_checkDamageStateLogic != null && logic.HasSucceded() == true)
		{
			if (m_checkDamageStateLogic.GetResult() == CheckDamageStateLogic.eResult.STRONG)
			{
				// When the tweak is on, pending transactions are cleared before the home base is
				// reloaded.
				if(GameTweaks.Instance().m_clearTransactionsIfDamaged) {
					ServerTransactionController.Instance().ClearTransactions();
				}

				SwitchToState(eState.LocalBase);
			}
			// Cleared whether or not a reload was triggered, so the next resume can check again.
			m_checkDamageStateLogic	= null;
		}
	}

	//-----------------------------------------------------------------------------
    public void StartConnectionErrorTests()
    //-----------------------------------------------------------------------------
    {
		StartCoroutine(StartConnectionErrorTests_WhenSafe());
    }

	//-----------------------------------------------------------------------------
	private IEnumerator StartConnectionErrorTests_WhenSafe()
	//-----------------------------------------------------------------------------
	{
		// Waits until no screen transition is running, a ServerController exists, and its
		// connectivity state has left both TESTING and UNTESTED, and then ends.
		while (FEScreenManager.Instance().IsTransitioning() == true)
		{
			yield return 0;
		}

		while (ServerController.Instance() == null)
		{
			yield return 0;
		}

		while ((ServerController.Instance().GetState() == ServerController.eConnectivityState.TESTING) || (ServerController.Instance().GetState() == ServerController.eConnectivityState.UNTESTED))
		{
			yield return 0;
		}
	}
}
