using UnityEngine;
#pragma warning disable 1591

public class MultiTileManager : TileManager
{	
    void	Awake()
	{
		Assert.Test(TileManager.g_instance==null, string.Empty, null);
		TileManager.g_instance = this;		
		// Each of the 3x3 tiles gets four half-scale children.
		CreateTileMatrix(3, true); // Create first 3x3 tiles generate children tiles
	}
    
	protected override bool	InternalSetZoom(float zoom)
	{
		// Allow decimal zoom values
		float newZoom =	Mathf.Clamp(zoom, 1, 18);
		if(newZoom != m_zoom)
		{				
			// Work out lerp of alpha based on decimal zoom value
			float zoomAmount = newZoom - Mathf.FloorToInt(newZoom);				
			
			// Set alpha on sub-tiles			
			MapTile tile;
			MapTile[,] tiles = m_tileObjects;
			int i, xLen=tiles.GetLength(0), j, yLen=tiles.GetLength(1);
			for(i=0; i<xLen; ++i)
			{		
				for(j=0; j<yLen; ++j)
				{			
					tile = tiles[i,j];
					tile.SetChildAlpha(zoomAmount);
				}
			}
			
			// netRoot is 0.5 to -0.5 ( or 1 ) and use Unity scale ( don't multiply )
			m_nodeRoot.transform.localScale = (Vector3.one * (1.0f+zoomAmount));
			m_zoom = newZoom;
			return true;
		}
		return false;
	}
}
