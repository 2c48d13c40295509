/*
 * Lets the player drag a base model over the map and confirm its spot. On entry it scales the
 * model and the placement distances to the current zoom, hides the model and asks the map to build
 * AI features; OnAIBuilt then moves the model to a good spot near m_baseLoc, counts spawn points
 * around it and reveals it. While the model is dragged, LateUpdate recounts spawn points and
 * refreshes the feedback label. The confirm button is enabled only when the placer reports success
 * and at least NUM_SPAWN_POINTS_NEEDED spawn points exist; confirming submits CreateBaseLogic, and
 * GoToBase switches to the local base state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ConfirmBaseScreen : MonoBehaviour
{
	/// <summary>
	/// Minimum number of spawn points inside the AI bounds before the confirm button is enabled.
	/// </summary>
	public const int NUM_SPAWN_POINTS_NEEDED = 4;
	
	private GameObject m_base;
	private GameObject m_baseBorder;
	private bool m_goodLocationFound = false;
	private Renderer[] m_baseRenderers;

	private GameObject m_confirm;
	
	public Vector3 m_baseLoc = new Vector3(0.0f, 0.0f, 0.0f);
	public float zoomLevel = 18.0f;
	
	private UILabel m_positionLabel;
	private int m_spawnPointCount;
	
	private float oldAiBounds;
	private float oldVectorBounds;
	/// <summary>
	/// True between the placer's start and end drag events; LateUpdate does nothing otherwise.
	/// </summary>
	private bool m_dragging = false;
	/// <summary>
	/// Cube last used for counting spawn points, also drawn as an editor gizmo.
	/// </summary>
	private Bounds bounds;
	
	private void Awake()
	{
		m_positionLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "PositionFeedbackLabel");
		m_confirm = GameObjectUtils.FindChildGameObject(transform, "ConfirmButton");
	}
	
	private void OnTransitionToScreenStarted()
	{
		// Base scale multiplier, dependent on map zoom level.
		int zoomChange = 18 - (int)MapController.Instance().GetZoom();
		// With the truncated zoom, 18 gives 1, 17 gives 0.5 and 16 gives 0.25; every method here
		// uses the same factor.
		float scaleAmt = Mathf.Pow(0.5f, zoomChange);
		
		// Instantiate a base and put it at m_baseLoc.
		FEScreen screen = GetComponent<FEScreen>();
		// Replaces the screen's input receivers with a single one rooted at the map objects
		// container, where the base model is parented.
		screen.m_externalInputReceivers = new FEScreen.ExternalInputReceiver[1];
		screen.m_externalInputReceivers[0] = new FEScreen.ExternalInputReceiver();
		screen.m_externalInputReceivers[0].m_roots = new Transform[1];
		screen.m_externalInputReceivers[0].m_roots[0] = MapObjectsContainer.Instance().transform;
		
		PoiVectorRenderer.Instance().WorldSpaceGroundUVs = false;
		// Line width moves halfway towards the scale: at 0.25 it becomes 0.625. It is restored to
		// 1 when leaving.
		PoiVectorRenderer.Instance().SetWidthScale( (scaleAmt + 1.0f) / 2.0f);
		
		MapPOI tempBasePoi = MapController.Instance().CreatePOI(MapController.Instance().GetCoords(), null, true);
		MapController.Instance().SetPoiFocus(tempBasePoi);
		MapController.Instance().SetShouldCachePois(false);
		MapController.Instance().SetFeatureUpdateFrequency( MapController.Feature.POI, MapController.UpdateFrequency.Scroll);
		MapController.Instance().SetFeatureUpdateFrequency( MapController.Feature.Roads, MapController.UpdateFrequency.ScrollThreshold);
		MapController.Instance().SetFeatureScrollThreshold( MapController.Feature.Roads, 1.0f);
		MapController.Instance().SetFeatureUpdateFrequency( MapController.Feature.AI, MapController.UpdateFrequency.ScrollEnd);
		
		BusyBuildingAIDialog.Show();
		
		// OnAIBuilt fires when AI features are ready; it is unregistered on leaving.
		MapController.Instance().AddFeatureGeneratedCallback( MapController.Feature.AI, OnAIBuilt );
		
		MapAiPathGenerator.Instance().createSpawnPointGameObjects = false;
		MapController.Instance().BuildScrollableFeatures();
		
		GameObject o = Resources.Load("Buildings/Placement/BASE") as GameObject;
        m_base = Instantiate(o, m_baseLoc, Quaternion.identity) as GameObject;
		m_base.transform.parent = MapObjectsContainer.Instance().transform;
		m_base.transform.localScale *= scaleAmt;
		
		DraggableBuildingPlacer placer = m_base.GetComponent<DraggableBuildingPlacer>();
		placer.startDragEvent += OnStartDragBuilding;
		placer.endDragEvent += OnEndDragBuilding;
		placer.SetRepositionMode(Tweakables.Instance().baseMaxDistanceToSnapToRoad);
		// Placer distances are in world units, so they shrink with the model at lower zoom.
		placer.distanceFromRoad *= scaleAmt;
		placer.radiusRoads *= scaleAmt;
		placer.radiusBuildings *= scaleAmt;
		placer.maxDistanceToSnapToRoad *= scaleAmt;
		placer.m_mustFaceForwards = true;
		placer.m_snapToRoad = false;
				
		// Hide the building initially - it will form.
		m_baseRenderers = m_base.GetComponentsInChildren<Renderer>();
		// Renderers stay off until OnAIBuilt has positioned the base.
		foreach( Renderer r in m_baseRenderers)
			r.enabled = false;
		
		// Determine good minimum and maximum movement.
		float mapTileSizeWorldUnits = scaleAmt * MapAiPathGenerator.Instance().transform.lossyScale.x * MapAiPathGenerator.Instance().playAreaBoundsLength;

		// Camera height times the tangent of half the field of view: about 57.7 for y = 100 and 60
		// degrees, after which 30% of that is trimmed from both values.
		float camHeight = Camera.main.transform.position.y * Mathf.Tan(Camera.main.fieldOfView / 2f * Mathf.Deg2Rad);
		float camWidth = camHeight * Camera.main.aspect;
		float offsetFromEdge = camHeight * 0.3f;
		camHeight -= offsetFromEdge;
		camWidth -= offsetFromEdge;
		
		// Subtracting half the play-area length keeps the whole square inside the limits: 40.4
		// with a length of 20 gives 30.4.
		float halfCamHeight = camHeight - (mapTileSizeWorldUnits / 2.0f);
		float halfCamWidth = camWidth - (mapTileSizeWorldUnits / 2.0f);
		
		// NOTE: On a vertically-oriented device, you might expect that camHeight and y-borders would be swapped around.
		// However, we need a consistent height for the test, so we test it along the longest axis.
		//
		// The above is to ensure the base doesn't have to be placed such that it's too visible outside the borders,
		// but then taken into account how scale affects the max size of it, then how we can't use camHeight for that
		// anymore but we still want the thing to adapt to orientation changes.
		
		placer.SetMinMaxGroundPos( new Vector3(-halfCamWidth, 0.0f, -halfCamHeight), new Vector3(halfCamWidth, 0.0f, halfCamHeight));

		// Also add border-square.
		GameObject b = Resources.Load("Buildings/Placement/BASE_BORDER") as GameObject;
        // Created hidden; OnAIBuilt shows it at the base's position.
        m_baseBorder = Instantiate(b, m_baseLoc, Quaternion.identity) as GameObject;
		m_baseBorder.transform.localScale *= scaleAmt;
		m_baseBorder.SetActive(false);
		
		// Update UI.
		m_confirm.SetActive(false);
		// Confirm stays hidden and the label stays empty until the first placement check.
		m_positionLabel.text = string.Empty;
	}

	
	private void OnTransitionAwayFromScreenStarted()
	{
		// Drag handlers are detached and the AI callback removed along with the base and border
		// objects.
		DraggableBuildingPlacer placer = m_base.GetComponent<DraggableBuildingPlacer>();
		placer.startDragEvent -= OnStartDragBuilding;
		placer.endDragEvent -= OnEndDragBuilding;
		
		Destroy(m_base);
		Destroy(m_baseBorder);
		
		MapController.Instance().RemoveFeatureGeneratedCallback(MapController.Feature.AI, OnAIBuilt);
	}
	
	private void OnTransitionAwayFromScreenFinished()
	{
		foreach(Transform t in MapObjectsContainer.Instance().transform)
			Destroy(t.gameObject);
		
		// Resets the container offset and the renderer settings changed on entry.
		MapObjectsContainer.Instance().transform.localPosition = Vector3.zero;
		
		PoiVectorRenderer.Instance().WorldSpaceGroundUVs = true;
		PoiVectorRenderer.Instance().SetWidthScale(1.0f);
	}
	
	private void LateUpdate() // Rather than Update, since we're doing drag stuff and we want it to be after the DraggableBuildingPlacer stuff.
	{
		// Update base placement check.
		if (!m_dragging)
			return;
		
		// The border follows the dragged base each frame.
		if (m_baseBorder)
			m_baseBorder.transform.position = m_base.transform.position;

		int zoomChange = 18 - (int)MapController.Instance().GetZoom();
		float scaleAmt = Mathf.Pow(0.5f, zoomChange);
		float aiBounds = MapAiPathGenerator.Instance().transform.lossyScale.x * MapAiPathGenerator.Instance().playAreaBoundsLength * scaleAmt;
		
		// Spawn points are counted in a cube of the play-area size, centred on the base and scaled
		// like the model.
		bounds = new Bounds(m_base.transform.position, Vector3.one * aiBounds);
		m_spawnPointCount = NavPointManager.Instance().CalcSpawnPointCount(
			bounds,
			MapAiPathGenerator.Instance().minAnglePreferred, 
			MapAiPathGenerator.Instance().minAngleDefinite
			);
		
		UpdatePlacementFeedback();
	}
	
	private void UpdatePlacementFeedback()
	{
		switch(m_base.GetComponent<DraggableBuildingPlacer>().GetPlacementState())
		{
			case DraggableBuildingPlacer.PlacementState.Success:
				// Placer success is not enough on its own: fewer than the required spawn points
				// shows a warning, while an empty label means the spot is good.
				if (m_spawnPointCount < NUM_SPAWN_POINTS_NEEDED)
				{
					m_positionLabel.text = Localization.Get("TEXT_BaseLocation_InsufficientSpawnPoints");
				}
				else
				{
					m_positionLabel.text = string.Empty;
				}
				break;
			
			case DraggableBuildingPlacer.PlacementState.TooFarFromRoad:
				m_positionLabel.text = Localization.Get("TEXT_BaseLocation_TooFarFromRoad");
				break;
			
			case DraggableBuildingPlacer.PlacementState.OverlappingBuilding:
				m_positionLabel.text = Localization.Get("TEXT_BaseLocation_TooCloseToOtherBase");
				break;
			
			// Any other placement state gets the generic unsuitable message.
			default:
				m_positionLabel.text = Localization.Get("TEXT_BaseLocation_Unsuitable");
				break;
		}
	}
	
	private void OnStartDragBuilding(DraggableBuildingPlacer draggable)
	{	
		m_dragging = true;
		// Confirm is hidden during a drag and reconsidered in OnEndDragBuilding.
		m_confirm.SetActive(false);
	}
	
	private void OnDrawGizmos()
	{
		 Gizmos.DrawWireCube(bounds.center, bounds.size);
	}
	
	private void OnEndDragBuilding(DraggableBuildingPlacer draggable)
	{
		m_dragging = false;
		
		m_goodLocationFound = draggable.IsSuccessfullyPlaced();
		
		// m_spawnPointCount is the value from the last LateUpdate during the drag.
		if (m_goodLocationFound && m_spawnPointCount >= NUM_SPAWN_POINTS_NEEDED)
		{
			m_confirm.SetActive(true);
		}
	}
	
	/// <summary>
	/// Zoom input does nothing on this screen.
	/// </summary>
	private void OnZoom(float delta)	// UnityNGUI_BroadcastOnZoom
	{
		// No.
	}
	
	private void OnAIBuilt()
	{
		// Map tiles stop rendering once the AI is built.
		TileManager.Instance().SetTileRendering(false);
		
		DraggableBuildingPlacer placer = m_base.GetComponent<DraggableBuildingPlacer>();
		
		int zoomChange = 18 - (int)MapController.Instance().GetZoom();
		float scaleAmt = Mathf.Pow(0.5f, zoomChange);
		// The search distance scales with zoom like the other placement distances.
		m_goodLocationFound = placer.LookForGoodLocationNearOrigin(m_baseLoc, 0.5f * scaleAmt, 30);
		
		float aiBounds = MapAiPathGenerator.Instance().transform.lossyScale.x * MapAiPathGenerator.Instance().playAreaBoundsLength * scaleAmt;
		bounds = new Bounds(m_base.transform.position, Vector3.one * aiBounds);
		m_spawnPointCount = NavPointManager.Instance().CalcSpawnPointCount(
			bounds,
			MapAiPathGenerator.Instance().minAnglePreferred, 
			MapAiPathGenerator.Instance().minAngleDefinite
			);
		
		UpdatePlacementFeedback();
		
		// Enabling also needs enough spawn points, which is checked below.
		m_confirm.SetActive(m_goodLocationFound);
		
		foreach( Renderer r in m_baseRenderers)
			r.enabled = true;
		
		m_baseBorder.SetActive(true);
		m_baseBorder.transform.position = m_base.transform.position;
		
		if (m_spawnPointCount < NUM_SPAWN_POINTS_NEEDED)
		{
			m_confirm.SetActive(false);
		}
	}

	private void OnConfirmClicked()
	{
		ConfirmationScreen.ShowDialog(
			Localization.Get("TEXT_Accept_Base_Location"),
			Localization.Get("TEXT_Accept_Base_Location_Text"),
			ConfirmConfirmed	// Confirm
			);
	}
	
	private void ConfirmConfirmed()
	{
		// Lat-long of a point slightly ahead of the centre of the placement base asset.
		DraggableBuildingPlacer placer = m_base.GetComponent<DraggableBuildingPlacer>();		
		// The submitted point lies a tenth of radiusRoads ahead of the base along its forward
		// axis: with radiusRoads 10 that is 1 unit ahead.
		MapCoord clickPos = MapUtils.WorldToMapPos(m_base.transform.position + m_base.transform.forward * placer.radiusRoads * 0.1f);

		CreateBaseLogic logic = new CreateBaseLogic();
		logic.Init(clickPos.Latitude, clickPos.Longitude);
		logic.Submit(null);

        // OnBaseCreated runs when the transaction dialog finishes.
        BusyTransactionDialog.Show(logic, OnBaseCreated);
	}
	
	private void OnBaseCreated( TransactionLogic logic )
	{
		StartCoroutine(GoToBase());
	}
	
	private System.Collections.IEnumerator GoToBase()
	{	
		// Waits a frame, then until screen transitions and the tutorial overlay have cleared,
		// before switching state.
		yield return 0;
		
		// Let screens transition away and dialogs close before we send off into Unity's thunderdome.
    	while (FEScreenManager.Instance().IsTransitioning())
    	{
    		yield return 0;
    	}
		
		while (FEScreenManager.Instance().IsScreenOnStack("TutorialOverlay"))
    	{
    		yield return 0;
    	}
		
		// From a nice clean menu, jump into the game.
		GameStateController.Instance().SwitchToState(GameStateController.eState.LocalBase);	
	}
	
	private void OnCancelClicked()
	{
		// Returns to the location chooser; the back button does the same.
		FEScreenManager.Instance().TransitionToNewScreen("ChooseBaseLocation", false);
	}
	
	private void OnBackButton()
	{
		OnCancelClicked();
	}
}
