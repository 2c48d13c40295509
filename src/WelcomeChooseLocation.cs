using UnityEngine;

// The "WelcomeChooseLocation" screen, before the player picks where to put a base: it decides where the
// "ChooseBaseLocation" screen starts, at the device's location when there is a fix, else at that
// screen's own start point, at that screen's zoom level, and moves on to it.
public class WelcomeChooseLocation : MonoBehaviour
{
	public float m_minZoom = 3f;
	public float m_maxZoom = 18f;
	public bool m_initialised;

	private MapCoord m_startPos;
	private float m_startZoom;
	private bool m_resetPosAndZoom;

	public void Init()
	{
		ChooseBaseScreen chooseBase = FEScreenManager.Instance().FindScreenComponent<ChooseBaseScreen>("ChooseBaseLocation");
		GPSController.eStatus status = GPSController.Instance().GetStatus();
		if (status == GPSController.eStatus.SUCCESSFUL_GPS || status == GPSController.eStatus.SUCCESSFUL_IP)
		{
			Vector2 lonLat = GPSController.Instance().GetLonLat();
			m_startPos = new MapCoord(lonLat.y, lonLat.x);
		}
		else
		{
			Debug.Log("WelcomeChooseLocation: no location fix, the base location is chosen by hand");
			m_startPos = new MapCoord(chooseBase.startLatitude, chooseBase.startLongitude);
		}
		m_startZoom = chooseBase.zoomLevel;
		m_resetPosAndZoom = true;
		m_initialised = true;
	}

	// The next visit puts the base location screen back at the start point.
	public void SetShouldResetPosAndZoom()
	{
		m_resetPosAndZoom = true;
	}

	private void OnTransitionToScreenStarted()
	{
		if (m_resetPosAndZoom)
		{
			m_resetPosAndZoom = false;
			ChooseBaseScreen chooseBase = FEScreenManager.Instance().FindScreenComponent<ChooseBaseScreen>("ChooseBaseLocation");
			chooseBase.SetPosAndZoom(new MapCoord(m_startPos), m_startZoom, m_minZoom, m_maxZoom);
		}
	}

	private void OnNextClicked()
	{
		if (!FEScreenManager.Instance().IsTransitioning())
		{
			FEScreenManager.Instance().TransitionToNewScreen("ChooseBaseLocation", false);
		}
	}
}
