/*
 * Downloads tile images over HTTP with at most four requests at a time. DownloadData queues one
 * job per "x_y_zoom" key, and a long-running coroutine repeatedly picks the next job, lowest zoom
 * first and then the one whose tile transform is nearest the world origin. Each job runs in its
 * own coroutine, is removed from the queue when its request finishes and reports success and
 * bytes, or failure, to its callback. Clear empties the queue and resets the running count, but
 * requests already in flight still complete and call back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MapTileDownloader : MonoBehaviour 
{
	private static MapTileDownloader g_instance = null;
	/// <summary>
	/// Upper limit on requests in flight at once.
	/// </summary>
	private const int MAX_JOBS = 4;
	private int m_numJobs = 0;
	private int m_tilesDownloaded = 0;

	public delegate void DownloadCallback(bool success, byte[] data);

	private class Job
	{
		/// <summary>
		/// Tile transform used for priority; it is set to null when the tile moves on to another
		/// position.
		/// </summary>
		public Transform parent;
		public MapTileData data;
		public DownloadCallback callback;
		/// <summary>
		/// Set as soon as the job starts so GetNextJob skips it while it stays queued.
		/// </summary>
		public bool downloading = false;
	}

	private Dictionary<string, Job> m_queue = new Dictionary<string, Job>();

	public int TotalTilesDownloaded 
	{
		get { return m_tilesDownloaded; }
	}
	// Use this for initialization
	private void Start () 
	{
		StartCoroutine(ProcessAllJobs());
	}

	public void DownloadData(MapTileData data, Transform tile, DownloadCallback callback)
	{
		// Only MapTileImage data is queued; any other MapTileData is ignored with no callback.
		if(data is MapTileImage)
		{
			Job job = new Job();
			job.parent = tile;
			job.data = data;
			job.callback = callback;

			string key = data.X.ToString() + "_" + data.Y.ToString() + "_" + data.Zoom.ToString();

			// A tile that now shows a different tile position detaches from its old job.
			foreach(KeyValuePair<string, Job> pair in m_queue)
			{
				if(pair.Value.parent == tile)
				{
					if(pair.Key != key)
					{
						pair.Value.parent = null;
					}
					break;
				}
			}

			// A second request for the same key replaces the earlier job, so only the newest
			// callback is called.
			m_queue[key] = job;
			UpdateStats();
		}
	}

	public void CancelJob(MapTileData data)
	{
		foreach(KeyValuePair<string, Job> pair in m_queue)
		{
			if(pair.Value.data == data)
			{
				m_queue.Remove(pair.Key);
				break;
			}
		}
	}

	public void Clear()
	{
		// The count drops to zero even while requests are running; the guarded decrement in
		// ProcessJob stops it going negative when they finish.
		m_numJobs = 0;
		m_queue.Clear();
		UpdateStats();
	}

	private IEnumerator ProcessAllJobs()
	{
		while(true)
		{
			// Several jobs can start in one frame, since ProcessJob counts itself and marks the
			// job as downloading before its first yield.
			while(m_queue.Count == 0 || m_numJobs >= MAX_JOBS)
			{
				yield return 0;
			}
			Job job = GetNextJob();
			if(job != null)
			{
				StartCoroutine(ProcessJob(job));
			}
			else
			{
				// When every queued job is already downloading, waiting a frame stops the loop
				// from spinning.
				yield return 0;
			}
		}
	}

	private IEnumerator ProcessJob(Job job)
	{
		job.downloading = true;
		// Format the url
		string url = MapSettings.GetTileImageUrl(job.data.X, job.data.Y, job.data.Zoom);

		// Send the request
		m_numJobs ++;
		HTTP.Request theRequest = new HTTP.Request("GET", url);
		theRequest.Send();
		
		// Wait for the request to be done
		while( !theRequest.isDone ) 
		{
			yield return 0;
		}
		
		if(m_numJobs > 0)
		{
			m_numJobs --;
		}
		
		if( theRequest.exception != null )
		{
			Debug.Log("Error: " + theRequest.exception + ", URL: " + url);
		}
		

		// Remove the job from our queue.
		foreach(KeyValuePair<string, Job> pair in m_queue)
		{
			// Matching is by data reference, so a job removed by Clear or replaced in the meantime
			// is not found here, but its callback still runs.
			if(pair.Value.data == job.data)
			{
				m_queue.Remove(pair.Key);
				UpdateStats();
				break;
			}
		}

		if(theRequest.isDone && theRequest.exception == null)
		{
			m_tilesDownloaded ++;
			job.callback(true, theRequest.response.Bytes);
		}
		else
		{
			job.callback(false, null);
		}
	}


	private Job GetNextJob()
	{
		// We always want to update tiles at a lower zoom level, since these are used visually to scale as we zoom in.
		int min = MapSettings.MAX_ZOOM + 1;
		foreach(Job job in m_queue.Values)
		{
			if(!job.downloading && job.data.Zoom < min)
			{
				min = job.data.Zoom;
			}
		}

		Job nextJob = null;
		float minDist = float.MaxValue;
		
		foreach(Job job in m_queue.Values)
		{
			// Distance is the squared length of the tile's world position, so the tiles nearest
			// the origin go first.
			float dist = (job.parent != null ? job.parent.position.sqrMagnitude : 99999);
			if(!job.downloading && job.data.Zoom == min && dist < minDist)
			{
				minDist = dist;
				nextJob = job;
			}
		}
		return nextJob;
	}

	private void UpdateStats()
	{
		if(DebugStats.Instance() != null)
		{
			DebugStats.Instance().AddStat("MapTileDownloader", "Tile download queue: " + m_queue.Count.ToString());
		}
	}

	void Awake()
	{
		g_instance = this;
	}

	public static MapTileDownloader Instance()
	{
		return g_instance;
	}
}
