using UnityEngine;

public class Device
{

    /// <summary>
    /// Width over height depends on the current orientation; in portrait it is below 1.
    /// </summary>
    private static float GetScreenAspect()
    {
        return (float)Screen.width/(float)Screen.height;
    }

    /// <summary>
    /// This should be a sizeable tablet, not a phone or phablet
    /// </summary>
    /// <returns>True if this is a tablet, false otherwise</returns>
    public static bool IsPad()
    { 
        // Pad below 1.45, phone at or above: 2048x1536 gives 1.33 (pad), 1920x1080 gives 1.78
        // (phone). In portrait every device counts as a pad.
        return GetScreenAspect() < 1.45f;
    }
    
    public static bool IsPhone()
    {
        return GetScreenAspect() >= 1.45f;
    }

    public static bool IsTouchScreen()
    {
		return Application.platform == RuntimePlatform.Android
            || Application.platform == RuntimePlatform.IPhonePlayer;
    }

	public static string GetMacAddress()
	{
		// Cached only once non-empty, so an empty result is queried again on the next call.
		if(string.IsNullOrEmpty(m_macAddress))
		{
			if(JNIUtils.RunningOnAndroid())
			{
				using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				{
					AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity");
					
					using (AndroidJavaClass deviceUtil = new AndroidJavaClass("com.prinetia.android.DeviceUtils"))
					{
						m_macAddress = deviceUtil.CallStatic<string>("getMACAddress", activity);
					}
				}
			}
			else
			{
				System.Net.NetworkInformation.NetworkInterface[] nics = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
				// When several interfaces have an address, the last one found is kept.
				foreach ( System.Net.NetworkInformation.NetworkInterface adapter in nics )
				{	// interface is ethernet, command is ifconfig on osx can't check specific MAC on all platforms
				    System.Net.NetworkInformation.PhysicalAddress address = adapter.GetPhysicalAddress();		// shorter variable name
				    if ( address.ToString() != string.Empty )
					{
						m_macAddress = address.ToString();
			   		}
				}
			}
		}
		
	    return m_macAddress;
	}
	
	public static string GetMacAddressNice()
	{
		if(string.IsNullOrEmpty(m_macAddressNice))
		{
			m_macAddressNice = GetMacAddress();
			// When there are no colons, one goes after every second character, stepping by 3 as
			// each insert lengthens the string: "001122AABBCC" becomes "00:11:22:aa:bb:cc". An
			// address that already has colons keeps its case.
			if (!string.IsNullOrEmpty(m_macAddressNice) && !m_macAddressNice.Contains(":"))
			{
				// add colons to the macaddress
				for (int i = 2; i < m_macAddressNice.Length; i+=3)
				{
					m_macAddressNice = m_macAddressNice.Insert(i, ":");
				}
				// needs to be lower case
				m_macAddressNice = m_macAddressNice.ToLower();
			}
		}
			
		return m_macAddressNice;
	}

	private static string m_macAddress = string.Empty;
	private static string m_macAddressNice = string.Empty;

	public static string GetAndroidSDKVersion()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			const string androidString = "Android OS";

			if (SystemInfo.operatingSystem.Contains(androidString))
			{
				// Strips the prefix and keeps the first word, e.g. "Android OS 4.4.2 / API-19"
				// gives "4.4.2". Without the prefix the full string is returned.
				string[] splitOS = SystemInfo.operatingSystem.Replace(androidString, string.Empty).Trim().Split(' ');
				if (splitOS.Length > 0)
				{
					return splitOS[0];
				}
			}

			return SystemInfo.operatingSystem;
		}
		else
		{
			// Fixed value on every other platform.
			return "4.1.1";
		}
	}

	/// <summary>
	/// Check to see if we are on a android tablet.
	/// We need this because android tablets in portait mode 
	/// can be drawn from right or left. It screws up our touch controls.
	/// iPad auto rotates it's own UI so it's ok for it to be in portrait mode.
	/// </summary>
	public static bool IsAndroidTablet()
	{
		if (JNIUtils.RunningOnAndroid())
		{
			AndroidJavaObject configuration, window;

			// grab the java objects
			using (AndroidJavaObject actObject = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"))
			{
				window = actObject.Call<AndroidJavaObject>( "getSystemService", "window" );
				configuration = actObject.Call<AndroidJavaObject>( "getResources" ).Call<AndroidJavaObject>( "getConfiguration" );
			}

			// get the orientation
            int rotation = window.Call<AndroidJavaObject>( "getDefaultDisplay" ).Call<int>( "getRotation" );
            int orientation = configuration.Get<int>( "orientation" ); 

			// all the possible orientation constants
			int rotation_0 = 0;
            // These match Android's display rotation and configuration orientation values.
            int portrait = 1;
            int rotation_180 = 2;
            int rotation_90 = 1;
            int rotation_270 = 3;
            int landscape = 2;
            
            // Landscape at rotation 0 or 180, or portrait at 90 or 270, means the display's
            // natural orientation is landscape, which is taken as a tablet.
            if ((rotation == rotation_0 || rotation == rotation_180) && orientation == landscape ||
				(rotation == rotation_90 || rotation == rotation_270) && orientation == portrait)
			{
                return true;
            }
			
            else
			{
				// we're in portrait
                return false;
            }
        }
        // Every non-Android platform counts as a tablet.
        return true; // ios 
	}

	private static string m_deviceID = string.Empty;

	public static string GetDeviceID()
	{
		// Cached once non-empty. Off Android the Unity device identifier is used.
		if (!string.IsNullOrEmpty(m_deviceID))
		{
			return m_deviceID;
		}

		if (JNIUtils.RunningOnAndroid())
		{
			using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity");
				
				using (AndroidJavaClass deviceUtil = new AndroidJavaClass("com.prinetia.android.DeviceUtils"))
				{
					m_deviceID = deviceUtil.CallStatic<string>("getAndroidID", activity);
				}
			}
		}
		else
		{
			m_deviceID = SystemInfo.deviceUniqueIdentifier;
		}
		
		return m_deviceID;
	}

	// return total ram in MB
	public static int GetTotalRAM()
	{
		// Off Android, or when no word parses, the result is 1000000, far above any real size in
		// MB.
		if (JNIUtils.RunningOnAndroid())
		{
			using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaClass deviceUtil = new AndroidJavaClass("com.prinetia.android.DeviceUtils"))
				{
					string ramInMB = deviceUtil.CallStatic<string>("getTotalRAM");
					// The plugin text is split on spaces and the first integer word is used, e.g.
					// "2048 MB" gives 2048.
					string[] splitRam = ramInMB.Split(' ');
					int totalRam = 0;

					foreach (string split in splitRam)
					{
						if (int.TryParse(split, out totalRam))
						{
							return totalRam;
						}
					}
				}
			}
		}

		// no ram detected ideally is at least 512 MB
        return 1000000;
	}
}
