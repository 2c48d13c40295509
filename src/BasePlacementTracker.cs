using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// Analytics for choosing where the base goes: how long the player took, how many places they tried
// and where the base ended up.
public class BasePlacementTracker
{
	private static BasePlacementTracker g_instance = null;

	private float m_startTime = -1f;

	public static BasePlacementTracker Instance()
	{
		if (g_instance == null)
		{
			g_instance = new BasePlacementTracker();
		}
		return g_instance;
	}

	// Coming back to the choice screen restarts the clock, so only the last attempt is timed.
	public void PlaceBaseStarted()
	{
		m_startTime = Time.realtimeSinceStartup;
	}

	public void PlaceBaseEnded(MapCoord location, int locationsConsidered)
	{
		Dictionary<string, string> parameters = AnalyticsTracker.Instance().GetParamsDictionary();
		parameters.Add("seconds", (m_startTime < 0f ? 0 : Mathf.RoundToInt(Time.realtimeSinceStartup - m_startTime)).ToString());
		parameters.Add("locations_considered", locationsConsidered.ToString());
		parameters.Add("lat", location.Latitude.ToString("F4", CultureInfo.InvariantCulture));
		parameters.Add("lon", location.Longitude.ToString("F4", CultureInfo.InvariantCulture));
		AnalyticsTracker.Instance().LogEvent("base_placed", parameters);
		m_startTime = -1f;
	}
}
