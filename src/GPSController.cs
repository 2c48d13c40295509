using System.Collections;
using UnityEngine;

// The device's location, asked for once at start-up. Where location services are off (as on desktop)
// there is no fix and the status is FAILED, so the player picks a place by hand.
public class GPSController : MonoBehaviour
{
	public enum eStatus
	{
		INITIALISING,
		SUCCESSFUL_GPS,
		SUCCESSFUL_IP,
		FAILED,
	}

	// Seconds to wait for a first fix.
	public float m_timeout = 20f;

	private static GPSController g_instance = null;

	private eStatus m_status = eStatus.INITIALISING;
	private Vector2 m_lonLat;

	public static GPSController Instance()
	{
		if (g_instance == null)
		{
			GameObject gps = new GameObject("GPSController");
			DontDestroyOnLoad(gps);
			gps.AddComponent<GPSController>();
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

	private IEnumerator Start()
	{
		if (!Input.location.isEnabledByUser)
		{
			m_status = eStatus.FAILED;
			Debug.Log("GPSController: location services are off, no location fix");
			yield break;
		}
		Input.location.Start();
		float giveUp = Time.realtimeSinceStartup + m_timeout;
		while (Input.location.status == LocationServiceStatus.Initializing && Time.realtimeSinceStartup < giveUp)
		{
			yield return null;
		}
		if (Input.location.status == LocationServiceStatus.Running)
		{
			LocationInfo fix = Input.location.lastData;
			m_lonLat = new Vector2(fix.longitude, fix.latitude);
			m_status = eStatus.SUCCESSFUL_GPS;
			Debug.Log("GPSController: location fix at " + fix.latitude + ", " + fix.longitude);
		}
		else
		{
			m_status = eStatus.FAILED;
			Debug.Log("GPSController: no location fix (" + Input.location.status + ")");
		}
		Input.location.Stop();
	}

	public eStatus GetStatus()
	{
		return m_status;
	}

	// x is the longitude, y the latitude, of the last fix.
	public Vector2 GetLonLat()
	{
		return m_lonLat;
	}
}
