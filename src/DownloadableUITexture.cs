using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// A UI image whose picture is fetched from a URL the server names (event banners, points icons).
// It stays hidden until the picture has arrived; pictures are kept for the session, so rows showing
// the same icon fetch it once.
public class DownloadableUITexture : UIWidget
{
	private static Dictionary<string, Texture2D> g_loaded = new Dictionary<string, Texture2D>();

	private string m_url = string.Empty;

	public void Init(string url)
	{
		url = url ?? string.Empty;
		if (url == m_url && (url.Length == 0 || g_loaded.ContainsKey(url)))
		{
			return;
		}
		m_url = url;
		StopAllCoroutines();
		Texture2D texture;
		if (g_loaded.TryGetValue(url, out texture))
		{
			Show(texture);
		}
		else
		{
			Show(null);
			if (url.Length > 0 && gameObject.activeInHierarchy)
			{
				StartCoroutine(Download(url));
			}
		}
	}

	private IEnumerator Download(string url)
	{
		WWW download = new WWW(url);
		yield return download;
		Texture2D texture = new Texture2D(2, 2, TextureFormat.RGB24, false);
		if (!string.IsNullOrEmpty(download.error) || !texture.LoadImage(download.bytes))
		{
			Debug.LogWarning("DownloadableUITexture: no image from " + url + " " + download.error);
			Destroy(texture);
			yield break;
		}
		g_loaded[url] = texture;
		// A later Init may have asked for another picture meanwhile.
		if (url == m_url)
		{
			Show(texture);
		}
	}

	private void Show(Texture2D texture)
	{
		enabled = texture != null;
		Renderer target = GetComponent<Renderer>();
		if (target != null)
		{
			target.material.mainTexture = texture;
			target.enabled = texture != null;
		}
	}
}
