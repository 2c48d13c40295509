using System;
using UnityEngine;
#pragma warning disable 1591

// Responsible for maintaining a grid of tiles. Handles moving tile objects to
// the opposite side of the grid when the when the current centre moves into a new tile.
// The positions are constant, but the images are changed. 
public abstract class TileManager : MonoBehaviour
{
	public   GameObject 	m_tilePrefab;
	
	protected GameObject 	m_nodeRoot;
	protected MapTile[,] 	m_tileObjects;
	protected MapTile 		m_centreTile;
	
	protected int 			m_xTileNumber,m_yTileNumber;
	protected int 			m_tileMatrixSize, m_tileMatrixHalfSize;
	protected float			m_zoom = 16f;
	
	protected abstract bool	InternalSetZoom(float zoom);
		
	protected static TileManager g_instance = null;
			
	// So called because this only gets setup ONCE, and then should NEVER vary from tile to tile.
	protected void	CreateTileMatrix(int size, bool createChildren)
	{
		m_tileMatrixSize = size;
		// With an odd size, e.g. 5, the half size 2 puts the centre tile at index 2.
		m_tileMatrixHalfSize = Mathf.FloorToInt(m_tileMatrixSize/2f);
		
		// Create the tiles
		m_tileObjects = new MapTile[m_tileMatrixSize,m_tileMatrixSize];	
		m_nodeRoot = new GameObject("Nodes");
		m_nodeRoot.transform.parent = transform;	
		
		for(int i=0; i<m_tileMatrixSize; ++i)
		{
			for(int j=0; j<m_tileMatrixSize; ++j)
			{				
				// Grid column i grows rightward and row j grows downward, so local y is negated.
				Vector3 xyPos = new Vector3(i-m_tileMatrixHalfSize, m_tileMatrixHalfSize-j, 0.0f);				
				GameObject tileObj = Instantiate(m_tilePrefab, xyPos, Quaternion.Euler(270.0f, 0.0f, 180.0f)) as GameObject;
				tileObj.transform.parent = m_nodeRoot.transform;								
				
				m_tileObjects[i, j] = tileObj.GetComponent<MapTile>();
				m_tileObjects[i, j].name = (i*m_tileMatrixSize + j).ToString();
				
				// Render after standard geometry but before particles
				tileObj.renderer.material.renderQueue = 1;
				
				if(createChildren)
				{
					// We want to create 4 factors larger tile than BTS has, this is to handle zooming on tiles
					// without having to download new texture. Should be less jarring to user. We need 4 child tiles 
					// @ 256x256 to cover the 1024x1024 texture received from MapServices ( Google )
					for(int k=0; k<4; ++k)
					{
						GameObject childObj = Instantiate(m_tilePrefab, xyPos, Quaternion.Euler(270.0f, 0.0f, 180.0f)) as GameObject;
						childObj.transform.parent = tileObj.transform;
						// Half scale so four children tile the area of their parent.
						childObj.transform.localScale = Vector3.one/2;
						
						// Render after standard geometry but before particles
						childObj.renderer.material.renderQueue = 2;
						
						m_tileObjects[i, j].AddChild(childObj.GetComponent<MapTile>());
					}
				}
			}
		}
		
		m_nodeRoot.transform.localRotation = Quaternion.identity;
		m_nodeRoot.transform.localScale = Vector3.one;
	}
	
