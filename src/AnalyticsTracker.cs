using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Records the game's analytics events by writing each to the log with its session; no outside
/// service is told.
/// </summary>
public class AnalyticsTracker
{
	private static AnalyticsTracker g_instance = null;

	private int m_session = 0;
	private int m_numEvents = 0;

	public static AnalyticsTracker Instance()
	{
		if (g_instance == null)
		{
			g_instance = new AnalyticsTracker();
		}
		return g_instance;
	}

	// A fresh dictionary each time, so callers may Add their keys freely.
	public Dictionary<string, string> GetParamsDictionary()
	{
		return new Dictionary<string, string>();
	}

	public void StartSession()
	{
		m_session++;
		Dictionary<string, string> parameters = GetParamsDictionary();
		parameters.Add("player", PlayerData.GetPlayerID());
		parameters.Add("version", BuildSettings.GameVersion);
		LogEvent("session_start", parameters);
	}

	public void LogEvent(string eventName, Dictionary<string, string> parameters)
	{
		m_numEvents++;
		StringBuilder builder = new StringBuilder();
		builder.Append("Analytics #").Append(m_numEvents).Append(" session ").Append(m_session).Append(": ").Append(eventName);
		if (parameters != null)
		{
			foreach (KeyValuePair<string, string> pair in parameters)
			{
				builder.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
			}
		}
		Debug.Log(builder.ToString());
	}
}
