/*
 * Runs the screen shown while a building is placed or moved. On opening it finds the
 * DraggableBuildingPlacer under MiscObjectsContainer, anchors its panel to it and hooks its drag
 * events. For a new building it also moves the camera to look at the building. During a drag the
 * buttons are hidden, and Update keeps the reason label in step with the placer's PlacementState.
 * Confirm submits a position change or a new construction; cancel, or leaving any other way,
 * restores or destroys the placer, and leaving also removes the handlers and pulls the camera back
 * within the base view's zoom limit.
 */
using UnityEngine;

public class ConfirmBuildingScreen : MonoBehaviour
{
    /// <summary>
    /// When true an existing building is moved and cancel puts it back; when false a new one is
    /// placed and cancel destroys the placer object.
    /// </summary>
    public bool m_isRepositionMode;

    /// <summary>
    /// World height the camera is moved to when placement of a new building starts; see the ray
    /// calculation in OnTransitionToScreenStarted.
    /// </summary>
    public float m_newBuildingCameraHeight = 180f;

    private GameObject m_confirm;
    private GameObject m_cancel;
    private UILabel m_reasonLabel;
    private bool m_isDragging;
    private DraggableBuildingPlacer m_draggable;
    /// <summary>
    /// Set by the confirm and cancel handlers so that leaving the screen afterwards does not run
    /// CancelBuilding a second time.
    /// </summary>
    private bool m_confirmOrCancelClicked;
    /// <summary>
    /// Starts as Unknown so the first CheckPlacementState sees a change and writes the label.
    /// </summary>
    private DraggableBuildingPlacer.PlacementState m_lastPlacementState = DraggableBuildingPlacer.PlacementState.Unknown;
    /// <summary>
    /// Where the placer stood when the screen opened; CancelBuilding returns a repositioned
    /// building here.
    /// </summary>
    private Vector3 m_oldBuildingPosition;

