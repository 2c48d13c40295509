/*
 * Reports whether the running build failed Unity's genuine check, and does so only on Android;
 * every other platform reports false.
 */
using UnityEngine;

public class AntiPiracy
{
	private enum ePirateState
	{
		P_UNKNOWN,
		P_PIRATE,
		P_GENUINE
	};
	
	/// <summary>
	/// Cached verdict. Once it leaves P_UNKNOWN, the Android check is never repeated for the rest
	/// of the session.
	/// </summary>
	private static ePirateState m_pirateState = ePirateState.P_UNKNOWN;

	public static bool IsPirateCopy()
	{
		if (Application.platform == RuntimePlatform.Android)
			return IsPirateCopyAndroid();

		return false;
	}

	private static bool IsPirateCopyAndroid()
	{
		if (m_pirateState == ePirateState.P_UNKNOWN)
		{
			if (Application.genuineCheckAvailable)
			{
				if (Application.genuine == false)
				{
					m_pirateState = ePirateState.P_PIRATE;
				}
				else
				{
					m_pirateState = ePirateState.P_GENUINE;
				}
			}
			else
			{
				// if the check isn't available, assume the copy is genuine
				m_pirateState = ePirateState.P_GENUINE;
			}
		}

		return (m_pirateState == ePirateState.P_PIRATE);
	}
}
