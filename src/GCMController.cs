using UnityEngine;

/// <summary>
/// Push messaging. A registration id comes only from the device's push service, which the desktop
/// has none of, so here there is no id and nothing is registered with the server.
/// </summary>
public class GCMController
{
	private static GCMController g_instance = null;

	private string m_registrationID = null;

	public static GCMController Instance()
	{
		if (g_instance == null)
		{
			g_instance = new GCMController();
		}
		return g_instance;
	}

	public void SetGcmIdToServer()
	{
		if (string.IsNullOrEmpty(m_registrationID))
		{
			Debug.Log("No push registration id on this device; nothing sent");
			return;
		}
		new SendGCMEventLogic(SendGCMEventLogic.eGcmEvent.REGISTER, m_registrationID, PlayerData.GetPlayerToken()).Submit();
	}
}
