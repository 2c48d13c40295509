/*
 * Describes a rectangular map region twice: as a world-space box (origin, size and corners with z
 * at zero) and as a latitude/longitude box, converting between them through MapUtils. Each
 * constructor fills one side and derives the other. Recalculate re-derives the lat/lon corners
 * from the stored world corners, and RecalculateWorldCoords does the reverse. Containment, overlap
 * and intersection tests read the lat/lon corners, while the closest-point queries read the world
 * origin and size. The world-space constructor sets no lat/lon corners, so Recalculate must run
 * before any lat/lon query on such an instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapBounds
{
    private Vector3 m_worldOrigin;
    private Vector3 m_worldSize;

    private Vector3 m_worldMin;
    private Vector3 m_worldMax;
    /// <summary>
    /// Contains, Overlaps and CalcIntersection compare against these corners directly, so they
    /// expect min no greater than max on each axis.
    /// </summary>
    private MapCoord m_coordMin;
    private MapCoord m_coordMax;

    public Vector3 WorldCentre { get { return m_worldOrigin; } }
    public Vector3 WorldSize { get { return m_worldSize; } }

    public MapBounds( Vector3 origin, Vector3 size )
    {
        m_worldOrigin = origin;
        m_worldSize = size;

        // Unity's Bounds gives centre ± half size, e.g. origin zero and size 5.5 give corners
        // (-2.75, -2.75) and (2.75, 2.75); the lat/lon corners stay null here.
        Bounds bounds = new Bounds( origin, size );
        m_worldMin = new Vector3( bounds.min.x, bounds.min.y, 0f );
        m_worldMax = new Vector3( bounds.max.x, bounds.max.y, 0f );
    }

    // Centre with range of ( latRange x lonRange ) 
    public MapBounds( MapCoord centreCoord, float latRange, float lonRange )
    {
        // Half of each range goes on either side, e.g. centre (10, 20) with ranges 2 and 4 gives
        // corners (9, 18) and (11, 22); the MapCoord constructor stores these without the setters'
        // wrapping.
        m_coordMin = new MapCoord( centreCoord.Latitude - latRange / 2f, centreCoord.Longitude - lonRange / 2f );
        m_coordMax = new MapCoord( centreCoord.Latitude + latRange / 2f, centreCoord.Longitude + lonRange / 2f );

        m_worldMin = MapUtils.MapToLocalPos( m_coordMin );
        m_worldMax = MapUtils.MapToLocalPos( m_coordMax );
        m_worldOrigin = MapUtils.MapToLocalPos( centreCoord );
        m_worldSize = m_worldMax - m_worldMin;
    }

    public MapBounds( MapCoord minCoord, MapCoord maxCoord )
    {
        m_coordMin = minCoord;
        m_coordMax = maxCoord;

        m_worldMin = MapUtils.MapToLocalPos( m_coordMin );
        m_worldMax = MapUtils.MapToLocalPos( m_coordMax );
        m_worldOrigin = ( m_worldMax + m_worldMin ) * 0.5f;
        m_worldSize = m_worldMax - m_worldMin;
    }

    public void Recalculate()
    {
        // Keeps the world corners fixed and re-derives the lat/lon corners through MapUtils'
        // current mapping; MapController calls this after each scroll.
        m_coordMin = MapUtils.LocalToMapPos( m_worldMin );
        m_coordMax = MapUtils.LocalToMapPos( m_worldMax );
    }

    public void RecalculateWorldCoords()
    {
        m_worldMin = MapUtils.MapToLocalPos( m_coordMin );
        m_worldMax = MapUtils.MapToLocalPos( m_coordMax );
        m_worldOrigin = MapUtils.MapToLocalPos( CentreCoord );
        m_worldSize = m_worldMax - m_worldMin;
    }

    public bool Contains( MapCoord coord )
    {
        // Inclusive on all four edges, so a coordinate exactly on an edge counts as inside.
        return coord.Latitude >= m_coordMin.Latitude &&
            coord.Latitude <= m_coordMax.Latitude &&
            coord.Longitude >= m_coordMin.Longitude &&
            coord.Longitude <= m_coordMax.Longitude;
    }

    // Calculate the intersection between our bounds and the line made by the extents of the passed in points
    public MapCoord CalcIntersection( MapCoord coordInside, MapCoord coordOutside )
    {
        // Expects coordInside within the box and coordOutside beyond it. Delta has latitude in x
        // and longitude in y, and the result is coordInside plus the fraction of delta that
        // reaches the crossed edge.
        Vector2 deltaCoord = coordOutside - coordInside;

        if ( coordOutside.Latitude >= m_coordMin.Latitude && coordOutside.Latitude <= m_coordMax.Latitude )
        {
            // Position in between min/max lat: adjust longitude to lie on edge of bounds
            float _lon = Mathf.Clamp( coordOutside.Longitude, m_coordMin.Longitude, m_coordMax.Longitude );
            // Scales the whole segment by the share of the longitude step that reaches the edge,
            // e.g. inside (0, 0), outside (1, 4) and a ±2 box give _lon 2, fraction 0.5 and result
            // (0.5, 2).
            Vector2 deltaCoordAdjustedLat = deltaCoord * ( _lon - coordInside.Longitude ) / ( coordOutside.Longitude - coordInside.Longitude );
            MapCoord ret = (MapCoord)( (Vector2)coordInside + deltaCoordAdjustedLat );

            return ret;
        }
        else
        {
            // Position is above/below min/max lat: adjust latitude to lie on edge of bounds
            float _lat = Mathf.Clamp( coordOutside.Latitude, m_coordMin.Latitude, m_coordMax.Latitude );
            Vector2 deltaCoordAdjustedLon = deltaCoord * ( _lat - coordInside.Latitude ) / ( coordOutside.Latitude - coordInside.Latitude );
            float _lon = Mathf.Clamp( coordOutside.Longitude, m_coordMin.Longitude, m_coordMax.Longitude );
            if ( _lon != coordOutside.Longitude )
            {
                // Also beyond a longitude edge: use whichever edge the segment reaches first
                float lonFraction = ( _lon - coordInside.Longitude ) / ( coordOutside.Longitude - coordInside.Longitude );
                float latFraction = ( _lat - coordInside.Latitude ) / ( coordOutside.Latitude - coordInside.Latitude );
                // The smaller fraction marks the edge crossed first, e.g. inside (0, 0), outside
                // (4, 3), ±2 box: latFraction 0.5 against lonFraction 0.667, so the latitude edge
                // wins and the result is (2, 1.5).
                if ( lonFraction < latFraction )
                {
                    deltaCoordAdjustedLon = deltaCoord * lonFraction;
                }
            }
            MapCoord ret = (MapCoord)( (Vector2)coordInside + deltaCoordAdjustedLon );

            return ret;
        }
    }

    public MapCoord MinCoord { get { return m_coordMin; } }
    public MapCoord MaxCoord { get { return m_coordMax; } }
    public MapCoord CentreCoord { get { return (MapCoord)Vector2.Lerp( m_coordMin, m_coordMax, 0.5f ); } }

    public bool GetClosestPointOnBounds( Vector3 pos, Vector3 dir, out Vector3 point )
    {
        // Tests a segment that starts at pos and runs along dir for the length of the box's longer
        // side against each of the four edges; z is dropped in the Vector2 conversion.
        Vector2 p1 = pos;
        Vector2 p2 = pos + dir.normalized * Mathf.Max( m_worldSize.x, m_worldSize.y );

        // Despite the names, topLeft holds the minimum x and y and btmRight the maximum.
        Vector2 topLeft = m_worldOrigin - m_worldSize * 0.5f;
        Vector2 btmRight = m_worldOrigin + m_worldSize * 0.5f;
        Vector2 topRight = new Vector2( btmRight.x, topLeft.y );
        Vector2 btmLeft = new Vector2( topLeft.x, btmRight.y );

        List<Vector3> intersections = new List<Vector3>();
        Vector2 ret;

        // Check which edges might be hit
        if ( MathUtils.Intersects( p1, p2, topLeft, topRight, false, out ret ) )
        {
            intersections.Add( ret );
        }
        if ( MathUtils.Intersects( p1, p2, topRight, btmRight, false, out ret ) )
        {
            intersections.Add( ret );
        }
        if ( MathUtils.Intersects( p1, p2, btmLeft, btmRight, false, out ret ) )
        {
            intersections.Add( ret );
        }
        if ( MathUtils.Intersects( p1, p2, topLeft, btmLeft, false, out ret ) )
        {
            intersections.Add( ret );
        }

        // Sort so that closest intersection is first
        intersections.Sort( delegate( Vector3 a, Vector3 b )
        {
            // Hits have z of zero while pos may not, but that adds the same amount to every
            // distance, so the order is unchanged.
            float distA = ( a - pos ).sqrMagnitude;
            float distB = ( b - pos ).sqrMagnitude;
            return distA.CompareTo( distB );
        } );

        if ( intersections.Count > 0 )
        {
            point = intersections[ 0 ];
            return true;
        }
        else
        {
            point = pos;
            return false;
        }
    }

    public bool GetClosestPointOnBounds( Vector3 pos, out Vector3 point )
    {
        // Picks the axis-aligned direction of the larger offset from the box origin, e.g. pos (2,
        // 1) gives right. A tie, including pos at the origin, takes the vertical branch, where a
        // zero deltaY points down.
        float deltaX = pos.x - m_worldOrigin.x;
        float deltaY = pos.y - m_worldOrigin.y;

        Vector3 dir;
        if ( Mathf.Abs( deltaX ) > Mathf.Abs( deltaY ) )
        {
            dir = ( deltaX > 0 ) ? Vector3.right : Vector3.left;
        }
        else
        {
            dir = ( deltaY > 0 ) ? Vector3.up : -Vector3.up;
        }

        return GetClosestPointOnBounds( pos, dir, out point );
    }

    public bool GetClosestAAPointsOnBounds( Vector3 pos, out List<Vector3> points )
    {
        Vector2 topLeft = m_worldOrigin - m_worldSize * 0.5f;
        Vector2 btmRight = m_worldOrigin + m_worldSize * 0.5f;

        points = new List<Vector3>();
        // Each axis whose range contains pos yields the two points straight across on the other
        // axis's edges, so up to four points. A pos beyond both ranges yields none and returns
        // false. For a ±2.75 box and pos (1, 5), the points are (1, -2.75) and (1, 2.75), sorted
        // with (1, 2.75) first.
        if ( pos.x >= topLeft.x && pos.x <= btmRight.x )
        {
            // An x value is within the bounds, we can go vertical to the bounding box
            points.Add( new Vector3( pos.x, topLeft.y, 0f ) );
            points.Add( new Vector3( pos.x, btmRight.y, 0f ) );
        }
        if ( pos.y >= topLeft.y && pos.y <= btmRight.y )
        {
            // A y value is within the bounding box, we can go horizontal to the bounding box
            points.Add( new Vector3( topLeft.x, pos.y, 0f ) );
            points.Add( new Vector3( btmRight.x, pos.y, 0f ) );
        }

        // Sort so that closest intersection is first
        points.Sort( delegate( Vector3 a, Vector3 b )
        {
            float distA = ( a - pos ).sqrMagnitude;
            float distB = ( b - pos ).sqrMagnitude;
            return distA.CompareTo( distB );
        } );

        return points.Count > 0;
    }

    public bool Overlaps( MapBounds bounds )
    {
        // we check that they don't NOT overlap, since it is easier
        bool notOverlaps = ( m_coordMax.Latitude < bounds.MinCoord.Latitude ||
                          m_coordMin.Latitude > bounds.MaxCoord.Latitude ||
                          m_coordMax.Longitude < bounds.MinCoord.Longitude ||
                          m_coordMin.Longitude > bounds.MaxCoord.Longitude );

        // Only strict inequalities mark separation, so boxes that share just an edge count as
        // overlapping.
        return !notOverlaps;
    }

    public bool Overlaps( MapWay way, PoiVectors vectors )
    {
        // True only when the way crosses the boundary, meaning some node's inside/outside state
        // differs from the first node's. A way wholly inside or wholly outside, or one with fewer
        // than two nodes, returns false. Entries of way.nodes index into vectors.Nodes.
        if ( way.nodes.Count > 0 )
        {
            bool bInside = Contains( vectors.Nodes[ way.nodes[ 0 ] ] );
            for ( int i = 1; i < way.nodes.Count; ++i )
            {
                if ( bInside != Contains( vectors.Nodes[ way.nodes[ i ] ] ) )
                {
                    return true;
                }
            }
        }
        return false;
    }
}
