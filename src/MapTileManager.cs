using UnityEngine;
#pragma warning disable 1591

public class MapTileManager : TileManager
{
    void	Awake()
	{
		Assert.Test(TileManager.g_instance==null, string.Empty, null);
		TileManager.g_instance = this;
		
		// Nodes are same size as tiles - can only be quarter since we're doubling resolution each time
		// tileMatrixSize must be odd!
		CreateTileMatrix(5, false);
	}
    
	protected override bool	InternalSetZoom(float zoom)
	{
		// Only the whole-number zoom is kept, so fractional input never changes the grid between
		// steps.
		int newZoom = Mathf.Clamp(Mathf.FloorToInt(zoom), 1, 18);
		if (newZoom != m_zoom)
		{
			m_zoom = newZoom;
			
			return true;
		}
		return false;
	}
}