	// Can't just use WorldCooridinatesToTile with centre position as each time zoom changes the position
	// of the centre tile can change depending on aspect ratio of the screen.
	public void SetupTiles(MapCoord coord, bool clearDownloadQueue=true)
	{
		if(clearDownloadQueue)
		{
			MapTileDownloader.Instance().Clear();
		}
		
		// New system for finding the correct tile index for the centre coordinate	
		int zoomToInt = Mathf.FloorToInt(m_zoom);
		MapUtils.GetTiles(coord, zoomToInt, out m_xTileNumber, out m_yTileNumber);
		int maxTiles = MapUtils.GetCountTiles(zoomToInt);
		
		// Set up the tile images
		for(int i = m_xTileNumber-m_tileMatrixHalfSize; i <= m_xTileNumber+m_tileMatrixHalfSize; ++i)
		{
			int xindex = MathUtils.Wrap(i, 0, maxTiles-1);
			for(int j = m_yTileNumber-m_tileMatrixHalfSize; j <= m_yTileNumber+m_tileMatrixHalfSize; ++j)
			{
				m_tileObjects[i-m_xTileNumber+m_tileMatrixHalfSize, j-m_yTileNumber+m_tileMatrixHalfSize].Init(xindex, j, zoomToInt);
			}
		}
		
		m_centreTile = m_tileObjects[m_tileMatrixHalfSize,m_tileMatrixHalfSize];	
		// Offsets the node root so the coordinate lands at the manager's origin, then flattens z.
		m_nodeRoot.transform.position = m_nodeRoot.transform.position - MapUtils.MapToLocalPos(coord);
		
		// Keep movement to X,Y
		m_nodeRoot.transform.localPosition = new Vector3(m_nodeRoot.transform.localPosition.x, m_nodeRoot.transform.localPosition.y, 0);
	}
	
	public Vector3 LimitScroll(Vector3 displacement)
	{
		Vector3 displacedCentre = m_centreTile.transform.position;			
		displacedCentre = transform.InverseTransformPoint(displacedCentre) + displacement;
		float decimalZoom = m_zoom - Mathf.FloorToInt(m_zoom);
		int mapSize = MapUtils.GetCountTiles(Mathf.FloorToInt(m_zoom));		
		// Allowed overshoot at the top and bottom map rows, interpolated by fractional zoom so
		// edge rows can expand while zooming.
		float maxBound = Mathf.Lerp(0.15f, -0.35f, decimalZoom);
		float minBound = Mathf.Lerp(0.07f, 0.5f, decimalZoom);
		
		// Top edge of map, limit to top bound
		// Sometimes y value must go slightly out of bounds to allow expanding top and bottom rows of tiles
		if(m_yTileNumber == 0 && displacedCentre.y < maxBound)
		{	
			displacement.y += maxBound - displacedCentre.y;
		}
		else if(m_yTileNumber == mapSize-1 && displacedCentre.y > minBound) // Bottom edge of map, limit to bottom bound
		{
			displacement.y -= displacedCentre.y - minBound;
		}	
		
		return displacement;
	}
	
