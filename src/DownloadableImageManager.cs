using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Fetches the images that server data names by URL (event banners, points icons) once, and
/// keeps them on disk under persistentDataPath/ImageCache, one file per URL named by its FNV-1a
/// hash, so later sessions find them without downloading again.
/// </summary>
public class DownloadableImageManager : MonoBehaviour
{
	private static DownloadableImageManager g_instance = null;
	private List<string> m_downloading = new List<string>();

	public static DownloadableImageManager Instance()
	{
		// Nothing in a scene carries the manager, so it makes its own object on first use.
		if(g_instance == null)
		{
			GameObject manager = new GameObject("DownloadableImageManager");
			DontDestroyOnLoad(manager);
			manager.AddComponent<DownloadableImageManager>();
		}
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
	}

	private void OnDestroy()
	{
		if(g_instance == this)
		{
			g_instance = null;
		}
	}

	// Nothing happens for an empty URL, one already cached, or one still downloading.
	public void DownloadImage(string url)
	{
		if(string.IsNullOrEmpty(url) || m_downloading.Contains(url) || File.Exists(GetCachePath(url)))
		{
			return;
		}
		m_downloading.Add(url);
		StartCoroutine(Download(url));
	}

	private IEnumerator Download(string url)
	{
		WWW download = new WWW(url);
		yield return download;
		m_downloading.Remove(url);
		if(!string.IsNullOrEmpty(download.error))
		{
			Debug.LogWarning("Image download failed: " + download.error + ", URL: " + url);
			yield break;
		}
		// Only a reply that reads as an image is kept, so an error page never lands in the cache.
		Texture2D texture = new Texture2D(2, 2, TextureFormat.RGB24, false);
		bool isImage = texture.LoadImage(download.bytes);
		Destroy(texture);
		if(!isImage)
		{
			Debug.LogWarning("Downloaded data is not an image, URL: " + url);
			yield break;
		}
		AsyncDiskWorker.Instance().SaveData(download.bytes, GetCachePath(url), GetCacheFolder(), null);
	}

	private static string GetCacheFolder()
	{
		return Path.Combine(Application.persistentDataPath, "ImageCache");
	}

	private static string GetCachePath(string url)
	{
		return Path.Combine(GetCacheFolder(), FNV1a_32.GetHash(url).ToString("x8") + ".img");
	}
}
