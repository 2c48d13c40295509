using UnityEngine;

public class MapUtils
{
	// Find a Google tile which contains the supplied map coord at a given zoom level (integer)
	public static void GetTiles(MapCoord coord, int zoom, out int xtile, out int ytile)
	{
		float xpos = 0.0f;
		float ypos = 0.0f;
		GetTilesFloat(coord, zoom, out xpos, out ypos);
		xtile = Mathf.FloorToInt(xpos);
		ytile = Mathf.FloorToInt(ypos);
	}
	
	public static void GetTilesFloat(MapCoord coord, int zoom, out float xtile, out float ytile)
	{
		// Web Mercator tile coordinates; e.g. longitude 0 at zoom 1 gives xtile 1.0, the left edge
		// of the east tile.
		xtile = (( coord.Longitude + 180 ) / 360 * (1 << zoom));		
		float lat_rad = coord.Latitude * Mathf.PI / 180;		
		ytile = ( 1 - Mathf.Log(Mathf.Tan(lat_rad) + (1 / Mathf.Cos(lat_rad))) / Mathf.PI) / 2 * (1 << zoom);		
	}
        
	public static MapCoord GetLonLat(int x, int y, int zoom)
	{
	    MapCoord coord = new MapCoord(0, 0);
        int numTiles = GetCountTiles( zoom );
        float yPos = (float)y / numTiles;
	    // Inverse of GetTilesFloat; y runs from 0 at the top edge to numTiles at the bottom.
	    coord.Latitude  = GetMercatorToLat(Mathf.PI * (1 - 2*yPos));
	    coord.Longitude = -180 + 360.0f*x / numTiles;
		return coord;
	}
	
	public static MapCoord GetLonLat(float x, float y, int zoom)
	{
	    MapCoord coord = new MapCoord(0, 0);
	    int numTiles = GetCountTiles(zoom);
	    float yPos = y / numTiles;
	    coord.Latitude  = GetMercatorToLat(Mathf.PI * (1 - 2*yPos));
	    coord.Longitude = -180 + 360*x / numTiles;
		return coord;
	}
	
	public static Vector3 MapToLocalPos(MapCoord coord)
	{	
		TileManager tileManager = TileManager.Instance();		
		float xtile, ytile;
		GetTilesFloat(coord, Mathf.FloorToInt(tileManager.Zoom), out xtile, out ytile);			
		
		// Invert the movement of the centre tile (or nodes relative to the centre tile) 
		// See MapTileManager.LimitScroll ( ... )
		Vector3 invMovement = tileManager.transform.InverseTransformPoint(tileManager.CentreTilePosition);
		float xdiff = tileManager.TileX + 0.5f - invMovement.x;
		float ydiff = tileManager.TileY + 0.5f + invMovement.y;
		
		Vector3 localPos = new Vector3(xtile-xdiff, ydiff-ytile, 0.0f);
		
		// Calculate offset due to decimal zoom - offset nodes towards nodes appear smaller
		float zoomAmount = tileManager.Zoom - Mathf.FloorToInt(tileManager.Zoom);
		Vector3 lerpAmount = (invMovement - localPos)*zoomAmount;
		return localPos - lerpAmount;
	}
	
	public static Vector3 MapToWorldPos(MapCoord coord)
	{
		Vector3 localPos = MapToLocalPos(coord);
		return TileManager.Instance().transform.TransformPoint(localPos);
	}
	
	public static MapCoord LocalToMapPos(Vector3 localPos)
	{	
		TileManager tileManager = TileManager.Instance();			
		Vector3 tileCentre = tileManager.transform.InverseTransformPoint(tileManager.CentreTilePosition);
		// Divides out the node root scale 1 + fractional zoom before converting back to tile
		// coordinates.
		float zoomAmount = 1.0f+tileManager.Zoom - Mathf.FloorToInt(tileManager.Zoom);
		tileCentre = tileCentre / zoomAmount;

		// Invert the movement of the centre tile (or nodes relative to the centre tile) 
		// See MapTileManager.LimitScroll ( ... )
		float xdiff = tileManager.TileX + 0.5f - tileCentre.x;
		float ydiff = tileManager.TileY + 0.5f + tileCentre.y;			
		float xtile = xdiff + localPos.x;
		float ytile = ydiff - localPos.y;
		
		return GetLonLat(xtile, ytile, Mathf.FloorToInt(tileManager.Zoom));
	}
	
	public static MapCoord WorldToMapPos(Vector3 worldPos)
	{
		TileManager tileManager = TileManager.Instance();
		Vector3 localPos = -tileManager.CentreTileTransform.InverseTransformPoint(worldPos);
		float xtile = tileManager.TileX + 0.5f + localPos.x;
		float ytile = tileManager.TileY + 0.5f + localPos.z;
		return GetLonLat(xtile, ytile, Mathf.FloorToInt(TileManager.Instance().Zoom));
	}
	