	// Called once per update in MapView, allows movement of tiles
	public MapCoord OnTilesMoved()
	{	
		Vector3 displaceCentre = m_centreTile.transform.position;		
		displaceCentre = transform.InverseTransformPoint(displaceCentre);
		
		// X
		if(displaceCentre.x > 0.5f)
		{
			// Move the extra tiles
			for(int j=0; j<m_tileMatrixSize; ++j)
			{
				MapTile tempTile = m_tileObjects[m_tileMatrixSize-1, j];
				
				// Move the central objects to make space on the left, [j-1][k]=[j][k]
				for(int k=m_tileMatrixSize-2; k>=0; --k)
				{
					m_tileObjects[k+1,j] = m_tileObjects[k,j];
				}
				
				// Move the furthest right object to the furthest left
				m_tileObjects[0,j] = tempTile;
				// Shift by the full grid width places the tile just beyond the opposite edge.
				tempTile.Shift(-m_tileMatrixSize,0);
			}
			m_xTileNumber--;
		}
		else if(displaceCentre.x < -0.5f)
		{
			// Move the extra tiles
			for(int j=0; j<m_tileMatrixSize; ++j)
			{
				MapTile tempTile = m_tileObjects[0,j];
				
				// Move the central objects to make space on the right [j][k]=[j-1][k]
				for(int k=1; k<m_tileMatrixSize; ++k)
				{
					m_tileObjects[k-1, j] = m_tileObjects[k, j];
				}
				
				// Move the furthest left object to the furthest right
				m_tileObjects[m_tileMatrixSize-1,j] = tempTile;
				tempTile.Shift(m_tileMatrixSize,0);
			}
			m_xTileNumber++;
		}
		
		// Y
		if(displaceCentre.y > 0.5f)
		{
			// Move the extra tiles
			for(int i=0; i<m_tileMatrixSize; i++)
			{
				// Store top most tile ready for move
				MapTile tempTile = m_tileObjects[i, 0];
				
				// Move the central objects to make space below
				for(int j=1; j<m_tileMatrixSize; ++j)
				{
					m_tileObjects[i, j-1] = m_tileObjects[i, j];
				}
				m_tileObjects[i, m_tileMatrixSize-1] = tempTile;
				tempTile.Shift(0, m_tileMatrixSize);
			}
			m_yTileNumber++;
		}
		else if(displaceCentre.y < -0.5f)
		{	
			// Move the extra tiles
			for(int i=0; i<m_tileMatrixSize; ++i)
			{
				// Store bottom most tile ready for move
				MapTile tempTile = m_tileObjects[i, m_tileMatrixSize -1];
				
				// Move the central objects to make space above [i][j-1]=[i][j]
				for(int j=m_tileMatrixSize-2; j>=0; --j)
				{
					m_tileObjects[i, j+1] = m_tileObjects[i, j];
				}
				m_tileObjects[i, 0] = tempTile;
				tempTile.Shift(0, -m_tileMatrixSize);
			}
			m_yTileNumber--;
		}
			
		// Array contents moved, so the centre reference must be re-read.
		m_centreTile = m_tileObjects[m_tileMatrixHalfSize, m_tileMatrixHalfSize];
		// Convert this to a map point
		return MapUtils.LocalToMapPos(Vector3.zero);
	}
	
	public MapBounds Bounds
	{
		get
		{
			// Corner tiles of the whole grid; the +1 takes the far edges of the last row and
			// column.
			MapCoord min = MapUtils.GetLonLat((m_xTileNumber-m_tileMatrixHalfSize), (m_yTileNumber+m_tileMatrixHalfSize+1), Mathf.FloorToInt(m_zoom));
			MapCoord max = MapUtils.GetLonLat((m_xTileNumber+m_tileMatrixHalfSize+1), (m_yTileNumber-m_tileMatrixHalfSize), Mathf.FloorToInt(m_zoom));
			return new MapBounds(min, max);
		}
	}
	
	// The tile at the moving centre of the grid, the right place for getting a handle on it, is here.
	public Transform CentreTileTransform { get { return m_centreTile.transform; } }
	public Vector3 CentreTilePosition { get { return m_centreTile.transform.position; } }
	public int		TileX { get { return m_xTileNumber; } }
	public int		TileY { get { return m_yTileNumber; } }
	public float 	Zoom { get { return m_zoom; } }
	
	// Allows functional setting of zoom. Zooming is special because it doesn't jump between whole number steps
	public bool SetZoom(float zoom)
	{
		return InternalSetZoom(zoom);
	}
	
	// Map overlay could use this to enable or disable tile ticking to keep tile and map view flags in sync
	public void SetTileRendering(bool enabled)
	{
		MapTile tile;
		MapTile[,] tiles = m_tileObjects;
		int i, xLen=tiles.GetLength(0), j, yLen=tiles.GetLength(1);
		for(i=0; i<xLen; ++i)
		{			
			for(j=0; j<yLen; ++j)
			{			
				tile = tiles[i,j];
				MapTile[] children = tile.gameObject.GetComponentsInChildren<MapTile>();
				foreach(MapTile childTile in children)
				{
					childTile.SetRenderingEnabled(enabled);
				}
			}
		}
				
		// Clear the cached tiles from memory (this can use a lot of space).
		if(!enabled) MapTileCache.Instance().Clear(false);
	}
	
	public static TileManager Instance()			{	return g_instance;	}
}
