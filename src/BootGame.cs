/*
 * Runs the one-time startup sequence as a coroutine. It creates the game management, game data and
 * player data prefabs if their singletons are missing, then swaps the logo for the title screen
 * and loads the Frontend scene additively. It waits until the screen manager and player data
 * exist, until the server connectivity state has settled, and until the boot screen has gone. Then
 * it destroys its own object. A static flag makes later BootGame objects skip the sequence.
 */
using UnityEngine;
using System.Collections;

public class BootGame : MonoBehaviour
{
	private static BootGame g_instance = null;

	/// <summary>
	/// Returns null before Awake and after this object is destroyed.
	/// </summary>
	public static BootGame Instance()
	{
		return g_instance;
	}

    /// <summary>
    /// A second BootGame destroys its own object and keeps the first as the instance.
    /// </summary>
    void Awake()
    {
		if( g_instance != null )
		{
			Destroy( gameObject );
			return;
		}

		if( m_prineTiaLogo != null )
			m_prineTiaLogo.SetActive( true );
		if( m_titleScreen != null )
			m_titleScreen.SetActive( false );

		g_instance = this;
    }

	void OnDestroy()
	{
		g_instance = null;
	}

	/// <summary>
	/// Runs at most once per application run because g_gamebooted is never reset, so a BootGame
	/// created later finishes without booting.
	/// </summary>
	IEnumerator Start()
	{
		if( g_gamebooted )
			yield break;

		g_gamebooted = true;
		
		// Stops the device screen from dimming while the app runs.
		UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;

		// Wait for a few frames
		for( int i=0; i<10; ++i )
		{
      yield return 0;
    }

		// Create the game manager
		if( ServerController.Instance() == null )
		{
			// Creating the GameManagement prefab is expected to create the ServerController, which
			// the loop below waits for.
			Instantiate( Resources.Load( "Prefabs/GameManagement" ) );

      // Set the Localisation language
      if (Localization.instance != null)
      {
          Localization.instance.currentLanguage = Locale.GetLanguageName();
      }
		}
		// Waits frame by frame, since the singleton may register after the frame in which the
		// prefab was created.
		while( ServerController.Instance() == null )
			yield return 0;

		SetupExceptionHandler();
        
		// Create the game data object
		if( GameData.Instance() == null )
		{
			Instantiate( Resources.Load( "Prefabs/GameData" ) );
		}

		// Create the player data object
		if( PlayerData.Instance() == null )
		{
			Instantiate( Resources.Load( "Prefabs/PlayerData" ) );
		}
		
		// Now we've created those show the logo screen
		if( m_titleScreen != null )
			m_titleScreen.SetActive( true );
		if( m_prineTiaLogo != null )
			m_prineTiaLogo.SetActive( false );
		yield return 0;

		// Load the frontend scene
		if( Application.loadedLevelName != "Frontend" )
			Application.LoadLevelAdditive( "Frontend" );

		while( FEScreenManager.Instance() == null )
		{
			yield return 0;
		}

		while( PlayerData.Instance() == null )
		{
			yield return 0;
		}
        
		// Waits while the connectivity state is still the enum's zero value or TESTING.
		while(( int ) ServerController.Instance().GetState() == 0 || ServerController.Instance().GetState() == ServerController.eConnectivityState.TESTING )
			yield return 0;

		while( FEScreenManager.Instance().IsAtScreen( "BootScreen" ) )
			yield return 0;
		// Destroying the object also clears g_instance through OnDestroy.
		Destroy(gameObject);
	}

	/// <summary>
	/// Does nothing off Android. On Android it chooses the production or development credential
	/// pair and passes it to a static Java method along with the device id, the game version, and a
	/// flag that is true for non-production builds.
	/// </summary>
	void SetupExceptionHandler()
	{
		if (JNIUtils.RunningOnAndroid())
		{
			using(AndroidJavaClass c = new AndroidJavaClass("com.prinetia.android.PrineTiaExceptionHandler"))
			{
                string app_id, secret_id;
                if (BuildSettings.UseProductionServers())
                {
                    app_id = "PRODUCTION_APP_ID_PLACEHOLDER";
                    secret_id = "SECRET_ID_PLACEHOLDER";
                }
                else
                {
                    app_id = "DEVELOPMENT_APP_ID_PLACEHOLDER";
                    secret_id = "SECRET_ID_PLACEHOLDER";
                }

				string uDID = SystemInfo.deviceUniqueIdentifier;
				string gameVersion = BuildSettings.GameVersion;
				c.CallStatic("SetupHandler", app_id, secret_id, uDID, gameVersion, !BuildSettings.UseProductionServers());
			}
		}
	}

	/// <summary>
	/// Static, so it outlives this object and is never cleared.
	/// </summary>
	static bool g_gamebooted = false;

	public GameObject   m_prineTiaLogo;         // The logo (to be hidden when we're done)
	public GameObject   m_titleScreen;         // Title screen logo
}