	/// <summary>
	/// Zoom must stay below 31 or the int cast overflows.
	/// </summary>
	public static int GetCountTiles(int zoom)
	{
		return (int)Mathf.Pow(2, zoom);
	}
	
	
	// Calculate the distance in metres between 2 points in lat/long
	public static float GetDistance(MapCoord pos1, MapCoord pos2)
	{	
		float sinLat1 	= Mathf.Sin(pos1.Latitude*Mathf.Deg2Rad);
		float sinLat2 	= Mathf.Sin(pos2.Latitude*Mathf.Deg2Rad);
		float cosLat1 	= Mathf.Cos(pos1.Latitude*Mathf.Deg2Rad);
		float cosLat2 	= Mathf.Cos(pos2.Latitude*Mathf.Deg2Rad);
		float cosLong	= Mathf.Cos((pos2.Longitude-pos1.Longitude)*Mathf.Deg2Rad);
		float sinLong	= Mathf.Sin((pos2.Longitude-pos1.Longitude)*Mathf.Deg2Rad);		
		
		// Great-circle central angle from the atan form of the Vincenty formula; multiplied by an
		// Earth radius in metres.
		float y = cosLat2 * sinLong;
		float x = cosLat1*sinLat2 - sinLat1*cosLat2*cosLong;
		float z = sinLat1*sinLat2 + cosLat1*cosLat2*cosLong;
		
		float x2 = y*y + x*x;
		float xS = Mathf.Sqrt(x2);

		x2 = xS / z;
		xS = Mathf.Atan(x2);
		
		// Atan returns a negative angle when z is negative, beyond 90 degrees of arc, so PI is
		// added to land in 0..PI.
		while(xS < 0.0f) 
		{
			xS += Mathf.PI;
		}
				
		return xS * 6372795.0f;;
	}
	
	// Calculate the zoom level (float) at which 2 points in lat/long are within at most 1 tile of each other
	public static float GetZoomLevel(MapCoord pos1, MapCoord pos2)
	{
		float xtile1 = 0.0f;
		float ytile1 = 0.0f;
		float xtile2 = 0.0f;
		float ytile2 = 0.0f;
		float zoom = 0;

		// Iterate from 18 downwards, find zoom level where tile is +-1
		int i = 0;
		// Stops at the highest zoom where both points lie within one tile width; falls through to
		// 0 if none match.
		for(i=18; i>=1; i--)
		{
			GetTilesFloat(pos1, i, out xtile1, out ytile1);
			GetTilesFloat(pos2, i, out xtile2, out ytile2);
		
			if( Mathf.Abs(xtile2-xtile1) <= 1 && Mathf.Abs(ytile2-ytile1) <= 1 )
			{
				break;
			}
		}
		
		// When i is 18 or 0 the integer zoom is returned; otherwise a fractional zoom is estimated from
		// the tile spread, e.g. spread 0.5 at zoom 10 gives 11.
		if(i<18 && i>=1) // Something was found, check for float value between int zoom levels
		{
			float maxDiff = Mathf.Max( Mathf.Abs(xtile2-xtile1), Mathf.Abs(ytile2-ytile1) );
			if(maxDiff > 0.0f)
			{
				zoom = i + (1.0f / maxDiff) - 1.0f;
				return zoom;
			}
		}
		return i;
	}
	
	// Calculate the tile coordinate range from a given tile coordinate and zoom level
	public static MapBounds GetTileBounds(int x, int y, int zoom)
	{
		// Convert tile y to mercator (basically clamped lat)
		float mercator0 = 85.05113f * Mathf.Deg2Rad;
		float mercator1 = Mathf.Log(Mathf.Tan(mercator0)+(1/Mathf.Cos(mercator0)));
		float mercator2 = 2.0f * mercator1;
		
		// Scale the square along the Y axis
		float numTiles  = 1.0f / Mathf.Pow(2, zoom);
		float mercatorY = y * numTiles;
		float mercatorYTop = mercatorY + numTiles;
		
		// Convert the mercators into lat
		float top    = GetMercatorToLat(mercator1 - (mercator2 * mercatorYTop));
		float bottom = GetMercatorToLat(mercator1 - (mercator2 * mercatorY));

		// Lng values at the edge of each tile ( -180 > 180 )
		numTiles = 360.0f / Mathf.Pow(2, zoom);
		float leftLng  = -180.0f + x * numTiles;
		float rightLng = leftLng + numTiles;
		return new MapBounds( new MapCoord(top, leftLng), new MapCoord(bottom, rightLng) );
	}
	
	public static MapBounds GetTileBounds(MapCoord centre, float zoom)
	{
		// Get tile bounds for whole zoom level below
		int wholeZoom = 0;
		int xTile0 = 0, yTile0 = 0;
		wholeZoom = Mathf.FloorToInt( zoom );
		GetTiles(centre, wholeZoom, out xTile0, out yTile0); // Get xtile, ytile at int zoom
		MapBounds floorZoomBounds = GetTileBounds(xTile0, yTile0, wholeZoom);
		Vector2 floorSize = floorZoomBounds.MaxCoord-floorZoomBounds.MinCoord;
		
		// Get tile bounds for whole zoom level above
		int ceilZoom = Mathf.CeilToInt( zoom );
		// At a whole zoom there is no upper level to blend with.
		if(ceilZoom != wholeZoom)
		{
			int xTile1 = 0, yTile1 = 0;
			GetTiles(centre, ceilZoom, out xTile1, out yTile1); // Get xtile, ytile at int zoom
			MapBounds ceilZoomBounds = GetTileBounds(xTile1, yTile1, ceilZoom);
			Vector2 ceilSize = ceilZoomBounds.MaxCoord-ceilZoomBounds.MinCoord;
			
			// Lerp between the two sets of bounds based on zoom float
			float zoomAmount = zoom - Mathf.Floor( zoom );
			Vector2 lerpSize = Vector2.Lerp(floorSize, ceilSize, zoomAmount);
			return new MapBounds(centre, lerpSize.x, lerpSize.y);
		}
		return new MapBounds(centre, floorSize.x, floorSize.y);
	}

	private static float GetMercatorToLat(float mercatory)
	{
		return Mathf.Atan((float)System.Math.Sinh(mercatory)) * 180.0f/Mathf.PI;
	}
}
