/*
 * Sets up and tears down a battle against a map POI. OnBuildBase submits a battle-start
 * transaction, and its callback centres and locks the map zoom on the POI, switches map features
 * to manual updates, prepares pathfinding and pools, then builds roads and AI. Once AI generation
 * reports back, OnAIBuilt creates the base, spreads m_tanks over the garrisons and starts the
 * battle. OnDestroyBase undoes this: units and spawn points first, then pools and decoration.
 * Gesture input is forwarded to the airstrike controller and, by SendMessage, to this object's
 * other components, while battle-phase messages drive the pre-battle label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Controls the Screen overlay for attacking a poi location
/// </summary>
public class AttackPoiScreen : MonoBehaviour
{
    public MapPOI m_poi = null;            //the poi that this attack is happening on
    public List<TankDefinition> m_tanks;    //the tanks that will be in the battle
    public bool baseBuilt = false;          //base is built after this scene

    /// <summary>
    /// Found in Awake under the child "PreBattleLabel"; its text is set by the three battle-phase
    /// handlers at the end of the class.
    /// </summary>
    private UILabel	m_preBattleLabel = null;

    /// <summary>
    /// Zoom extents are clamped to this value's floor and ceiling: 18.0 allows only 18 to 18, while
    /// 18.4 would allow 18 to 19.
    /// </summary>
    public float zoomLevel = 18.0f;

	private void Awake()
	{
        m_preBattleLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "PreBattleLabel");
	}

	/// <summary>
	/// Clears baseBuilt and submits the battle-start transaction, with StartAIBattleLogicFinished
	/// as its callback, then shows the deploy prompt.
	/// </summary>
	public void OnBuildBase()
	{
        BaseBorder.Instance().SwitchOff();
        baseBuilt = false;
        StartAIBattleLogic logic = new StartAIBattleLogic(m_poi);
        logic.Submit(StartAIBattleLogicFinished);

        Debug.LogError("NOT IMPLEMENTED");
        OnPreBattleState();
	}

    /// <summary>
    /// Transaction callback. It prepares the map around m_poi and starts road and AI generation,
    /// with OnAIBuilt registered to run when AI generation completes.
    /// </summary>
    private void StartAIBattleLogicFinished(TransactionLogic logic)
    {
        TileManager.Instance().SetTileRendering(false);
        MapController.Instance().SetPoiFocus(m_poi);
        MapController.Instance().SetShouldCachePois(false);

        // Set map zoom
        MapCoord mapCoordinates = m_poi.coord;
        MapController.Instance().SetCoords(mapCoordinates.Latitude, mapCoordinates.Longitude);
        MapController.Instance().SetZoomExtents(Mathf.Floor(zoomLevel), Mathf.Ceil(zoomLevel));
        MapController.Instance().SetZoom(zoomLevel, true);

        // These features stop updating on their own; the Build calls below generate them
        // explicitly.
        MapController.Instance().SetFeatureUpdateFrequency(MapController.Feature.POI, MapController.UpdateFrequency.Manual);
        MapController.Instance().SetFeatureUpdateFrequency(MapController.Feature.Roads, MapController.UpdateFrequency.Manual);
        MapController.Instance().SetFeatureUpdateFrequency(MapController.Feature.AI, MapController.UpdateFrequency.Manual);

        // These generator flags are set before BuildAI so that AI generation creates spawn points
        // and the pathfinding graph.
        MapAiPathGenerator.Instance().createSpawnPointGameObjects = true;
        MapAiPathGenerator.Instance().m_buildAstarPathfinding = true;
        MapAiPathGenerator.Instance().m_reconnectGraphAfterCreateSpawnpoints = true;

        IngamePoolManager.Instance().InitPools(PlayerData.GetTankInventory());

        // Registered before BuildAI so the callback is in place when generation finishes.
        MapController.Instance().AddFeatureGeneratedCallback(MapController.Feature.AI, OnAIBuilt);

        MapController.Instance().BuildScrollableFeatures();
        MapController.Instance().BuildRoads();
        MapController.Instance().BuildAI();

        // set camera to tilted mode
        CameraUseChildrenAsKeyframes.Instance().SetKeyframe("Tilted");
    }

    private void OnAIBuilt()
    {
        // Unregisters itself so a later AI generation does not run this setup again.
        MapController.Instance().RemoveFeatureGeneratedCallback(MapController.Feature.AI, OnAIBuilt);

        GameObject baseGo = BuildingsController.Instance().CreatePOIBase(m_poi);

        // Base health comes from the building health parameter for the POI's level.
        int health = GameParams.Instance().m_poiParams.GetBuildingHealth(m_poi.m_state.m_level);
        BuildingsController.AddBattleComponents(baseGo, 12, health);

        baseGo.AddComponent<KillBaseOnDestroyed>();

        List<GameObject> garrison = GetComponent<GenerateGarrisons>().GeneratePOIGarrisons();
        // Tanks are dealt round-robin: 5 tanks over 2 garrisons go to 0,1,0,1,0, so garrison 0
        // gets 3. With no garrisons, tanks are not assigned and the modulo by zero is avoided.
        if(garrison.Count > 0)
        {
            int idx = 0;
            foreach (TankDefinition tank in m_tanks)
            {
                garrison[idx].GetComponent<GarrisonInGame>().AddToGarrison(tank);
                idx = (idx + 1) % garrison.Count;
            }
        }

        // Spawners are moved under SpawnPointsContainer, whose children OnDestroyBase later
        // destroys.
        foreach (AttackerSpawner spawner in AttackerSpawner.GetInstances())
        {
            spawner.transform.parent = SpawnPointsContainer.Instance().transform;
        }

        IncidentalDecorationGenerator.Instance().GenerateDecorationPositions(true);

        // Set before the battle starts, so it is already true while StartOfBattle and the
        // garrisons' attack mode run.
        baseBuilt = true;

        BattleController.Instance().StartOfBattle();

        foreach (GarrisonInGame g in GarrisonInGame.GetInstances())
        {
            g.StartAttackMode();
        }
    }

	public void OnDestroyBase()
	{
        BuildingsController.Instance().DestroyAll();

        UnitsContainer.Instance().DestroyAll();

        // Children are copied into a list first, so the loop does not walk the transform while
        // children are removed or returned to the pool.
        List<Transform> units = new List<Transform>();
        foreach( Transform child in UnitsContainer.Instance().transform )
        {
            units.Add( child );
        }
        foreach( Transform child in units )
        {
            // Pooled objects go back through the pool controller instead of being destroyed.
            if( child.GetComponent<PooledGameObject>() )
                GameObjectPoolController.Instance().Destroy( child.gameObject );
            else
                Destroy( child.gameObject );
        }

        // Object.Destroy is deferred to the end of the frame, so iterating the container's
        // children directly is fine here.
        foreach( Transform child in SpawnPointsContainer.Instance().transform )
        {
            Destroy( child.gameObject );
        }

        //now that the assets are actually destroyed destroy the asset pools
        IngamePoolManager.Instance().DestroyPools();

        //remove decoration
        IncidentalDecorationGenerator.Instance().Clear();
    }

    /// <summary>
    /// The airstrike controller may ignore the drag, but the local SendMessage uses the default
    /// option, which requires a receiver on this object.
    /// </summary>
    private void OnDrag(Vector2 delta)
    {
        AirstrikeController.Instance().SendMessage( "OnDrag", delta, SendMessageOptions.DontRequireReceiver );
        
        SendMessage("OnDragGesture", delta);
    }

    /// <summary>
    /// A zoom gesture cancels any pending airstrike before passing the gesture on.
    /// </summary>
    private void OnZoomStart()
    {
        AirstrikeController.Instance().CancelAirstrike(false);
        SendMessage( "OnZoomGestureStart");
    }

    private void OnZoom(float zoom)
    {
        AirstrikeController.Instance().CancelAirstrike(false);
        SendMessage("OnZoomGesture", zoom);
    }

    /// <summary>
    /// Press and click go only to the airstrike controller, which is not required to handle them.
    /// </summary>
    private void OnPress( bool press )
	{
		AirstrikeController.Instance().SendMessage( "OnPress", press, SendMessageOptions.DontRequireReceiver );
    }

    private void OnClick()
    {
        AirstrikeController.Instance().SendMessage( "OnClick", SendMessageOptions.DontRequireReceiver );
    }

    /// <summary>
    /// Chooses the dialog by whether any attackers have been spent: if so, confirming calls
    /// BattleController.OnRetreat; otherwise it calls OnCancelBattle.
    /// </summary>
    private void OnRetreat()
    {
        if (BattleController.Instance().HasSpentAnyAttackers())
        {
            ConfirmationScreen.ShowDialog(
                Localization.Get("TEXT_EndBattle"),
                Localization.Get("TEXT_EndBattle_Text"),
                BattleController.Instance().OnRetreat);
        }
        else
        {
            ConfirmationScreen.ShowDialog(
                Localization.Get("TEXT_CancelBattle"),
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
        // Seconds are rounded up, so 2.3 s left shows 3.
        m_preBattleLabel.text = Localization.Get("TEXT_Battle_Starting_In_Seconds", Mathf.CeilToInt(timeLeft));
    }

    void OnBattleStart()
    {
        m_preBattleLabel.text = string.Empty;
    }
}
