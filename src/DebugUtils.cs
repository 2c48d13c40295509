/*
 * Formats numbers and vectors to three decimal places for logs, and offers log methods that are
 * gated on fixed flags.
 */
using UnityEngine;
using System.Diagnostics;

public class DebugUtils
{
    public static string Print(float f)
    {
        // Rounds to three decimals using the current culture, so 1.23456 becomes "1.235" and 2
        // becomes "2.000".
        return string.Format("{0:0.000}", f);
    }

    public static string Print(double f)
    {
        return string.Format("{0:0.000}", f);
    }

	public static string Print( Vector2 v2 )
	{
		return string.Format("{0:0.000}, {1:0.000}", v2.x, v2.y);
	}

	public static string Print( Vector3 v3 )
	{
		return string.Format("{0:0.000}, {1:0.000}, {2:0.000}", v3.x, v3.y, v3.z);
	}

    /// <summary>
    /// Logs only when its flag is true. Every Is property below returns false, so none of these
    /// four log methods writes anything as the code stands.
    /// </summary>
    public static void LogKim(string msg)
    {
        if (IsKim)
        {
            UnityEngine.Debug.Log(msg);
        }
    }

    public static void LogDan(string msg)
    {
        if (IsDan)
        {
            UnityEngine.Debug.Log(msg);
        }
    }

    public static void LogAndy(string msg)
    {
        if (IsAndy)
        {
            UnityEngine.Debug.Log(msg);
        }
    }

    public static void LogArt(string msg)
    {
        // Logs if any one of its three flags is true.
        if (IsSteve || IsStu || IsTerry)
        {
            UnityEngine.Debug.Log(msg);
        }
    }

    public static bool IsKim
    {
        get { return false; }
    }
    public static bool IsAndy
    {
        get { return false; }
    }

    public static bool IsDan
    {
        get { return false; }
    }

    public static bool IsSteve
    {
        get { return false; }
    }

    public static bool IsStu
    {
        get { return false; }
    }

    public static bool IsTerry
    {
        get { return false; }
    }
}
