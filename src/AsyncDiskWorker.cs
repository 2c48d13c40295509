using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Reads and writes files on worker threads and runs each job's callback on the main thread, in
/// the order the jobs finish. A cancelled job still completes but its callback is not run.
/// </summary>
public class AsyncDiskWorker : MonoBehaviour
{
	public delegate void LoadCallback(string filePath, byte[] data);
	public delegate void SaveCallback(string filePath, bool success);

	private class Job
	{
		public string m_filePath;
		public Task<byte[]> m_load;
		public Task<bool> m_save;
		public LoadCallback m_loadCallback;
		public SaveCallback m_saveCallback;
		public bool m_cancelled;
	}

	private List<Job> m_jobs = new List<Job>();

	private static AsyncDiskWorker g_instance = null;

	public static AsyncDiskWorker Instance()
	{
		if (g_instance == null)
		{
			GameObject worker = new GameObject("AsyncDiskWorker");
			DontDestroyOnLoad(worker);
			worker.AddComponent<AsyncDiskWorker>();
		}
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
	}

	private void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	/// <summary>
	/// The callback gets the file's bytes, or null when there is no file or it is older than
	/// expiryMinutes (0 or less: never too old).
	/// </summary>
	public void LoadData(string filePath, LoadCallback callback, int expiryMinutes)
	{
		Job job = new Job { m_filePath = filePath, m_loadCallback = callback };
		job.m_load = Task.Run(() => Load(filePath, expiryMinutes));
		m_jobs.Add(job);
	}

	public void SaveData(byte[] data, string filePath, string dirPath, SaveCallback callback)
	{
		Job job = new Job { m_filePath = filePath, m_saveCallback = callback };
		job.m_save = Task.Run(() => Save(data, filePath, dirPath));
		m_jobs.Add(job);
	}

	public void CancelJob(string filePath)
	{
		foreach (Job job in m_jobs)
		{
			if (job.m_filePath == filePath)
			{
				job.m_cancelled = true;
			}
		}
	}

	private void Update()
	{
		for (int i = 0; i < m_jobs.Count; )
		{
			Job job = m_jobs[i];
			if (!(job.m_load ?? (Task)job.m_save).IsCompleted)
			{
				i++;
				continue;
			}
			m_jobs.RemoveAt(i);
			if (job.m_cancelled)
			{
				continue;
			}
			if (job.m_load != null && job.m_loadCallback != null)
			{
				job.m_loadCallback(job.m_filePath, job.m_load.Result);
			}
			else if (job.m_save != null && job.m_saveCallback != null)
			{
				job.m_saveCallback(job.m_filePath, job.m_save.Result);
			}
		}
	}

	private static byte[] Load(string filePath, int expiryMinutes)
	{
		try
		{
			FileInfo file = new FileInfo(filePath);
			if (!file.Exists || (expiryMinutes > 0 && (DateTime.UtcNow - file.LastWriteTimeUtc).TotalMinutes > expiryMinutes))
			{
				return null;
			}
			return File.ReadAllBytes(filePath);
		}
		catch (Exception)
		{
			return null;
		}
	}

	private static bool Save(byte[] data, string filePath, string dirPath)
	{
		// Written to a temporary file first, so a load at the same time sees the old file or the
		// whole new one.
		string tempPath = filePath + "." + Guid.NewGuid().ToString("N") + ".tmp";
		try
		{
			Directory.CreateDirectory(dirPath);
			File.WriteAllBytes(tempPath, data);
			File.Move(tempPath, filePath, true);
			return true;
		}
		catch (Exception)
		{
			try
			{
				File.Delete(tempPath);
			}
			catch (Exception)
			{
			}
			return false;
		}
	}
}
