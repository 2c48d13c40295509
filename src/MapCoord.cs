/*
 * Stores a position as a Vector2 with latitude in x and longitude in y. The properties wrap
 * written values into ±90 and ±180, while the constructors, Set and deserialisation store values
 * as given. Operators return raw Vector2 sums and differences, and the implicit conversions move
 * between Vector2 and MapCoord without wrapping. Static helpers pick per-component extremes of two
 * coordinates and average a list on the sphere.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class MapCoord
{
    public float Longitude
    {
        get
        {
            return m_latlon.y;
        }
        // Steps by whole turns, e.g. 190 becomes -170 and -540 becomes -180.
        set
        {
            // equivalent to looping around
            for ( ; value > 180f; value -= 360f ) ;
            for ( ; value < -180f; value += 360f ) ;
            m_latlon.y = value;
        }
    }
    public float Latitude
    {
        get
        {
            return m_latlon.x;
        }
        // Steps by 180, e.g. 100 becomes -80 and -100 becomes 80; ±90 themselves are kept.
        set
        {
            // equivalent to looping around
            for ( ; value > 90f; value -= 180f ) ;
            for ( ; value < -90f; value += 180f ) ;
            m_latlon.x = value;
        }
    }

    private Vector2 m_latlon = Vector2.zero;

    public MapCoord()
    {
        m_latlon.Set( 0f, 0f );
    }

    public MapCoord( float lat, float lon )
    {
        m_latlon.Set( lat, lon );
    }

    public MapCoord( MapCoord coords )
    {
        m_latlon.Set( coords.Latitude, coords.Longitude );
    }

    public void Set( float lat, float lon )
    {
        m_latlon.Set( lat, lon );
    }

    public override string ToString()
    {
        return "LatLon: " + DebugUtils.Print( m_latlon );
    }

    public static bool ApproxEquals( MapCoord lhs, MapCoord rhs )
    {
        Vector2 deltaLatLon = lhs - rhs;

        // A strict tolerance of 0.00002 degrees, applied to latitude and longitude separately.
        if ( Mathf.Abs( deltaLatLon.x ) < 0.00002f && Mathf.Abs( deltaLatLon.y ) < 0.00002f )
        {
            return true;
        }
        return false;
    }

    public override int GetHashCode()
    {
        // The hash comes from the lat/lon values, so equal positions hash alike; CreatePOI builds
        // ids from it.
        return m_latlon.GetHashCode();
    }

    public bool Serialise( string id, HashTableReader serialiser )
    {
        // Reads a two-element list ordered longitude then latitude and stores it through Set,
        // unwrapped; any other shape returns false and leaves the coordinate unchanged.
        ArrayList array = serialiser.GetValue( id ) as ArrayList;
        if ( array != null && array.Count == 2 )
        {
            // in the packed data we store the coords in x,y ordering
            this.Set( System.Convert.ToSingle( array[ 1 ] ), System.Convert.ToSingle( array[ 0 ] ) );
            return true;
        }
        else
        {
            return false;
        }
    }

    public void Serialise( string id, HashTableWriter serialiser )
    {
        // in the packed data we store the coords in x,y ordering
        float[] vals = new float[] { m_latlon.y, m_latlon.x };
        serialiser.GetHashtable()[ id ] = vals;
    }

    public MapCoord Wrap( float minLat, float maxLat, float minLong, float maxLong )
    {
        return new MapCoord { Latitude = MathUtils.Wrap( Latitude, minLat, maxLat ), Longitude = MathUtils.Wrap( Longitude, minLong, maxLong ) };
    }

    public static MapCoord FindCornerNW( MapCoord coord1, MapCoord coord2 )
    {
        // The setters fold the wrapped values back into +-90/+-180, so the order is that of the plain
        // values; the returned values are the originals.
        MapCoord wrapCoord1 = coord1.Wrap( 0f, 180f, 0f, 360f );
        MapCoord wrapCoord2 = coord2.Wrap( 0f, 180f, 0f, 360f );

        // Each component is chosen independently, so the result can mix both inputs, e.g. (10, 20)
        // and (5, 30) give (5, 20); equal values pick coord2.
        return new MapCoord
        {
            Latitude = ( wrapCoord1.Latitude < wrapCoord2.Latitude ? coord1.Latitude : coord2.Latitude ),
            Longitude = ( wrapCoord1.Longitude < wrapCoord2.Longitude ? coord1.Longitude : coord2.Longitude )
        };
    }

    public static MapCoord FindCornerSE( MapCoord coord1, MapCoord coord2 )
    {
        MapCoord wrapCoord1 = coord1.Wrap( 0f, 180f, 0f, 360f );
        MapCoord wrapCoord2 = coord2.Wrap( 0f, 180f, 0f, 360f );
        // The same per-component choice using the larger values, e.g. (10, 30) for the example
        // above.
        return new MapCoord
        {
            Latitude = ( wrapCoord1.Latitude > wrapCoord2.Latitude ? coord1.Latitude : coord2.Latitude ),
            Longitude = ( wrapCoord1.Longitude > wrapCoord2.Longitude ? coord1.Longitude : coord2.Longitude )
        };
    }

    public static MapCoord FindMeanCoord( List<MapCoord> coords )
    {
        int totalCoords = coords.Count;
        // Averages unit vectors rather than degrees so the ±180 seam is handled, e.g. (0, 170) and
        // (0, -170) average to longitude 180, not 0; an empty list divides zeros by zero and
        // yields NaN.
        double x = 0, y = 0, z = 0;

        foreach ( MapCoord coord in coords )
        {
            // Translate to cartesian coordinates
            double latitude = coord.Latitude * System.Math.PI / 180f;
            double longitude = coord.Longitude * System.Math.PI / 180f;

            double _x = System.Math.Cos( latitude ) * System.Math.Cos( longitude );
            double _y = System.Math.Cos( latitude ) * System.Math.Sin( longitude );
            double _z = System.Math.Sin( latitude );

            x += _x;
            y += _y;
            z += _z;
        }

        x /= totalCoords;
        y /= totalCoords;
        z /= totalCoords;

        // Translate back to get average coords
        double totalLongitude = System.Math.Atan2( y, x );
        double hyp = System.Math.Sqrt( x * x + y * y );
        double totalLatitude = System.Math.Atan2( z, hyp );

        return new Vector2( (float)( totalLatitude * 180f / System.Math.PI ), (float)( totalLongitude * 180f / System.Math.PI ) );
    }

    public static Vector2 operator -( MapCoord lhs, MapCoord rhs )
    {
        // Returns a Vector2, not a MapCoord; converting back uses the unwrapped constructor.
        return lhs.m_latlon - rhs.m_latlon;
    }

    public static Vector2 operator +( MapCoord lhs, MapCoord rhs )
    {
        return lhs.m_latlon + rhs.m_latlon;
    }

    public static Vector2 operator /( MapCoord lhs, float d )
    {
        return lhs.m_latlon / d;
    }

    public static implicit operator Vector2( MapCoord lhs )
    {
        return lhs.m_latlon;
    }

    public static implicit operator MapCoord( Vector2 lhs )
    {
        return new MapCoord( lhs.x, lhs.y );
    }
}
