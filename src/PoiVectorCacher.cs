/*
 * Fetches and keeps vector data around points of interest, one request at a time. CacheVectors
 * appends a POI to the back of a queue, and GetPoiVectors pushes it to the front. A single
 * coroutine started in Awake takes POIs from the front, creates a PoiVectors entry if none exists,
 * and retries downloads until the entry is valid. GetPoiVectors then polls that shared dictionary
 * each frame and hands the entry to its callback, or null after a timeout, which also marks the
 * service as down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DalvoVik.OSM;

public class PoiVectorCacher : MonoBehaviour
{
	public delegate void VectorsCallback(PoiVectors vectors);
	
	private const float LAT_RANGE = 0.006f;
	private const float LON_RANGE = 0.006f;
	private const int MAX_VECTORS = 5;
	private static PoiVectorCacher g_instance = null;
	
	private Dictionary<string, PoiVectors> m_vectors = new Dictionary<string, PoiVectors>(64);
	private List<MapPOI> m_queue = new List<MapPOI>(25);
	private bool m_isServiceDown = false;

	void Awake()
	{
		g_instance = this;
		StartCoroutine( ProcessQueue() );
	}
	
	public void CacheVectors( MapPOI poi )
	{
		if(poi.supportsVectors == true)
		{
			m_queue.Add( poi );
		}
	}
	
	public void InvalidatePoiCache(MapPOI poi)
	{
		if(poi.supportsVectors == true)
		{
			// Set this tile for re-fetching.
			m_vectors.Remove( poi.id );
			UpdateStats();
		}
	}
	
	public void GetPoiVectors(MapPOI poi, VectorsCallback callback)
	{
		if(poi.supportsVectors == true)
		{
			StartCoroutine( ReturnVectors(poi, callback) );
		}
	}

	private IEnumerator ReturnVectors(MapPOI poi, VectorsCallback callback)
	{
		// Put this poi at the front of the retrieval queue.
		m_queue.Insert(0, poi);
		
		// Allow a max of 30 seconds to wait for the tiles to download
		// before giving up.
		float timeout = Time.realtimeSinceStartup + 30.0f;
		// This condition keeps waiting after the timeout for as long as the downloader is busy.
		// The timeout path is reached only once time has run out while the downloader is idle.
		while(Time.realtimeSinceStartup < timeout || R2Vector.Instance().IsBusy() == true)
		{
			// Success clears the service-down flag and refreshes the entry's timestamp, so
			// ReleaseOldestVectors picks entries not used since ahead of this one.
			if(m_vectors.ContainsKey(poi.id) == true && m_vectors[poi.id].IsValid() == true)
			{
				m_isServiceDown = false;
				PoiVectors vectors = m_vectors[poi.id];
				vectors.UpdateTimestamp();
				callback.Invoke(vectors);
				yield break;
			}
			yield return 0;
		}
		
		// Timed out... invoke callback with null vectors.
		Debug.Log("POIVector request timed out");
		m_isServiceDown = true;
		callback.Invoke(null);
	}
	
	private IEnumerator ProcessQueue()
	{
		while(true)
		{
			while(m_queue.Count == 0)
			{
				yield return 0;
			}
			
			MapPOI poi = m_queue[0];
			m_queue.RemoveAt(0);
			
			PoiVectors vectors = null;
			if(m_vectors.ContainsKey(poi.id) == false)
			{
				int id = 0;
				// TryParse leaves id at 0 when the text is not a number, so any non-empty,
				// non-numeric id keeps the disk cache. Only empty ids and negative numbers are
				// built from the POI without it.
				int.TryParse(poi.id, out id);

				bool useDiskCache = true;
				if(poi.id.StartsWith("BASE_") == false)
				{
					if(string.IsNullOrEmpty(poi.id) == true ||
						id < 0)
					{	// 	Create from this POI.
						useDiskCache = false;
					}
				}
				vectors = new PoiVectors( poi, useDiskCache );
				m_vectors[ poi.id ] = vectors;
			}
			else
			{
				vectors = m_vectors[ poi.id ];
			}
		
			int maxRetries = 10;
			// maxRetries is decremented after the test, so at most 10 download attempts run, and
			// none when the entry is already valid.
			while(vectors.IsValid() == false && (maxRetries--) > 0)
			{
				// Box half-sizes scale with the POI; at vectorTileScale 1 the box spans 0.0096
				// degrees of latitude by 0.015 of longitude around the POI.
				float latSize = 0.0048f * poi.vectorTileScale;
				float lonSize = 0.0075f * poi.vectorTileScale;
				
				MapCoord min = new MapCoord( poi.coord.Latitude - latSize, poi.coord.Longitude - lonSize );
				MapCoord max = new MapCoord( poi.coord.Latitude + latSize, poi.coord.Longitude + lonSize );	
	
				if(vectors.UseDiskCache == true)
				{
					while(R2Vector.Instance().DownloadVectorData( min, max, vectors.VectorsDownloaded, poi.id ) == false)
					{
						yield return new WaitForSeconds(0.5f);
					}
				}
				else
				{
					while(R2Vector.Instance().DownloadVectorData( min, max, vectors.VectorsDownloaded, null ) == false)
					{
						yield return new WaitForSeconds(0.5f);
					}	
				}
				// Wait for the download to complete (or fail).
				while(R2Vector.Instance().IsBusy() == true)
				{
					yield return 0;
				}
			}
			// The current entry was stored earlier in this pass, so it can be the oldest one
			// removed; the next line stores it again either way.
			if(m_vectors.Count >= MAX_VECTORS)
			{
				ReleaseOldestVectors();
			}
			m_vectors[ poi.id ] = vectors;
			UpdateStats();
		}
	}
	
	public bool IsServiceDown()
	{
		return m_isServiceDown;
	}
	
	private void ReleaseOldestVectors()
	{
		float timestamp = Time.realtimeSinceStartup;
		string removeMe = null;
		foreach(KeyValuePair< string, PoiVectors > pair in m_vectors)
		{
			float otherStamp = pair.Value.GetTimestamp();
			if(otherStamp < timestamp)
			{
				timestamp = otherStamp;
				removeMe = pair.Key;
			}
		}
		if(removeMe != null)
		{
			m_vectors.Remove( removeMe );
		}
	}
	
	private void UpdateStats()
	{
		if(DebugStats.Instance() != null)
		{
			DebugStats.Instance().AddStat("PoiVectorCacher", "Cached vectors: " + m_vectors.Count.ToString() + "/" + MAX_VECTORS );
		}
	}
	
	public static PoiVectorCacher Instance()
	{
		return g_instance;
	}
}
