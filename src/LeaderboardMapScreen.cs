/*
 * Runs the leaderboard view over a world map. On entry it resets the map, centres it on the
 * player's base and moves the map camera onto that spot. A stack of leaderboard IDs records how
 * far the user has drilled down from "global", and its depth gives the current level. Each
 * navigation runs a coroutine that sets the title, starts a map pan and zoom, pops the current
 * child screen, waits for the transition to end and asks the leaderboard cache for data. The cache
 * callback fills the players or regions screen and pushes it. Update animates the pan and zoom
 * every frame once no game state switch is in progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardMapScreen : MonoBehaviour
{
    /// <summary>
    /// Every target zoom is clamped to this range in PanMap, and the same limits are passed to the
    /// map on entry.
    /// </summary>
    private const int MIN_ZOOM = 1;
    private const int MAX_ZOOM = 9;

    //Widgets

    private UILabel m_leaderboardName;
    private UILabel m_leaderboardTitle;

    private UILabel m_leaderboardNameShadow;
    private UILabel m_leaderboardTitleShadow;

    private GameObject m_updatingWidget;

    //The screens that swap around and have the leaderboards

    private RegionLeaderboardScreen m_regionsScreen;
    private PlayerLeaderboardScreen m_playersScreen;

    //Player's leaderboards

    private Stack<string> m_leaderboardStack = new Stack<string>(4);
    /// <summary>
    /// Holds the player's own leaderboard IDs, indexed global, country, region and city.
    /// </summary>
    private string[] m_playerLeaderboards = new string[4];

    //Map stuff

    private float m_targetZoom = MIN_ZOOM;

    private float m_startZoom = MIN_ZOOM;

    private MapCoord m_targetCoord;

    private MapCoord m_startCoord;

    //Interpolation values for map animations

    private float m_mapPanInterpT = 1;
    /// <summary>
    /// A value of 1 means that part of the animation is finished; PanMap sets both to 0 to start a
    /// new one.
    /// </summary>
    private float m_mapZoomInterpT = 1;

    //Configurable

    public float m_zoomScale = 0.1f; //Fraction of way to next zoom level to go up when the user zooms in

    /// <summary>
    /// Added back after centring, so the camera looks at the base's world position plus this
    /// offset.
    /// </summary>
    public Vector3 m_cameraOffset = Vector3.zero;

    public Color m_cameraColor = new Color(0.404f, 0.517f, 0.051f); //Camera background colour

    /// <summary>
    /// Maps linear progress in 0..1 to the fraction used by both UpdateMapPan and UpdateMapZoom.
    /// </summary>
    public AnimationCurve m_cameraPanEasing = new AnimationCurve();
    /// <summary>
    /// Saved on entry so OnTransitionAwayFromScreenFinished can restore the main camera's
    /// background colour.
    /// </summary>
    private Color m_cameraColorOld = Color.black;

    private PlayerLeaderboardCache m_leaderboardCache;
    
    private static LeaderboardMapScreen g_instance = null;
    /// <summary>
    /// Returns the instance set in Awake; the last one to wake wins.
    /// </summary>
    public static LeaderboardMapScreen Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;

        m_leaderboardName = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_LeaderboardName");
        m_leaderboardNameShadow = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_LeaderboardNameShadow");
        m_leaderboardTitle = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_TitleLabel");
        m_leaderboardTitleShadow = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_TitleLabelShadow");
    }

    //Called by the FE framework
    void OnTransitionToScreenStarted()
    {
        m_leaderboardCache = PlayerLeaderboardCache.Instance();

        //Reset the map
        MapController.Instance().SetZoomExtents(MIN_ZOOM, MAX_ZOOM);
        TileManager.Instance().SetTileRendering(true);
        MapController.Instance().SetShouldCachePois(false);
        MapController.Instance().SetFeatureUpdateFrequency(MapController.Feature.POI, MapController.UpdateFrequency.Manual);
        MapController.Instance().SetFeatureUpdateFrequency(MapController.Feature.Roads, MapController.UpdateFrequency.Manual);
        MapController.Instance().SetFeatureUpdateFrequency(MapController.Feature.AI, MapController.UpdateFrequency.Manual);
        MapController.Instance().BuildScrollableFeatures();

        //Center on the player's base
        MapCoord playerCoords = PlayerData.GetBaseData().GetLocationCoords();
        SetMapCentre(playerCoords);

        //Zoom in on the player's region
        m_targetZoom = m_startZoom = MIN_ZOOM;
        // Sets both start and target to the minimum, so UpdateMap sees no zoom difference, and
        // applies that zoom straight away.
        MapController.Instance().SetZoom(MIN_ZOOM, true);

        //Adjust camera settings
        CameraUseChildrenAsKeyframes.Instance().SetKeyframe("TopDown");
        MapCamera camera = MapCamera.Instance();
        camera.GetComponent<Camera>().enabled = true;

        float rayDistance = 0.0f;
        // Casts a ray through the centre of the viewport onto the y = 0 ground plane to find the
        // world point the camera is looking at.
        Ray viewRay = Camera.main.ViewportPointToRay(Vector3.one * 0.5f);
        Plane groundPlane = new Plane(Vector3.up, Vector3.zero);

        groundPlane.Raycast(viewRay, out rayDistance);

        Vector3 worldPos = viewRay.GetPoint(rayDistance); // Where the camera is looking at

        // Convert this into a position we can sample the map from
        Vector3 mapPos = MapUtils.MapToWorldPos(playerCoords);

        // Find the offset from the player's base to where the camera is looking
        Vector3 mapOffset = worldPos - mapPos;

        // Move the camera
        camera.transform.position -= mapOffset - m_cameraOffset;

        m_cameraColorOld = Camera.main.backgroundColor;
        camera.GetComponent<Camera>().backgroundColor = m_cameraColor;
    }

    private void OnTransitionToScreenFinished()
    {
        //Initialise after all the other screens have been added, but before transition in has finished
        FEScreen regions = FEScreenManager.Instance().FindScreen("LeaderboardRegions");
        FEScreen players = FEScreenManager.Instance().FindScreen("LeaderboardPlayers");

        m_regionsScreen = regions.GetComponent<RegionLeaderboardScreen>();
        m_playersScreen = players.GetComponent<PlayerLeaderboardScreen>();

        // The updating widget is looked up here and hidden until a cache request has to wait.
        m_updatingWidget = GameObjectUtils.FindChildGameObject(transform, "CODE_UpdatingWidget");
        m_updatingWidget.SetActive(false);

        RegionData rd = PlayerData.GetRegionData();

        //Init player leaderboards

        m_playerLeaderboards[0] = rd.GetLeaderboardID(eLeaderboardLevel.GLOBAL);
        m_playerLeaderboards[1] = rd.GetLeaderboardID(eLeaderboardLevel.COUNTRY);
        m_playerLeaderboards[2] = rd.GetLeaderboardID(eLeaderboardLevel.REGION);
        m_playerLeaderboards[3] = rd.GetLeaderboardID(eLeaderboardLevel.CITY);

        //Start with the players screen

        m_leaderboardStack.Clear();
        // "global" is the bottom of the stack; ShowParentRegion never pops below it, and each
        // ShowChildRegion adds one level.
        m_leaderboardStack.Push("global");
        ShowChildPlayers("global", m_leaderboardCache.GetMetadata("global"));
        
        LeaderboardScreenTracker.Instance().LeaderboardsEntered();
    }

    void OnTransitionAwayFromScreenFinished()
    {
        //Reset the map colours
        Camera.main.backgroundColor = m_cameraColorOld;
        LeaderboardScreenTracker.Instance().LeaderboardsExited();
    }
    
    eLeaderboardLevel GetLeaderboardLevel()
    {
        // Stack depth minus one: "global" alone gives 0, and three entries give 2. An empty stack
        // would give -1.
        return (eLeaderboardLevel)(m_leaderboardStack.Count - 1);
    }

    void SetTitle(bool players, string leaderboardName)
    {
        //Leaderboard Name
        m_leaderboardName.text = leaderboardName;
        m_leaderboardNameShadow.text = leaderboardName;

        //Title
        if (players)
        {
            m_leaderboardTitle.text = Localization.Get("TEXT_Leaderboard_Title_Players");
            m_leaderboardTitleShadow.text = Localization.Get("TEXT_Leaderboard_Title_Players");
        }
        else
        {
            eLeaderboardLevel level = GetLeaderboardLevel();
            // The level's enum name becomes part of the localisation key, so each level has its
            // own title text.
            string prefix = "TEXT_Leaderboard_Title_Region_" + level;

            m_leaderboardTitle.text = Localization.Get(prefix);
            m_leaderboardTitleShadow.text = Localization.Get(prefix);
        }
    }

    //Unity Event
    private void Update()
    {
        //Wait until we've transitioned to this screen
        GameStateController gsc = GameStateController.Instance();
        // Skips map animation while the game state is switching or before a controller exists.
        if (gsc == null || gsc.IsStateSwitchInProgress())
        {
            return;
        }

        UpdateMap();
    }

    public string GetCurrentLeaderboard()
    {
        // Returns an empty string rather than throwing when the stack is empty.
        return (m_leaderboardStack.Count > 0) ? m_leaderboardStack.Peek() : string.Empty;
    }

    public void ShowCurrentPlayers(LeaderboardMetadata meta)
    {
        //Request highscores from server
        StartCoroutine(TransitionToPlayers(m_leaderboardStack.Peek(), meta));
        LeaderboardScreenTracker.Instance().LogShowCurrentPlayers(m_leaderboardStack.Peek());
    }

    /// <summary>
    /// Does not push childID, so the stack depth, and with it the level passed to the players
    /// screen, stays the same.
    /// </summary>
    public void ShowChildPlayers(string childID, LeaderboardMetadata meta)
    {
        //Request highscores from server
        StartCoroutine(TransitionToPlayers(childID, meta));
        LeaderboardScreenTracker.Instance().LogShowCurrentPlayers(childID);
    }

    /// <summary>
    /// Pops only when a child leaderboard screen is on top, then waits out any transition so that
    /// the next push is not issued during one.
    /// </summary>
    IEnumerator PopCurrentLeaderboardScreen()
    {
        FEScreenManager screenManager = FEScreenManager.Instance();

        //Remove the screen associated with the current leaderboard
        if (!screenManager.IsAtScreen(name))
        {
            //Shouldn't ever happen
            Assert.Test(screenManager.IsAtScreen(m_regionsScreen.name) || 
                screenManager.IsAtScreen(m_playersScreen.name), "Not at leaderboard screen");
            FEScreenManager.Instance().PopScreen();
        }
        while (screenManager.IsTransitioning())
        {
            yield return 0;
        }
    }

    //Request highscores from server
    IEnumerator TransitionToPlayers(string leaderboardID, LeaderboardMetadata meta)
    {
        //Name
        SetTitle(true, meta.m_name);

        //Position the map
        PanMap(meta.m_lonlat, m_targetZoom);
    
        // The pan started above runs in Update while this waits; the new screen is pushed only
        // after the old one has gone.
        yield return StartCoroutine(PopCurrentLeaderboardScreen());

        // The return value only decides whether the updating widget is shown; OnPlayersRecieved
        // hides it again.
        bool gotResponse = m_leaderboardCache.GetLeaderboard(leaderboardID, OnPlayersRecieved);
        if (!gotResponse)
        {
            m_updatingWidget.SetActive(true);
        }
    }

    private void OnPlayersRecieved(TransactionLogic logic)
    {
        //Show the players screen
        GetLeaderboardLogic getLeaderboardLogic = logic as GetLeaderboardLogic;
        // The level comes from the stack depth at the time the callback runs.
        m_playersScreen.SetLeaderboard(getLeaderboardLogic, GetLeaderboardLevel());

        FEScreenManager.Instance().PushScreen("LeaderboardPlayers");

        m_updatingWidget.SetActive(false);
    }

    //Request the regions from the server
    IEnumerator TransitionToRegion(string leaderboardID, LeaderboardMetadata meta)
    {
        //Name
        SetTitle(false, meta.m_name);
        // Derives the zoom from the leaderboard's bounds instead of keeping the current target
        // zoom.
        PanMap(meta);

        yield return StartCoroutine(PopCurrentLeaderboardScreen());

        bool gotResponse = m_leaderboardCache.GetChildLeaderboards(leaderboardID, OnRegionsRecieved);
        if (!gotResponse)
        {
            m_updatingWidget.SetActive(true);
        }
    }

    private void OnRegionsRecieved(TransactionLogic logic)
    {
        GetChildLeaderboardsLogic childLeaderboardsLogic = (GetChildLeaderboardsLogic)logic;
        // Metadata is looked up by the ID in the response, not by the ID passed to
        // TransitionToRegion.
        LeaderboardMetadata meta = m_leaderboardCache.GetMetadata(childLeaderboardsLogic.GetLeaderboardID());
        m_regionsScreen.SetLeaderboard(childLeaderboardsLogic, meta);

        //Show the regions screen
        FEScreenManager.Instance().PushScreen("LeaderboardRegions");

        m_updatingWidget.SetActive(false);
    }

    //Transition to child regions
    public void ShowRegions()
    {
        // Lists the children of the current stack top without changing the stack.
        string leaderboard = m_leaderboardStack.Peek();
        StartCoroutine(TransitionToRegion(leaderboard, m_leaderboardCache.GetMetadata(leaderboard)));
    }

    public void ShowChildRegion(string childID, LeaderboardMetadata meta)
    {
        // Pushed before the coroutine starts, so SetTitle inside it already sees the new depth for
        // the title key.
        m_leaderboardStack.Push(childID);
        StartCoroutine(TransitionToRegion(childID, meta));
        LeaderboardScreenTracker.Instance().LogShowChildRegion(childID);
    }

    public void ShowParentRegion()
    {
        if (HasParentRegion())
        {
            // Drops the current level, then lists the children of the parent that is now on top.
            m_leaderboardStack.Pop();
            ShowRegions();
        }
    }

    public bool HasParentRegion()
    {
        return m_leaderboardStack.Count > 1;
    }

    public bool HasChildRegion()
    {
        // Returns true at depths 1 and 2 and false from depth 3 on, so at most one more level can
        // be added after depth 2.
        return m_leaderboardStack.Count < 3;
    }

    void SetMapCentre(MapCoord coords)
    {
        m_targetCoord = coords;
        MapController.Instance().SetCoords(coords.Latitude, coords.Longitude);
    }

    /// <summary>
    /// Start and target are made equal, so UpdateMap has no zoom difference to animate.
    /// </summary>
    void SetMapZoom(float zoom)
    {
        m_targetZoom = zoom;
        m_startZoom = zoom;
        MapController.Instance().SetZoom(zoom, false);
    }

    void PanMap(LeaderboardMetadata meta)
    {
        float zoom = MapUtils.GetZoomLevel(meta.m_min, meta.m_max);

        // Pulls the zoom back by a fraction of its distance from 18. With m_zoomScale 0.1 and a
        // bounds zoom of 8, diff is 1 and the request is 7, which is then clamped to 1..9.
        float diff = (18f - zoom) * m_zoomScale;
        zoom -= diff;
        PanMap(meta.m_lonlat, zoom);
    }

    void PanMap(MapCoord coords, float zoom)
    {
        // Start values come from the map's live state, so a pan started mid-animation carries on
        // from where the map currently is.
        m_startZoom = MapController.Instance().GetZoom();
        m_startCoord = MapController.Instance().GetCoords();

        m_targetZoom = Mathf.Clamp(zoom, MIN_ZOOM, MAX_ZOOM);
        m_targetCoord = coords;

        m_mapPanInterpT = 0f;
        m_mapZoomInterpT = 0f;
    }

    private void UpdateMap()
    {
        // The second phase begins once the first passes one half, so both run together for a
        // while. At 0.25 per second, the first phase takes 4 seconds and the second starts after
        // 2. Equal zooms take the else branch.
        if (m_targetZoom > m_startZoom)
        {
            //Zoom out - move first, then zoom out

            UpdateMapPan();
            if (m_mapPanInterpT > 0.5f)
            {
                UpdateMapZoom();
            }
        }
        else
        {
            //Zoom in - zoom in first, then pan

            UpdateMapZoom();
            if (m_mapZoomInterpT > 0.5f)
            {
                UpdateMapPan();
            }
        }
    }

    void UpdateMapPan()
    {
        if (m_mapPanInterpT < 1)
        {
            // Progress is linear at 0.25 per second, so a full pan takes 4 seconds whatever the
            // distance; the easing curve then shapes the motion.
            m_mapPanInterpT = Mathf.MoveTowards(m_mapPanInterpT, 1f, Time.deltaTime * 0.25f);
            float t = m_cameraPanEasing.Evaluate(m_mapPanInterpT);
            MapCoord lerpedCoord = new MapCoord(
                Mathf.Lerp(m_startCoord.Latitude, m_targetCoord.Latitude, t),
                Mathf.Lerp(m_startCoord.Longitude, m_targetCoord.Longitude, t));

            MapController.Instance().SetCoords(lerpedCoord.Latitude, lerpedCoord.Longitude);
        }
    }

    void UpdateMapZoom()
    {
        if (m_mapZoomInterpT < 1)
        {
            m_mapZoomInterpT = Mathf.MoveTowards(m_mapZoomInterpT, 1f, Time.deltaTime * 0.25f);
            float t = m_cameraPanEasing.Evaluate(m_mapZoomInterpT);
            float lerpedZoom = Mathf.Lerp(m_startZoom, m_targetZoom, t);

            MapController.Instance().SetZoom(lerpedZoom, false);
        }
    }
}
