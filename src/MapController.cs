/*
 * Drives a scrollable tile map as a scene singleton. Awake registers the instance and builds a
 * fixed world-space MapBounds, one UpdateBehaviour per Feature and a pool of custom POIs.
 * Scrolling moves every direct child transform, takes the new centre coordinate from TileManager,
 * updates the POI, road and AI collaborators, and rebuilds features according to their
 * UpdateFrequency. Road and AI builds need vector data for the focused POI, which arrives through
 * OnBuildPoiWays; builds requested before then are deferred by flags. Awake must run before the
 * other members, since the feature entries are created there.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapController : MonoBehaviour
{
    public enum Feature
    {
        POI,                // Points of interest
        Roads,              // Roads
        AI                  // AI paths
    }

    public enum UpdateFrequency
    {
        Manual,             // Only update when the user asks
        Scroll,             // Fire the callback every scroll event
        ScrollThreshold,    // Fire the callback when scrolling further away from the last build position than the threshold
        ScrollEnd           // Fire the callback when scrolling ends (ie. the finger has left the touch surface)
    }

    public delegate void FeatureGeneratedCallback();
    public delegate void BuildFeatureDelegate();

    [System.Serializable]
    public class UpdateBehaviour
    {
        /// <summary>
        /// new UpdateFrequency() is the enum's zero value, Manual, so a feature builds only on
        /// request until its frequency is set.
        /// </summary>
        public UpdateFrequency updateFrequency = new UpdateFrequency();
        /// <summary>
        /// Stored squared so Scroll can compare it with sqrMagnitude, e.g. a threshold of 3 stores
        /// 9; zero lets any movement trigger a build.
        /// </summary>
        public float scrollThresholdSq = 0f;

        /// <summary>
        /// The Build methods copy into this field by field rather than storing m_mapCoord, which
        /// SetCoords mutates in place; storing that reference would keep the threshold distance at
        /// zero.
        /// </summary>
        public MapCoord lastBuildLocation = null;
        public event FeatureGeneratedCallback callback = null;
        public BuildFeatureDelegate buildFeature = null;

        public void FireCallback()
        {
            if ( callback != null )
            {
                callback();
            }
        }
    }
    /// <summary>
    /// Set in Awake, so Instance returns null until then.
    /// </summary>
    static private MapController g_instance = null;
    private UpdateBehaviour poiBehaviour = null;
    private UpdateBehaviour roadBehaviour = null;
    private UpdateBehaviour aiBehaviour = null;

    /// <summary>
    /// Sized from the Feature enum (three entries) and indexed by casting a Feature to int.
    /// </summary>
    private UpdateBehaviour[] m_features = new UpdateBehaviour[ System.Enum.GetValues( typeof( Feature ) ).Length ];

    private Vector3 m_totalScroll = Vector3.zero;
    private float m_scrollMaxRange = 0f;
    private bool m_scrollConstrainToCircularArea = false;     // otherwise it is a square

    private MapCoord m_mapCoord = new MapCoord( 0f, 0f );

    public float boundSize = 5.5f;
    private MapBounds m_bounds = null;

    // POI-related
    private List<MapPOI> m_customPOI = new List<MapPOI>();
    public int customPOIcount = 10;
    private MapPOI m_poi = null;
    private bool m_waitingForPoiVectors = false;
    private bool m_roadsRequested = false;
    private bool m_aiRequested = false;
    private bool m_shouldCachePois = true;

    // Zoom
    private float m_minZoom = 1f;
    private float m_maxZoom = 18f;

    public MapController()
    {
    }

    static public MapController Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;

        m_bounds = new MapBounds( Vector3.zero, Vector3.one * boundSize );

        for ( int i = 0; i < m_features.Length; ++i )
        {
            m_features[ i ] = new UpdateBehaviour();
            m_features[ i ].lastBuildLocation = new MapCoord( 0f, 0f );
        }

        poiBehaviour = m_features[ (int)Feature.POI ];
        poiBehaviour.buildFeature = BuildPOI;

        roadBehaviour = m_features[ (int)Feature.Roads ];
        roadBehaviour.buildFeature = BuildRoads;

        aiBehaviour = m_features[ (int)Feature.AI ];
        aiBehaviour.buildFeature = BuildAI;

        for ( int i = 0; i < customPOIcount; ++i )
        {
            MapPOI poi = new MapPOI();
            // Pool ids run "-1", "-2" and so on, e.g. index 9 gives "-10"; CreatePOI overwrites
            // them later.
            poi.id = string.Empty + ( -1 - i );
            poi.coord = new MapCoord( 0f, 0f ); ;
            m_customPOI.Add( poi );
        }
    }

    public void SetFeatureUpdateFrequency( Feature feature, UpdateFrequency frequency )
    {
        m_features[ (int)feature ].updateFrequency = frequency;
    }

    public void SetFeatureScrollThreshold( Feature feature, float scrollThreshold )
    {
        m_features[ (int)feature ].scrollThresholdSq = scrollThreshold * scrollThreshold;
    }

    public void AddFeatureGeneratedCallback( Feature feature, FeatureGeneratedCallback callback )
    {
        m_features[ (int)feature ].callback += callback;
    }

    public void RemoveFeatureGeneratedCallback( Feature feature, FeatureGeneratedCallback callback )
    {
        m_features[ (int)feature ].callback -= callback;
    }

    public void BuildScrollableFeatures()
    {
        for ( int i = 0; i < m_features.Length; ++i )
        {
            if ( m_features[ i ].updateFrequency != UpdateFrequency.Manual )
            {
                m_features[ i ].buildFeature();
            }
        }
    }

    public void SetCoords( MapCoord coords )
    {
        SetCoords( coords.Latitude, coords.Longitude );
    }

    public void SetCoords( float latitude, float longitude )
    {
        m_mapCoord.Latitude = latitude;
        m_mapCoord.Longitude = longitude;
        RefreshTiles();

        // Reset after RefreshTiles, because its re-centring Scroll adds to the total; this makes
        // the new centre the origin for the scroll limit.
        m_totalScroll = Vector3.zero;
    }

    public MapCoord GetCoords()
    {
        // Returns the stored instance, not a copy. Scroll replaces it with TileManager's result,
        // while SetCoords changes it in place.
        return m_mapCoord;
    }

    public void CentreOnWorldPos( Vector3 worldPos )
    {
        MapCoord coord = MapUtils.WorldToMapPos( worldPos );
        SetCoords( coord.Latitude, coord.Longitude );
    }

    // Parameter is in world coords
    public void Scroll( Vector3 worldDelta )
    {
        // This converts worldDelta as a vector, so the transform's own position does not affect
        // the result.
        Vector3 localTransform = transform.InverseTransformVector( worldDelta );
        Scroll( localTransform.x, localTransform.y );
    }

    void Scroll( float x, float y )
    {
        Vector3 delta = new Vector3( x, y, 0f );

        // If in range, move our local transform - translate our map's root child transforms
        Vector3 newTotal = m_totalScroll + delta;
        // A range of zero or less disables the limit; otherwise the delta is cut so m_totalScroll
        // stays within range of where SetCoords last reset it.
        if ( m_scrollMaxRange > 0f )
        {
            if ( m_scrollConstrainToCircularArea )
            {
                if ( newTotal.sqrMagnitude > m_scrollMaxRange * m_scrollMaxRange )
                {
                    // Caps the total at the range along its direction, e.g. range 10, total (6, 0)
                    // and delta (8, 0) give newTotal (10, 0) and delta (4, 0).
                    newTotal = newTotal.normalized * m_scrollMaxRange;
                    delta = newTotal - m_totalScroll;
                }
            }
            else
            {
                // The square limit clamps each axis separately, e.g. a total x of 6 plus 8 against
                // range 10 leaves delta.x at 4.
                if ( Mathf.Abs( newTotal.x ) > m_scrollMaxRange )
                {
                    delta.x = Mathf.Sign( newTotal.x ) * m_scrollMaxRange - m_totalScroll.x;
                }
                if ( Mathf.Abs( newTotal.y ) > m_scrollMaxRange )
                {
                    delta.y = Mathf.Sign( newTotal.y ) * m_scrollMaxRange - m_totalScroll.y;
                }
            }
        }

        // TileManager has the last say: only the delta it returns is added to the total and
        // applied.
        delta = TileManager.Instance().LimitScroll( delta );

        // move our local transform
        m_totalScroll += delta;

        int count = transform.childCount;
        // Moves every direct child by the same local delta; the controller's own transform stays
        // where it is.
        for ( int i = 0; i < count; ++i )
        {
            Transform child = transform.GetChild( i );
            child.localPosition += delta;
        }

        // The centre comes from TileManager after the move, and m_bounds re-derives its lat/lon
        // corners before it is passed to the AI path generator.
        m_mapCoord = TileManager.Instance().OnTilesMoved();
        m_bounds.Recalculate();

        if ( m_shouldCachePois )
        {
            MapPOICacher.Instance().CachePOIs( m_mapCoord, OnPOIAddRemove );
        }
        POIRenderer.Instance().UpdateBounds( TileManager.Instance().Bounds );
        PoiVectorRenderer.Instance().UpdateBounds( m_mapCoord );
        MapAiPathGenerator.Instance().UpdateBounds( m_bounds );

        for ( int i = 0; i < m_features.Length; ++i )
        {
            if ( m_features[ i ].updateFrequency == UpdateFrequency.Scroll )
            {
                m_features[ i ].buildFeature();
            }
            else if ( m_features[ i ].updateFrequency == UpdateFrequency.ScrollThreshold )
            {
                // Measured in local space between the projected current centre and the projected
                // last build location, squared to match the stored threshold.
                Vector3 localTransformCurrent = MapUtils.MapToLocalPos( m_mapCoord );
                Vector3 localTransformLastBuild = MapUtils.MapToLocalPos( m_features[ i ].lastBuildLocation );

                float distSq = ( localTransformLastBuild - localTransformCurrent ).sqrMagnitude;
                if ( distSq > m_features[ i ].scrollThresholdSq )
                {
                    m_features[ i ].buildFeature();
                }
            }
        }
    }

    /// <summary>
    /// Scroll skips ScrollEnd features; they rebuild here or through BuildScrollableFeatures.
    /// </summary>
    public void EndScroll()
    {
        for ( int i = 0; i < m_features.Length; ++i )
        {
            if ( m_features[ i ].updateFrequency == UpdateFrequency.ScrollEnd )
            {
                m_features[ i ].buildFeature();
            }
        }
    }

    private void RefreshTiles()
    {
        // Lays out tiles for the new centre, then scrolls by the negated local offset of that
        // centre so it lands at the origin.
        TileManager.Instance().SetupTiles( m_mapCoord, true );
        Vector3 centreOffset = MapUtils.MapToLocalPos( m_mapCoord );
        Scroll( -centreOffset.x, -centreOffset.y );
        m_bounds.Recalculate();

        // The Scroll above has already updated the collaborators; they are now cleared and given
        // fresh bounds, and any deferred road or AI request is dropped.
        POIRenderer.Instance().Clear( true );
        POIRenderer.Instance().UpdateBounds( TileManager.Instance().Bounds );
        if ( m_shouldCachePois )
        {
            MapPOICacher.Instance().CachePOIs( m_mapCoord, OnPOIAddRemove );
        }
        PoiVectorRenderer.Instance().Clear();
        PoiVectorRenderer.Instance().UpdateBounds( m_mapCoord );
        MapAiPathGenerator.Instance().Clear();
        MapAiPathGenerator.Instance().UpdateBounds( m_bounds );

        m_roadsRequested = false;
        m_aiRequested = false;
    }

    private void OnPOIAddRemove( MapPOI poi, bool added )
    {
        if ( added )
        {
            POIRenderer.Instance().AddCachedPOI( poi );
        }
        else
        {
            POIRenderer.Instance().RemoveCachedPOI( poi );
        }
    }

    public void BuildPOI()
    {
        // Builds nothing itself; it only records the location and fires the callback.
        poiBehaviour.lastBuildLocation.Longitude = m_mapCoord.Longitude;
        poiBehaviour.lastBuildLocation.Latitude = m_mapCoord.Latitude;
        poiBehaviour.FireCallback();
    }

    public void BuildRoads()
    {
        // Clears first, so old roads go even while the build is deferred. While vectors are
        // pending, the request is remembered and replayed by OnBuildPoiWays, and only then are the
        // location and callback recorded.
        PoiVectorRenderer.Instance().Clear();
        if ( m_waitingForPoiVectors )
        {
            m_roadsRequested = true;
        }
        else
        {
            PoiVectorRenderer.Instance().Build();

            roadBehaviour.lastBuildLocation.Longitude = m_mapCoord.Longitude;
            roadBehaviour.lastBuildLocation.Latitude = m_mapCoord.Latitude;
            roadBehaviour.FireCallback();
        }
    }

    public void BuildAI()
    {
        // Same deferral as BuildRoads, applied to AI paths.
        MapAiPathGenerator.Instance().Clear();
        if ( m_waitingForPoiVectors )
        {
            m_aiRequested = true;
        }
        else
        {
            MapAiPathGenerator.Instance().Build();

            aiBehaviour.lastBuildLocation.Longitude = m_mapCoord.Longitude;
            aiBehaviour.lastBuildLocation.Latitude = m_mapCoord.Latitude;
            aiBehaviour.FireCallback();
        }
    }

    public void SetPoiFocus( MapPOI poi )
    {
        // The object casts force a reference comparison, so re-focusing the same POI neither
        // re-requests vectors nor reorders the pool.
        if ( (object)poi == (object)m_poi )
        {
            // no change, do nothing
            return;
        }

        m_poi = poi;
        // Null clears the focus but leaves m_waitingForPoiVectors as it was.
        if ( m_poi == null )
        {
            return;
        }
        if ( m_customPOI.Contains( poi ) )
        {
            // this POI is no more likely to be the nearest than other custom POIs, move to end of list
            m_customPOI.Remove( poi );
            m_customPOI.Add( poi );
        }

        // A POI without vector support lets road and AI builds run at once; otherwise they wait
        // for OnBuildPoiWays.
        m_waitingForPoiVectors = poi.supportsVectors;
        PoiVectorCacher.Instance().GetPoiVectors( m_poi, OnBuildPoiWays );
    }

    public void UseClosestPOI()
    {
        // Whatever the cacher returns, null included, goes through SetPoiFocus.
        MapPOI poi = MapPOICacher.Instance().FindClosestPOI( m_mapCoord );
        SetPoiFocus( poi );
    }

    private void OnBuildPoiWays( PoiVectors vectors )
    {
        if ( vectors != null && vectors.IsValid() )
        {
            // Clearing the wait flag before replaying deferred builds lets BuildRoads and BuildAI
            // take their building branch.
            m_waitingForPoiVectors = false;
            m_bounds.Recalculate();
            float playAreaBounds = MapAiPathGenerator.Instance().playAreaBoundsLength;
            // The world-space constructor leaves the lat/lon corners unset, so Recalculate must
            // run before nodes are marked against this play area.
            MapBounds playArea = new MapBounds( Vector3.zero, Vector3.one * playAreaBounds );
            playArea.Recalculate();
            vectors.MarkNodesInPlayArea( playArea );

            PoiVectorRenderer.Instance().SetVectorData( vectors );
            if ( m_roadsRequested )
            {
                m_roadsRequested = false;
                BuildRoads();
            }

            MapAiPathGenerator.Instance().SetVectorData( vectors );
            if ( m_aiRequested )
            {
                m_aiRequested = false;
                BuildAI();
            }
        }
        else if ( m_poi != null )
        {
            // On invalid data with a focus still set, vectors are cached again and requested with
            // this same callback; with no focus, the result is dropped.
            Debug.Log( "Failed to get vector data for POI " + m_poi.id + " - resubmitting request" );
            PoiVectorCacher.Instance().CacheVectors( m_poi );
            PoiVectorCacher.Instance().GetPoiVectors( m_poi, OnBuildPoiWays );
        }
    }

    public void SetZoom( float zoom, bool refreshAll = true )
    {
        zoom = Mathf.Clamp( zoom, m_minZoom, m_maxZoom );
        int oldZoom = Mathf.FloorToInt( TileManager.Instance().Zoom );

        if ( TileManager.Instance().SetZoom( zoom ) )
        {
            if ( refreshAll )
            {
                RefreshTiles();
            }
            else
            {
                // True when the integer zoom level changes, e.g. 3.7 to 4.2 (3 to 4), but not 3.2
                // to 3.8.
                bool floorToCeilHop = ( oldZoom != Mathf.FloorToInt( zoom ) );
                TileManager.Instance().SetupTiles( m_mapCoord, floorToCeilHop );

                Vector3 centreOffset = MapUtils.MapToLocalPos( m_mapCoord );
                // Re-centres as RefreshTiles does, but without clearing collaborators or dropping
                // deferred requests.
                Scroll( -centreOffset.x, -centreOffset.y );
            }
        }
    }

    public void SetZoomExtents( float minZoom, float maxZoom )
    {
        // Both ends are clamped to 1 through 18 and swapped if reversed, e.g. (20, 5) becomes min
        // 5 and max 18. The tile cache gets the floor of min and the ceiling of max, e.g. 2.5 and
        // 10.2 give 2 and 11.
        minZoom = Mathf.Clamp( minZoom, 1f, 18f );
        maxZoom = Mathf.Clamp( maxZoom, 1f, 18f );

        m_minZoom = Mathf.Min( minZoom, maxZoom );
        m_maxZoom = Mathf.Max( minZoom, maxZoom );

        MapTileCache.Instance().SetZoomExtents( Mathf.FloorToInt( m_minZoom ), Mathf.CeilToInt( m_maxZoom ) );
    }

    public float GetZoom()
    {
        return TileManager.Instance().Zoom;
    }

    public float MinZoom()
    {
        return m_minZoom;
    }

    public float MaxZoom()
    {
        return m_maxZoom;
    }

    public MapPOI CreatePOI( MapCoord coords, string playerID = null, bool wantVectors = true )
    {
        // Takes the POI at the front of the pool and moves it to the back. With the default 10,
        // the eleventh call reuses the first object and changes it under earlier holders; an empty
        // pool makes this index throw.
        MapPOI poi = m_customPOI[ 0 ];
        poi.supportsVectors = wantVectors;
        if ( playerID != null )
        {
            poi.id = "BASE_" + playerID + "_" + coords.GetHashCode();
        }
        else
        {
            poi.id = "-1";
        }
        m_customPOI.RemoveAt( 0 );
        m_customPOI.Add( poi );     // move to back of list
        RepositionPOI( poi, coords );
        return poi;
    }

    public void RepositionPOI( MapPOI poi, MapCoord coords )
    {
        // we only support custom POIs being repositioned currently
        if ( !m_customPOI.Contains( poi ) )
        {
            Debug.LogError( "Trying to reposition a proper POI. Earlying out" );
            return;
        }
        // Stores the caller's MapCoord reference, then drops and re-requests cached vectors for
        // the new position.
        poi.coord = coords;
        PoiVectorCacher.Instance().InvalidatePoiCache( poi );
        PoiVectorCacher.Instance().CacheVectors( poi );
    }

    public void SetScrollLimit( float range, bool constrainToCircularArea )
    {
        m_scrollMaxRange = range;
        m_scrollConstrainToCircularArea = constrainToCircularArea;
    }

    public void SetShouldCachePois( bool shouldCachePois )
    {
        m_shouldCachePois = shouldCachePois;

        // Disabling also stops the cacher; enabling only resumes caching on the next Scroll or
        // RefreshTiles.
        if ( !m_shouldCachePois )
        {
            MapPOICacher.Instance().StopCaching();
        }
    }

    public void CancelPendingFeatureRequests()
    {
        // Drops deferred builds but not the wait flag, so later BuildRoads or BuildAI calls still
        // defer until vectors arrive.
        m_roadsRequested = false;
        m_aiRequested = false;
    }
}
