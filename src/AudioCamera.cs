using UnityEngine;

/** Singleton-ish MonoBehaviour to track the audio listener's position. Since only one instance can exists at a time, as well as one instance of AudioListener, it is assumed that only one instance of this class will actually be present at a time, even though it does not prevent multiple instances. 
*/
public class AudioCamera : MonoBehaviour
{
	private static AudioCamera g_instance = null;

	public static AudioCamera Instance()
	{
		return g_instance;
	}

	private void OnEnable()
	{
		// The last instance enabled wins. Disabling does not clear g_instance, so AudioManager2D
		// keeps reading this transform.
		g_instance = this;
	}

}
