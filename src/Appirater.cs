/*
 * Starts an Android rating-prompt plugin once, passing it the current activity and localized
 * title, message and button texts. It runs only after SetGoodTimeForInit(true) has been called,
 * and then only when CheckForInit is called.
 */
using UnityEngine;

	public class Appirater
	{
		public static void SetGoodTimeForInit(bool goodTime)
		{
			m_goodTimeForInit = goodTime;
		}

		public static void CheckForInit()
		{
			if(m_initialised == false && m_goodTimeForInit == true)
			{
				if(JNIUtils.RunningOnAndroid())
				{
					AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
					AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");

					const string nameOfClassToFind = "com.shortround.android.Appirater";
					AndroidJavaClass pluginClass = new AndroidJavaClass(nameOfClassToFind);
					if (pluginClass != null)
					{	
						const string nameOfFunctionToCall = "appLaunched";
						pluginClass.CallStatic(nameOfFunctionToCall, activity, Localization.Get("TEXT_Appirater_Title"),Localization.Get("TEXT_Appirater_Message"),Localization.Get("TEXT_Appirater_Title"),Localization.Get("TEXT_Appirater_Later"),Localization.Get("TEXT_Appirater_Cancel"));
					}
					
					else
					{
						Debug.LogError ("Appirater Plugin not found");
						// Returning here leaves m_initialised false, so a later CheckForInit call
						// tries the lookup again.
						return;
					}
				
				}

				// On other platforms nothing is called, but the flag is still set, so later checks
				// do nothing.
				m_initialised = true;
			}	
		}

		private static bool m_initialised = false;
		private static bool m_goodTimeForInit = false;

	}