    private void Awake()
    {
        m_confirm = GameObjectUtils.FindChildGameObject(base.transform, "ConfirmButton");
        m_cancel = GameObjectUtils.FindChildGameObject(base.transform, "CancelButton");
        m_reasonLabel = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "CODE_ReasonLabel");
    }

    private void OnTransitionToScreenStarted()
    {
        // Reset on every opening so values from an earlier placement do not carry over.
        m_confirmOrCancelClicked = false;
        m_isDragging = false;

        BaseBorder.Instance().SwitchOn();

        m_draggable = MiscObjectsContainer.Instance().GetComponentInChildren<DraggableBuildingPlacer>();

        PanelAnchoredToGameObject panelAnchoredToGameObject = GetComponentInChildren<PanelAnchoredToGameObject>();
        panelAnchoredToGameObject.attachedObject = m_draggable.transform;

        m_draggable.startDragEvent += OnStartDragBuilding;
        m_draggable.endDragEvent += OnEndDragBuilding;
        // IncidentalDecorationGenerator gets the same drag notifications; the matching method
        // groups removed on leaving only detach if Instance() returns the same object both times.
        m_draggable.startDragEvent += IncidentalDecorationGenerator.Instance().StartDrag;
        m_draggable.endDragEvent += IncidentalDecorationGenerator.Instance().EndDrag;

        m_oldBuildingPosition = m_draggable.transform.position;

        // Confirm is offered at once only if the placer already sits on a valid spot.
        m_confirm.SetActive(m_draggable.IsSuccessfullyPlaced());

        CheckPlacementState();

        if (!m_isRepositionMode)
        {
            BaseMapCamera baseMapCam = BaseMapCamera.Instance();
            Vector3 newBuildingPos = m_draggable.transform.position;

            float zoom = baseMapCam.GetZoomForY(m_newBuildingCameraHeight);
            Vector3 lookDir = baseMapCam.GetLookDirForZoom(zoom);
            // Puts the camera on the line through the building along the look direction for that
            // zoom, at the target height: pos.y + t * lookDir.y equals m_newBuildingCameraHeight
            // whatever the sign of lookDir.y. Example: building at y 0, lookDir (0, -0.6, 0.8),
            // height 180 gives t = -300 and a camera offset of (0, 180, -240).
            float t = (m_newBuildingCameraHeight - newBuildingPos.y) / lookDir.y;
            Vector3 newCamPosition = newBuildingPos + (t * lookDir);

            BaseMapCamera.Instance().TransitionTo(newCamPosition, 1f, false);
        }
    }

    private void OnTransitionAwayFromScreenStarted()
    {
        // Leaving by any route other than the confirm or cancel buttons counts as a cancel.
        if (!m_confirmOrCancelClicked)
        {
            CancelBuilding();
        }

        if (m_draggable != null)
        {
            m_draggable.startDragEvent -= OnStartDragBuilding;
            m_draggable.endDragEvent -= OnEndDragBuilding;
            m_draggable.startDragEvent -= IncidentalDecorationGenerator.Instance().StartDrag;
            m_draggable.endDragEvent -= IncidentalDecorationGenerator.Instance().EndDrag;
        }

        BaseMapCamera baseMapCam = BaseMapCamera.Instance();
        DragMapCamera dragMapCam = FEScreenManager.Instance().FindScreenComponent<DragMapCamera>("ViewBase");

        // Only needed when the camera ended up zoomed beyond what the ViewBase drag camera allows.
        if (baseMapCam.m_currentZoom > dragMapCam.m_maxZoom)
        {
            // Follows the camera's forward vector down to the plane y = 0 to find the ground point
            // being looked at, then puts the camera on that point's line for the maximum zoom at
            // that zoom's height, so the view stays centred on the same spot.
            float t = baseMapCam.transform.position.y / baseMapCam.transform.forward.y;
            Vector3 pos = baseMapCam.transform.position - (baseMapCam.transform.forward * t);

            Vector3 lookDir = baseMapCam.GetLookDirForZoom(dragMapCam.m_maxZoom);
            float y = baseMapCam.GetYForZoom(dragMapCam.m_maxZoom);
            t = (y - pos.y) / lookDir.y;

            Vector3 newCamPos = pos + t * lookDir;

            BaseMapCamera.Instance().TransitionTo(newCamPos, 1f, true);
        }

        BaseBorder.Instance().SwitchOff();
        // Recomputed at the end of leaving, after the placement has been confirmed or cancelled.
        IncidentalDecorationGenerator.Instance().CalculateBuildingOverlapStatus();
    }

    private void OnStartDragBuilding(DraggableBuildingPlacer draggable)
    {
        m_isDragging = true;
        // Both buttons stay hidden mid-drag; OnEndDragBuilding brings cancel back and brings
        // confirm back only for a valid spot.
        m_confirm.SetActive(false);
        m_cancel.SetActive(false);
    }

    private void OnEndDragBuilding(DraggableBuildingPlacer draggable)
    {
        m_isDragging = false;
        m_cancel.SetActive(true);

        if (draggable.IsSuccessfullyPlaced())
        {
            m_confirm.SetActive(true);
        }
        else
        {
            return;
        }
    }

    private void OnConfirmClicked()
    {
        // Nothing is submitted unless the placer reports a successful placement.
        if (!m_draggable.IsSuccessfullyPlaced())
        {
            return;
        }

        // The submitted map coordinate is taken ahead of the placer along its forward axis by a
        // tenth of radiusRoads: with radiusRoads 20 the point is 2 units in front.
        Vector3 worldPos = m_draggable.transform.position + (m_draggable.transform.forward * m_draggable.radiusRoads * 0.1f);
        MapCoord coord = MapUtils.WorldToMapPos(worldPos);

        if (m_isRepositionMode)
        {
            // Submitted with a null callback; the scene object is finalised straight after.
            SetBuildingPositionLogic logic = new SetBuildingPositionLogic(m_draggable.GetComponent<BuildingMapObject>().GetBuildingInstance(), coord.Latitude, coord.Longitude);
            logic.Submit(null);

            //Set new base and buildings permanently as children of buildings controller
            m_draggable.transform.parent = BuildingsController.Instance().transform;

            //Make active buildings interactive
            m_draggable.GetComponent<BuildingMapObject>().enabled = true;

            //Show road and set permanently
            m_draggable.SetPlacedMode();
        }
        else
        {
            BuildingPlacementMapObject mapObject = m_draggable.GetComponent<BuildingPlacementMapObject>();
            BuildingDefinition def = mapObject.GetBuildingDefinition();
            StartConstructionLogic logic = new StartConstructionLogic(def.ID, coord.Latitude, coord.Longitude);
            logic.Submit(null);

            // The placeholder is destroyed and the last entry of m_constructions is taken as the
            // construction just started, so this read has to follow Submit.
            Destroy(m_draggable.gameObject);
            BuildingsController buildingsController = BuildingsController.Instance();
            ConstructionMapObject newConstruction = buildingsController.m_constructions[buildingsController.m_constructions.Count - 1];
            ConstructionMapObject.activeConstruction = newConstruction;

            // Clears other selections so only the new construction is active.
            BuildingMapObject.activeBuilding = null;
            BaseMapObject.activeBase = null;
        }

        // Set before PopScreen so the transition-away handler does not also cancel the building.
        m_confirmOrCancelClicked = true;
        FEScreenManager.Instance().PopScreen(string.Empty);
    }

    private void OnCancelClicked()
    {
        CancelBuilding();
        m_confirmOrCancelClicked = true;
        FEScreenManager.Instance().PopScreen(string.Empty);
    }

    private void CancelBuilding()
    {
        if (m_isRepositionMode)
        {
            //Put the building back at its old position
            m_draggable.transform.position = m_oldBuildingPosition;

            //Set old base and buildings permanently as children of buildings controller
            m_draggable.transform.parent = BuildingsController.Instance().transform;

            //Make active buildings interactive
            m_draggable.GetComponent<BuildingMapObject>().enabled = true;

            //Show road and set permanently
            m_draggable.SetPlacedMode();
            // After the transform and placed mode are restored, the placer is asked to place
            // itself again at the old spot.
            m_draggable.TryToPlaceAtLocation(m_oldBuildingPosition);
        }
        else
        {
            // A new building's placer exists only for this screen, so cancelling removes it.
            Destroy(m_draggable.gameObject);
        }
    }

    private void OnDrag(Vector2 delta)
    {
        // Gestures received here are passed on under other message names to components on the same
        // GameObject.
        SendMessage("OnDragGesture", delta);
    }

    private void OnZoomStart()
    {
        SendMessage("OnZoomGestureStart");
    }

    private void OnZoom(float zoom)
    {
        SendMessage("OnZoomGesture", zoom);
    }

    private void Update()
    {
        // Placement state is polled only during a drag; the call made on opening covers the
        // starting spot.
        if (m_isDragging)
        {
            CheckPlacementState();
        }
    }

    private void CheckPlacementState()
    {
        // The label is written only when the state changes; a state with no case below leaves the
        // previous text in place.
        if (m_lastPlacementState != m_draggable.GetPlacementState())
        {
            m_lastPlacementState = m_draggable.GetPlacementState();
            switch (m_lastPlacementState)
            {
                case DraggableBuildingPlacer.PlacementState.Success:
                    m_reasonLabel.text = string.Empty;
                    break;

                case DraggableBuildingPlacer.PlacementState.TooFarFromRoad:
                    m_reasonLabel.text = Localization.Get("TEXT_Far_From_Road_Label");
                    break;

                case DraggableBuildingPlacer.PlacementState.OverlappingBuilding:
                    m_reasonLabel.text = Localization.Get("TEXT_Buildings_Overlapping");
                    break;

                case DraggableBuildingPlacer.PlacementState.OutsideBase:
                    m_reasonLabel.text = Localization.Get("TEXT_Outside_Base_Area");
                    break;
            }
        }
    }
}
