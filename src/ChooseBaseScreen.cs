/*
 * Drives the base-placement map screen: the player taps to zoom in on a spot, and once zoomed far
 * enough a search runs for a nearby spot that suits a base, which they then confirm or drop. Taps,
 * the GPS button and a successful search all start the same timed scroll-zoom, which Update steps
 * each frame from a start zoom and position towards a target. When a zoom that began at or past
 * m_maxZoomNeededForSelection ends, AttemptBasePlacement asks the map to build AI features, and
 * OnAIBuilt, called back when they are ready, picks the location. m_busy and m_canceled guard that
 * asynchronous step, and BaseConfirmed submits the chosen coordinate before GoToBase switches game
 * state.
 */
using UnityEngine;

public class ChooseBaseScreen : MonoBehaviour 
{
	/// <summary>
	/// Inspector toggle: when set, the next Update recentres the map on startLatitude and
	/// startLongitude and clears it again, so it fires once.
	/// </summary>
	public bool repos;
	
    public float startLatitude = 50.82277f;
	public float startLongitude = -0.1456654f;
	public float zoomLevel = 16;
	/// <summary>
	/// Zoom levels added per tap: from zoom 11 a tap targets 14, capped at m_maxZoom.
	/// </summary>
	private float m_zoomLevelsPerStage = 3;
	private bool m_mapDragEnabled = true;
	
	/// <summary>
	/// World position a placement search starts from; reset to the origin before each search and
	/// set to the found spot afterwards.
	/// </summary>
	private Vector3 m_baseLoc = Vector3.zero;
	
	private MapCoord m_centrePos;
	private float m_zoom;
	private float m_minZoom;
	private float m_maxZoom;
	/// <summary>
	/// True while a placement search or base creation is running; taps, pinch zoom and confirmation
	/// are ignored, and the scroll-zoom stops moving the map.
	/// </summary>
	private bool m_busy;
	/// <summary>
	/// Number of locations found during this visit, reported when the base is finally placed.
	/// </summary>
	private int m_locationsConsidered;
	
	private UILabel m_instructionLabel;
	private GameObject m_locationButton;
	
	private GameObject m_clickPrompt;
	private GameObject m_confirmPrompt;
	private GameObject m_updatingCogs;
	
	private GameObject m_baseBorder;
	
	private MapCoord m_targetMapPos;

	public float m_zoomScrollTime = 1.0f;
	public float m_maxZoomNeededForSelection = 14.0f;
	private float m_startZoom;
	private MapCoord m_startPos;
	/// <summary>
	/// Seconds left in the running scroll-zoom; a positive value means animating, and -1 marks no
	/// animation.
	/// </summary>
	private float m_currentZoomScrollTime = -1.0f;
	private float m_targetZoom = -1.0f;
	/// <summary>
	/// Set when the current scroll-zoom should end in AttemptBasePlacement; it also blocks
	/// BaseConfirmed until that has happened.
	/// </summary>
	private bool goToNextStageAfterScrollZoom = false;
	
	private bool m_canceled;
	
	private void Awake()
	{
		m_instructionLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "Title");
		m_locationButton = GameObjectUtils.FindChildGameObject(transform, "GpsButton");
		m_clickPrompt = GameObjectUtils.FindChildGameObject(transform, "ClickPrompt");
		m_confirmPrompt = GameObjectUtils.FindChildGameObject(transform, "YesNoPrompt");
		m_updatingCogs = GameObjectUtils.FindChildGameObject(transform, "UpdatingCogs");
		
