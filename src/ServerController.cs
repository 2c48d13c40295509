/*
 * Start launches one coroutine that loops until the server answers. Each pass starts an async GET
 * on the shared client and checks the task once per frame, so the main thread never blocks. A JSON
 * reply whose "result" is "OK" hands its "time" to ServerTime and ends the loop in CONNECTED. Any
 * other outcome sets NOT_CONNECTED and waits RETEST_DELAY seconds before trying again. The
 * instance is published in Awake and cleared in OnDestroy only while it is still this object. Post
 * ids are a separate counter.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Knows the game server's address and whether it answers: GET {server}ping at start, and again
/// every few seconds until it does. The ping's reply also sets the server clock.
/// </summary>
public class ServerController : MonoBehaviour
{
	public enum eConnectivityState
	{
		UNTESTED,
		TESTING,
		CONNECTED,
		NOT_CONNECTED,
	}

	private const float RETEST_DELAY = 5.0f;

	/// <summary>
	/// Shared by every ping; a request that runs past ten seconds throws, and Ping turns that into
	/// null.
	/// </summary>
	private static HttpClient g_http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

	private eConnectivityState m_state = eConnectivityState.UNTESTED;
	private string m_serverURL;
	private int m_postId = 0;

	private static ServerController g_instance = null;

	public static ServerController Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
		m_serverURL = BuildSettings.GetServerURL();
	}

	private void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	private void Start()
	{
		StartCoroutine(TestConnectivity());
	}

	public eConnectivityState GetState()
	{
		return m_state;
	}

	public string GetServerURL()
	{
		return m_serverURL;
	}

	// The id the latest transaction post carried; 0 before any.
	public int GetPostId()
	{
		return m_postId;
	}

	/// <summary>
	/// Pre-increments, so the first id handed out is 1, and GetPostId then returns it.
	/// </summary>
	public int NextPostId()
	{
		return ++m_postId;
	}

	private IEnumerator TestConnectivity()
	{
		m_state = eConnectivityState.TESTING;
		while (true)
		{
			Task<string> task = Ping(m_serverURL + "ping");
			while (!task.IsCompleted)
			{
				yield return null;
			}
			// The cast yields null when the body is not a JSON object, which counts as a failed
			// ping.
			Hashtable reply = MiniJSON.JsonDecode(task.Result) as Hashtable;
			if (reply != null && reply["result"] as string == "OK")
			{
				if (reply["time"] != null)
				{
					// Invariant culture, so a textual time such as "1.5" parses the same on every
					// device locale.
					ServerTime.Instance().SetServerTime(Convert.ToDouble(reply["time"], CultureInfo.InvariantCulture));
				}
				m_state = eConnectivityState.CONNECTED;
				yield break;
			}
			// Only the first failure logs, because after it the state stays NOT_CONNECTED for
			// every retry.
			if (m_state == eConnectivityState.TESTING)
			{
				Debug.LogWarning("Game server does not answer at " + m_serverURL);
			}
			m_state = eConnectivityState.NOT_CONNECTED;
			yield return new WaitForSeconds(RETEST_DELAY);
		}
	}

	private static async Task<string> Ping(string url)
	{
		try
		{
			using (HttpResponseMessage response = await g_http.GetAsync(url))
			{
				// A non-success status is treated the same as no answer.
				return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : null;
			}
		}
		catch (Exception)
		{
			return null;
		}
	}
}
