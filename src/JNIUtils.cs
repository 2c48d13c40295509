/*
 * Reports whether the code runs on Android with the Java bridge able to resolve android.os.Build;
 * the class handle is created once and cached.
 */
using UnityEngine;

public class JNIUtils 
{
	static AndroidJavaClass m_detectAndroidJNI = null;

	public static bool RunningOnAndroid()
	{
		if(Application.platform != RuntimePlatform.Android)
			return false;
		
    	if(m_detectAndroidJNI == null)
     		m_detectAndroidJNI = new AndroidJavaClass("android.os.Build");
        
		return m_detectAndroidJNI.GetRawClass () != System.IntPtr.Zero;
	}
}