		m_clickPrompt.SetActive(true);
		m_confirmPrompt.SetActive(false);
		m_updatingCogs.SetActive(false);
	}
	
	/// <summary>
	/// Stores the centre and zoom range and applies them to the map at once;
	/// OnTransitionToScreenStarted re-applies the same stored values.
	/// </summary>
	public void SetPosAndZoom( MapCoord pos, float zoom, float minZoom, float maxZoom )
	{
		m_centrePos = pos;
		m_zoom = zoom;
		m_minZoom = minZoom;
		m_maxZoom = maxZoom;	
		
		// Set label.
		UpdateLabel();
		
		TileManager.Instance().SetTileRendering(true);
			
		// Ensure map is at the right coords and zoom (for poi, roads, etc) in this screen.
		MapController.Instance().SetCoords(m_centrePos.Latitude, m_centrePos.Longitude);
		MapController.Instance().SetZoomExtents(m_minZoom, m_maxZoom);
		MapController.Instance().SetZoom(m_zoom, true);
		MapController.Instance().SetShouldCachePois(false);
		CameraUseChildrenAsKeyframes.Instance().SetKeyframe("BasePlacement");
	}
	
	private void UpdateLabel()
	{	
		// Exact comparison works because every zoom path either clamps with Min or Clamp or ends
		// the animation exactly on its target, so reaching the top lands on m_maxZoom itself.
		if (m_zoom == m_maxZoom)
		{
        	m_instructionLabel.text = Localization.Get("TEXT_ChooseBase_ClickToPlace");
		}
		else
		{
        	m_instructionLabel.text = Localization.Get("TEXT_ChooseBase_ClickToZoom");
		}		
	}
	
	private void OnTransitionToScreenStarted()
	{
		GPSController.eStatus gpsStatus = GPSController.Instance().GetStatus();
		// The GPS button is offered only when a location was obtained by GPS or by IP lookup.
		m_locationButton.SetActive(gpsStatus == GPSController.eStatus.SUCCESSFUL_GPS || gpsStatus == GPSController.eStatus.SUCCESSFUL_IP);
		
		// Make sure the correct tiles are visible.
		TileManager.Instance().SetTileRendering(true);
		
		// Ensure map is at the right coords and zoom (for poi, roads, etc) in this screen.
		MapController.Instance().SetCoords(m_centrePos.Latitude, m_centrePos.Longitude);
		MapController.Instance().SetZoomExtents(m_minZoom, m_maxZoom);
		MapController.Instance().SetZoom(m_zoom, true);
		
		// POIs refresh as the map scrolls, while roads and AI are built only on request;
		// AttemptBasePlacement later switches AI to build when scrolling ends.
		MapController.Instance().SetFeatureUpdateFrequency( MapController.Feature.POI, MapController.UpdateFrequency.Scroll);
		MapController.Instance().SetFeatureUpdateFrequency( MapController.Feature.Roads, MapController.UpdateFrequency.Manual);
		MapController.Instance().SetFeatureUpdateFrequency( MapController.Feature.AI, MapController.UpdateFrequency.Manual);
		
		MapController.Instance().SetShouldCachePois(false);
		
		POIRenderer.Instance().parentObject = MapObjectsContainer.Instance().transform;
		MapController.Instance().BuildScrollableFeatures();
		
		CameraUseChildrenAsKeyframes.Instance().SetKeyframe("BasePlacement");
		
		// Offset the base placements some distance away from the edges.
		float camHeight = Camera.main.transform.position.y * Mathf.Tan(Camera.main.fieldOfView / 2f * Mathf.Deg2Rad);
		float camWidth = camHeight * Camera.main.aspect;
		float offsetFromEdge = camHeight * 0.3f;
		camHeight -= offsetFromEdge;
		camWidth -= offsetFromEdge;
		
		// The border is created hidden at m_baseLoc and is only shown and scaled once a search
		// starts.
		GameObject o = Resources.Load("Buildings/Placement/BASE_BORDER") as GameObject;
        m_baseBorder = Instantiate(o, m_baseLoc, Quaternion.identity) as GameObject;
		m_baseBorder.SetActive(false);
		
		// Update prompts.
		m_clickPrompt.SetActive(true);
		m_confirmPrompt.SetActive(false);
		m_updatingCogs.SetActive(false);
		
		SetMapDragEnabled(true);

		// Clears state left from a previous visit so taps work straight away.
		m_busy = false;
		m_locationsConsidered = 0;
		
		BasePlacementTracker.Instance().PlaceBaseStarted();
	}
	
	private void OnTransitionAwayFromScreenStarted()
	{
		// Always cancel the zoom-in when transitioning away.
		m_currentZoomScrollTime = -1.0f;
		
		// Destroyed here and re-created by OnTransitionToScreenStarted on the next entry.
		Destroy(m_baseBorder);
		m_baseBorder = null;
	}
	
	private void OnTransitionAwayFromScreenFinished()
	{
		// Removes every child of the map objects container once the screen has left.
		foreach(Transform t in MapObjectsContainer.Instance().transform)
			Destroy(t.gameObject);
	}
	
	private void Update()
	{
		if (repos)
		{
			repos = false;

			MapController.Instance().SetCoords(
				startLatitude, 
				startLongitude
				);
		}
		
		if (m_currentZoomScrollTime > 0.0f)
		{
			// Counts the remaining time down without going below zero, so the last frame lands
			// exactly on zero and therefore exactly on the targets.
			float zeroZoomScroll = Mathf.Max(0.0f, m_currentZoomScrollTime - Time.deltaTime);
			m_currentZoomScrollTime = zeroZoomScroll;
			// SmoothStep runs from the target at ratio 0 to the start at ratio 1, so the zoom
			// eases towards the target as time runs out: with 1 s total, start 13 and target 16,
			// half a second in gives 14.5.
			m_zoom = Mathf.SmoothStep(m_targetZoom, m_startZoom, m_currentZoomScrollTime / m_zoomScrollTime);
			
			MapController.Instance().SetZoom(m_zoom, false);
			
			// Update base border - we resize this crudely so it's more performance-friendly,
			// since the "real" base asset takes a while to build its AI props.
			if (m_baseBorder.activeSelf)
			{
				// Scale halves for each level below 18: zoom 18 gives 1, zoom 16 gives 0.25.
				float zoomChange = 18.0f - m_zoom;
				float scaleAmt = Mathf.Pow(0.5f, zoomChange);
				m_baseBorder.transform.localScale = Vector3.one * scaleAmt;
			}
			
			// Also zoom towards a target lat-long.
			float targetLong = Mathf.SmoothStep(m_targetMapPos.Longitude, m_startPos.Longitude, m_currentZoomScrollTime / m_zoomScrollTime);
			float targetLat = Mathf.SmoothStep(m_targetMapPos.Latitude, m_startPos.Latitude, m_currentZoomScrollTime / m_zoomScrollTime);
			
			// While a search is running the map is not moved, so the centre captured by
			// AttemptBasePlacement stays where the AI is being built.
			if (!m_busy)
			{
				MapController.Instance().SetCoords(targetLat, targetLong);
			}
			
			// Finished scrolling?
			if (m_currentZoomScrollTime <= 0.0f)
			{
				UpdateLabel();
				
				if (goToNextStageAfterScrollZoom)
				{
					goToNextStageAfterScrollZoom = false;
					
					// The search starts from the world origin, the same point the border is placed
					// on in AttemptBasePlacement.
					m_baseLoc = Vector3.zero;
					
					AttemptBasePlacement();
				}
			}
		}
	}
	
	private void OnClick()	// UnityNGUI_BroadcastOnClick
	{
		// Taps are ignored while a search or creation is in progress.
		if (m_busy)
			return;
		
		// Determine the coords where the mouse clicked.
		Vector3 mapForward = MapController.Instance().transform.forward * -1.0f;
		// A plane through the world origin facing opposite the map's forward axis; the tap ray is
		// intersected with it.
		Plane groundUnderCamera = new Plane(mapForward, Vector3.zero);
		
		Vector3 mousePos = FEScreenManagerInput.Instance().GetActionPosition();
		Ray mouseRay = Camera.main.ScreenPointToRay(mousePos);
		
		float enter = 0.0f;
		// Distance along the ray where it meets that plane; the hit point is then converted to a
		// latitude and longitude.
		groundUnderCamera.Raycast(mouseRay, out enter);
		Vector3 hitPos = mouseRay.GetPoint(enter);
		
		MapCoord clickPos = MapUtils.WorldToMapPos(hitPos);
		
		// Kick off a scroll-zoom towards that position.
		bool mustGoToNextStageAfterZoom = (m_zoom >= m_maxZoomNeededForSelection);	// If zooming far enough, goes immediately to next stage.		
		m_targetZoom = Mathf.Min(m_zoom + m_zoomLevelsPerStage, m_maxZoom);
		
		m_targetMapPos = clickPos;
		
		m_startZoom = m_zoom;
		// Start values are captured so Update can interpolate from the current view towards the
		// tap.
		m_startPos = MapController.Instance().GetCoords();
		m_currentZoomScrollTime = m_zoomScrollTime;
		
		goToNextStageAfterScrollZoom = mustGoToNextStageAfterZoom;
	}
	
	private void OnDrag( Vector2 delta ) 	// UnityNGUI_BroadcastOnDrag
	{
		// Only cancel if this delta came from a drag, or whether it's just mouse movement.
		if (!m_mapDragEnabled)
			return;
			
		if (m_baseBorder.activeSelf)
		{
			// Dragging the map while a border is shown withdraws that candidate.
			BaseCancelled();
		}
	}
	
	private void OnZoom( float zoom )	// UnityNGUI_BroadcastOnZoom
	{
		if (m_busy)
			return;
		
		if (m_baseBorder.activeSelf)
		{
			BaseCancelled();
		}
		
		// A pinch cancels pending taps and any running scroll-zoom so the two don't both drive
		// m_zoom.
		FEScreenManagerInput.Instance().CancelClicks();
		m_currentZoomScrollTime = -1;
		
		// The raw delta is divided by 200, so a delta of 100 zooms in half a level; the result is
		// then kept within the allowed range.
		float newZoom = m_zoom + zoom/200.0f;
		newZoom = Mathf.Clamp(newZoom, m_minZoom, m_maxZoom);

		if (m_zoom != newZoom)
		{
			m_zoom = newZoom;
			MapController.Instance().SetZoom(m_zoom, false);		
			
			UpdateLabel();						
		}
	}
	
	private void OnGpsClicked()
	{
		Vector2 currentLonLat = GPSController.Instance().GetLonLat();
		
		m_targetZoom = m_maxZoom;
		// The vector's y is passed first and its x second when building the target coordinate.
		m_targetMapPos = new MapCoord(currentLonLat.y, currentLonLat.x);
		
		m_startZoom = m_zoom;
		m_startPos = MapController.Instance().GetCoords();
		m_currentZoomScrollTime = m_zoomScrollTime;
		// GPS always zooms straight to maximum and then searches, whatever the current zoom.
		goToNextStageAfterScrollZoom = true;
	}
	
	private void OnBackButton()	// UnityNGUI_BroadcastOnClick
	{
    	WelcomeChooseLocation welcomeChooseLocationScreen = FEScreenManager.Instance().FindScreenComponent<WelcomeChooseLocation>("WelcomeChooseLocation");
		// Asks the previous screen to reset its position and zoom before returning to it.
		welcomeChooseLocationScreen.SetShouldResetPosAndZoom();
			
		FEScreenManager.Instance().TransitionToNewScreen("WelcomeChooseLocation", false);
	}
	
	private void AttemptBasePlacement()
	{
		m_busy = true;
		m_canceled = false;
		// The dialog's cancel callback is CancelPlacingBase, which sets m_canceled so a late
		// OnAIBuilt is ignored.
		MessageDialog.Show(Localization.Get("TEXT_Locating_Base_Message"), 0.0f, false, CancelPlacingBase);
		m_updatingCogs.SetActive(true);
		
		// Determine good place for base.
		m_centrePos = MapController.Instance().GetCoords();
		
		// Show the base border.
		if (m_baseBorder != null)
		{
			// The border starts at the origin, sized for the current zoom with the same
			// halving-per-level rule as Update.
			float zoomChange = 18.0f - MapController.Instance().GetZoom();
			float scaleAmt = Mathf.Pow(0.5f, zoomChange);
			m_baseBorder.transform.position = Vector3.zero;
			m_baseBorder.transform.localScale = Vector3.one * scaleAmt;
			m_baseBorder.SetActive(true);
		}
		
		// A temporary POI is created at the current centre and set as the map's POI focus before
		// features are rebuilt.
		MapPOI tempBasePoi = MapController.Instance().CreatePOI(m_centrePos, null, true);
		tempBasePoi.vectorTileScale = 2.0f;
		MapController.Instance().SetPoiFocus(tempBasePoi);
		MapController.Instance().SetShouldCachePois(false);		// pois are requested by click, so don't cache
										
		// AI features are built when scrolling ends and report back through OnAIBuilt;
		// CancelBusyState undoes both settings.
		MapController.Instance().SetFeatureUpdateFrequency( MapController.Feature.AI, MapController.UpdateFrequency.ScrollEnd);
		MapController.Instance().AddFeatureGeneratedCallback( MapController.Feature.AI, OnAIBuilt );
		
		// Spawn-point objects and pathfinding nodes are switched off for this build.
		MapAiPathGenerator.Instance().createSpawnPointGameObjects = false;

		MapAiPathGenerator.Instance().m_buildAstarPathfinding = false; //disable Astar nodes creation. We don't plan roadnodes in chooseBase.					
		
		// Starts the asynchronous build; nothing further happens until OnAIBuilt runs or the
		// player cancels.
		MapController.Instance().BuildScrollableFeatures();
	}
	
	private void CancelPlacingBase()
	{
		// Set before the busy state is cleared so an AI callback already on its way returns early.
		m_canceled = true;
		CancelBusyState();
		BaseCancelled();
	}
	
	private void OnAIBuilt()
	{
		if (m_canceled)
			return;
		
		// The zoom is truncated here, unlike in Update: at zoom 16.7 the change is 2 and the scale
		// 0.25.
		int zoomChange = 18 - (int)MapController.Instance().GetZoom();
		float scaleAmt = Mathf.Pow(0.5f, zoomChange);
		using (AutoBuildingPlacer autoBuildingPlacer = new AutoBuildingPlacer(m_baseLoc, scaleAmt))
		{	
			Vector3 goodLoc = Vector3.zero;

			// Returns false when no spot is found, in which case goodLoc is not used.
			bool foundValidLocation = autoBuildingPlacer.GetBestLocation(4, out goodLoc);
			
			if (foundValidLocation)
			{
				// Closes the locating message if it is still up.
				if (FEScreenManager.Instance().IsScreenOnStack("MessageDialog"))
				{
					FEScreenManager.Instance().PopScreen("MessageDialog");
				}

				// A fresh scroll-zoom pans from the search origin to the found spot at maximum
				// zoom; clearing goToNextStageAfterScrollZoom stops it from starting another
				// search.
				m_startPos = MapUtils.WorldToMapPos(m_baseLoc);
				m_targetMapPos = MapUtils.WorldToMapPos(goodLoc);
				
				m_startZoom = m_zoom;
				m_targetZoom = m_maxZoom;
				m_currentZoomScrollTime = m_zoomScrollTime;

				goToNextStageAfterScrollZoom = false;
				
				m_baseLoc = goodLoc;

				m_clickPrompt.SetActive(false);
				m_confirmPrompt.SetActive(true);
				// Map dragging is locked while the confirm prompt is shown, so OnDrag cannot
				// withdraw the candidate.
				SetMapDragEnabled(false);
				
				m_locationsConsidered++;
			}
			else
			{
				// On failure a retry message is shown and the click prompt stays up.
				MessageDialog.Show(Localization.Get("TEXT_BaseLocation_TryElsewhere"), 0f, true, null);
			}
		}
		
		// Runs on both outcomes, restoring manual AI updates and releasing the busy flag.
		CancelBusyState();
	}
	
	/// <summary>
	/// Shared tear-down for a search, used after OnAIBuilt and when the player cancels.
	/// </summary>
	private void CancelBusyState()
	{
		MapController.Instance().SetFeatureUpdateFrequency( MapController.Feature.AI, MapController.UpdateFrequency.Manual);
		MapController.Instance().RemoveFeatureGeneratedCallback( MapController.Feature.AI, OnAIBuilt );
		
		MapController.Instance().CancelPendingFeatureRequests();
		
		m_updatingCogs.SetActive(false);
		m_busy = false;
	}
	
	private void BaseConfirmed()
	{
		// Refused while a search or creation is running, or while a zoom is still on its way to
		// starting one.
		if (m_busy || goToNextStageAfterScrollZoom)
			return;
		
		m_busy = true;
		m_clickPrompt.SetActive(false);
		m_confirmPrompt.SetActive(false);
		
		SetMapDragEnabled(true);
		
		CreateBaseLogic logic = new CreateBaseLogic();
		// m_targetMapPos holds the map position of the spot found by the last search.
		logic.Init(m_targetMapPos.Latitude, m_targetMapPos.Longitude);
		logic.Submit(null);

        // OnBaseCreated runs when the transaction dialog finishes.
        BusyTransactionDialog.Show(logic, OnBaseCreated);
	}
	
	/// <summary>
	/// Restores the click prompt and dragging and hides the border; the found location stays in the
	/// fields but is no longer offered.
	/// </summary>
	private void BaseCancelled()
	{
		m_clickPrompt.SetActive(true);
		m_confirmPrompt.SetActive(false);
		
		SetMapDragEnabled(true);
		
		m_baseBorder.SetActive(false);
	}
	
	private void OnBaseCreated( TransactionLogic logic )
	{
		StartCoroutine(GoToBase());
	}
	
	private System.Collections.IEnumerator GoToBase()
	{
		// Start tracking stats.
		BasePlacementTracker.Instance().PlaceBaseEnded(PlayerData.GetBaseData().GetLocationCoords(), m_locationsConsidered);
		
		// Add a poi for the Base.
		// -- StateBattle can't find pois until the PlayerData has been updated by logic returning from CreateBaseLogic...
		// -- which includes now.
		MapController.Instance().CreatePOI(PlayerData.GetBaseData().GetLocationCoords(), PlayerData.GetBaseData().GetPlayerID(), true);
		
		// Waits one frame before checking for transitions.
		yield return 0;
		
		// Let screens transition away and dialogs close before we send off into Unity's thunderdome.
    	while (FEScreenManager.Instance().IsTransitioning())
    	{
    		yield return 0;
    	}
		
		// Also waits until no tutorial overlay is on the stack.
		while (FEScreenManager.Instance().IsScreenOnStack("TutorialOverlay"))
    	{
    		yield return 0;
    	}
		
		// From a nice clean menu, jump into the game.
		GameStateController.Instance().SwitchToState(GameStateController.eState.LocalBase);	
	}
	
	/// <summary>
	/// The flag lets OnDrag ignore drag events while the ScrollMapOnDrag component is off.
	/// </summary>
	private void SetMapDragEnabled( bool state )
	{
		m_mapDragEnabled = state;
		GetComponent<ScrollMapOnDrag>().enabled = state;
	}
}
