/*
 * Uploads and downloads replay files over HTTP. PutFile and GetFile each start a Transfer
 * coroutine, which builds the URL and hands the request to the async Request on a shared
 * HttpClient. Transfer polls that task once per frame and, when it is done, turns the status code
 * into success or failure for the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Replay storage: a file goes up with HTTP PUT and comes down with GET at the storage address
/// (setting GAME_REPLAY_URL) plus its name. The callback runs on the main thread.
/// </summary>
public class AmazonS3 : MonoBehaviour
{
	public delegate void FileCallback(bool success, byte[] data);

	/// <summary>
	/// This one client is shared by every instance. A request that takes longer than 60 seconds
	/// throws inside Request and comes back as status 0.
	/// </summary>
	private static HttpClient g_http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

	public void PutFile(string filename, byte[] data, FileCallback callback)
	{
		StartCoroutine(Transfer(HttpMethod.Put, filename, data, callback));
	}

	public void GetFile(string filename, FileCallback callback)
	{
		StartCoroutine(Transfer(HttpMethod.Get, filename, null, callback));
	}

	private IEnumerator Transfer(HttpMethod method, string filename, byte[] data, FileCallback callback)
	{
		// Escaping keeps slashes or spaces in the name inside one path segment, e.g. "a b" becomes
		// "a%20b".
		string url = GetStorageURL() + Uri.EscapeDataString(filename);
		Task<KeyValuePair<int, byte[]>> task = Request(method, url, data);
		while (!task.IsCompleted)
		{
			yield return null;
		}
		// The task has already completed here, so reading Result does not block.
		int status = task.Result.Key;
		// Status 0 from a failed request falls outside 200–299, so it counts as a failure.
		bool success = status >= 200 && status < 300;
		if (!success)
		{
			Debug.LogWarning("Replay storage " + method + " " + url + " failed with HTTP status " + status);
		}
		if (callback != null)
		{
			// A put answers with the data it stored.
			callback(success, !success ? null : (data ?? task.Result.Value));
		}
	}

	private static async Task<KeyValuePair<int, byte[]>> Request(HttpMethod method, string url, byte[] data)
	{
		try
		{
			using (HttpRequestMessage request = new HttpRequestMessage(method, url))
			{
				if (data != null)
				{
					request.Content = new ByteArrayContent(data);
					request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
				}
				using (HttpResponseMessage response = await g_http.SendAsync(request))
				{
					return new KeyValuePair<int, byte[]>((int)response.StatusCode, await response.Content.ReadAsByteArrayAsync());
				}
			}
		}
		catch (Exception)
		{
			// Any exception, such as a timeout or a bad URL, becomes status 0 with no body, so
			// Transfer never sees a faulted task.
			return new KeyValuePair<int, byte[]>(0, null);
		}
	}

	private static string GetStorageURL()
	{
		string url = Environment.GetEnvironmentVariable("GAME_REPLAY_URL");
		if (string.IsNullOrEmpty(url))
		{
			url = "http://127.0.0.1:8520/replays/";
		}
		// The trailing slash makes the escaped name the last path segment, e.g. ".../replays"
		// becomes ".../replays/".
		return url.EndsWith("/") ? url : url + "/";
	}
}
