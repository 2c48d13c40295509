using UnityEngine;

/// <summary>
/// This is an unique ID to separate players with the same deviceID when pirating / modding the game.
/// This will be stored in Unity's player prefs in addition to the Android OS's own nvram storage.
/// </summary>
internal class TokenGenerator 
{
    public static string GetToken()
    {
        if(Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaClass tokenGenerator = new AndroidJavaClass("com.obrerel.tanks.TokenGenerator");
            if(null == tokenGenerator)
            {
                Debug.LogError("Plugin not found");
                
                //Get the token from playerprefs if it exists. 
                if(PlayerPrefs.HasKey("postid_token"))
                    return PlayerPrefs.GetString("postid_token");            
                else
                    return ("PLUGIN_ERROR");
            }
            
            string strToken = tokenGenerator.CallStatic<string>("getToken", activity);
            
            // If the plugin returns nothing, a token saved earlier is preferred.
            if(string.IsNullOrEmpty(strToken))
            {
                //Get the token from playerprefs if it exists. 
                if(PlayerPrefs.HasKey("postid_token"))
                    return PlayerPrefs.GetString("postid_token"); 
            }

            // Otherwise the plugin result is saved and returned, even when empty, replacing any
            // earlier saved token.
            PlayerPrefs.SetString("postid_token", strToken);
                        
            return strToken;
        }
        else if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Other platforms get fixed strings, not a per-device token.
            return "iOS";
        }
        else
        {
            return "Editor";
        }
    }
}
