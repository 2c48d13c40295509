using P31;
using UnityEngine;

/// <summary>
/// Push messaging: the device registers with its push service (GCM, through its plug-in), and the registration id the
/// service gives is sent to the server for the signed-in player.
/// </summary>
public class GCMController
{
	private static GCMController g_instance = null;

	public static GCMController Instance()
	{
		if (g_instance == null)
		{
			g_instance = new GCMController();
		}
		return g_instance;
	}

	// The token is taken now, so the id goes to the player signed in when this is called.
	public void SetGcmIdToServer()
	{
		string token = PlayerData.GetPlayerToken();
		PushMessaging.Register(delegate(string id)
		{
			Debug.Log("Push registration id " + id);
			new SendGCMEventLogic(SendGCMEventLogic.eGcmEvent.REGISTER, id, token).Submit();
		});
	}
}
