using UnityEngine;

public class Assert
{
	public static void Test(bool comparison, Object context)
	{																										// shortcut where no message is needed	
		Test(comparison, string.Empty, context);															// just return an empty string to the other function

	}
	
	public static void Test(bool comparison, string message = "", Object context = null)
	{
		// Nothing in this class halts the game. A failure is only sent as an "assert" analytics
		// event, with error true from Test and false from Warn and Throw.
		if (!comparison)
		{																									// if the test fails, stop the game and print a message
			Log(true, message, context);
		}
	}

	public static void Throw(string message)
	{
		// log the error that we came in here with
		Log(false, message);	
	}

	public static void Warn(bool comparison, Object context)
	{																										// shortcut where no message is needed	
		Warn(comparison, string.Empty, context);														// just return an empty string to the other function
	}

	public static void Warn(bool comparison, string message = "", Object context = null)
	{
		if(!comparison)
		{																									// if the test fails, stop the game and print a message
			Log(false, message, context);
		}
	}

	private static void Log(bool error, string message, UnityEngine.Object context = null )
	{
		System.Collections.Generic.Dictionary<string,string> debugData = AnalyticsTracker.Instance().GetParamsDictionary();		// so that we don't overwrite the debug msg already in the tracking data

		// Dictionary.Add throws on a key already present, so the returned dictionary must not
		// already hold these four keys.
		debugData.Add("error", error.ToString());
		debugData.Add("message", message == null ? string.Empty : message);
		debugData.Add("context", context == null ? "null" : context.ToString());
		string stackTrace = StackTraceUtility.ExtractStackTrace();
		debugData.Add("stacktrace", stackTrace == null ? "null" : stackTrace);
		AnalyticsTracker.Instance().LogEvent("assert", debugData);
	}
}
