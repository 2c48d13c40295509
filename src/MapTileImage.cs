/*
 * Loads one map tile texture and shares it among the MapTile objects registered as handles.
 * AddHandle either hands over an already loaded texture or starts an async disk read. On a cache
 * miss, ImageLoadedCallback starts a download; ImageDownloaded then builds the texture and saves
 * the bytes to disk, or retries on failure. CreateTexture gives the result only to handles whose
 * X, Y and Zoom still match this tile, because a handle may since have been moved to another tile.
 * Release cancels pending jobs and destroys the texture.
 */
using UnityEngine;
using P31;
using System.Collections.Generic;

public class MapTileImage : MapTileData
{
	const int MAX_RETRIES = 3;
	
	private Texture2D m_texture;
	private string m_filepath;
	private int m_tileResolution;
	/// <summary>
	/// Download attempts remaining; set to MAX_RETRIES when a cache miss starts a download.
	/// </summary>
	private int m_retries = 0;
	private List<MapTile> m_tileHandles = new List<MapTile>();
	
	public MapTileImage(int x, int y, int zoom) : base(x, y, zoom)
	{
		m_tileResolution = MapServices.Instance().GetTileResolution();
	}
	
	public void AddHandle(MapTile tile, bool retry=false)
	{
		if(!m_tileHandles.Contains(tile))
		{
			m_tileHandles.Add(tile);
		}
		
		if(m_texture!=null)
		{
			// Already loaded, assign it to the tile mesh
			tile.SetTexture(m_texture);
		}
		else
		{
			// Texture hasn't been loaded yet
			string imagePath = MapSettings.GetXPath(X, Zoom, MapServices.Instance().GetName());
			string tileFile = MapSettings.GetYPath(imagePath, Y) + ".png";
			
			// Keep current texture until retrieving a new one
			if(!retry)
			{
				tile.SetTexture(null);
			}
			
			// Only trigger new load if the tile is different
			if(m_filepath != tileFile || retry)
			{
				m_filepath = tileFile;
				AsyncDiskWorker.Instance().LoadData(m_filepath, ImageLoadedCallback, MapSettings.CacheExpiryTime());
			}
		}
	}
	
	public void RemoveHandle(MapTile tile)
	{
		if(m_tileHandles.Contains(tile))
		{
			m_tileHandles.Remove(tile);
		}
	}
	
	public void Release()
	{
		AsyncDiskWorker.Instance().CancelJob(m_filepath);
		MapTileDownloader.Instance().CancelJob(this);
		
		if(m_texture != null)
		{
			for(int i=m_tileHandles.Count-1; i>=0; --i)
			{
				// Only handles still showing this tile's coordinates are cleared, so a handle
				// already reassigned to another tile keeps its texture.
				if(m_tileHandles[i] != null && m_tileHandles[i].X == X && m_tileHandles[i].Y == Y && m_tileHandles[i].Zoom == Zoom)
				{
					m_tileHandles[i].SetTexture(null);
				}
				m_tileHandles.RemoveAt(i);
			}
			Object.Destroy(m_texture);
			m_texture = null;
		}
	}
	
	public bool InUse()
	{
		foreach(MapTile tile in m_tileHandles)
		{
			if(tile != null && tile.X == X && tile.Y == Y && tile.Zoom == Zoom)
			{
				return true;
			}
		}
		return false;
	}
	
	public bool IsValid()
	{
		return (m_texture != null);
	}
	
	private void ImageLoadedCallback(string filePath, byte[] data)
	{
		// Callbacks for a path this object no longer wants are ignored.
		if(m_filepath==filePath)
		{
			if(data!=null)
			{
				// Read from cache
				CreateTexture(data);
			}
			else // Data is null (ie not cached)
			{
				if(m_tileHandles.Count>0)
				{
					m_retries = MAX_RETRIES; // Number of retries on download error
					MapTileDownloader.Instance().DownloadData(this, m_tileHandles[0].transform, ImageDownloaded);	
				}
			}
		}
	}
	
	private void ImageDownloaded(bool success, byte[] imageData)
	{
		if(success && imageData!=null)
		{
			CreateTexture(imageData);
			
			// It's possible that an empty texture was returned from the server
			if(m_texture != null)
			{
				string xPath = MapSettings.GetXPath(X, Zoom, MapServices.Instance().GetName());
				AsyncDiskWorker.Instance().SaveData(imageData, m_filepath, xPath, null);	
			}
		}
		else
		{
			Debug.LogWarning("Failed to download image tile: "+m_filepath);
			
			// Try again if retries left
			if(--m_retries>0 && m_tileHandles.Count>0)
			{
				MapTileDownloader.Instance().DownloadData(this, m_tileHandles[0].transform, ImageDownloaded);	
			}
		}
	}
	
	private void CreateTexture(byte[] data)
	{
		if(data != null)
		{
			// Create blank texture
			if(m_texture == null)
			{
				m_texture = new Texture2D(m_tileResolution, m_tileResolution, TextureFormat.RGB24, false);
			}
			
			// Load the image data
			bool success = m_texture.LoadImage(data);
			m_texture.wrapMode = TextureWrapMode.Clamp;
			// Image data that fails to load or whose width differs from the configured resolution
			// is dropped, so matching handles receive a null texture.
			if(!success || m_texture.width != m_tileResolution)
			{
				m_texture = null;
			}
			
			foreach(MapTile tile in m_tileHandles)
			{
				if(tile != null && tile.X == X && tile.Y == Y && tile.Zoom == Zoom)
				{
					tile.SetTexture(m_texture);	
				}
			}
		}
	}
}
