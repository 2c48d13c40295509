/*
 * Turns a whole number of seconds into a localized remaining-time string that shows at most the
 * two largest units, picking one of seven localization keys. A zero second unit is dropped, and
 * smaller units below it are never shown. For example, 90061 seconds is 1 day 1 hour 1 minute 1
 * second and gives the days-and-hours text with 1 and 1, while 86460 gives days only because its
 * hours are zero.
 */
using UnityEngine;

public class TimeString : MonoBehaviour 
{
	// converts integer seconds into a user-readable string
	public static string FormatSecondsAsTime(int seconds)
	{
		System.TimeSpan t = System.TimeSpan.FromSeconds(seconds);
		
		if(t.Days > 0)
		{
			if(t.Hours > 0)
			{
				return Localization.Get("TEXT_Time_Remaining_Days_Hours", t.Days, t.Hours);
			}
			else
			{
				return Localization.Get("TEXT_Time_Remaining_Days", t.Days);
			}
		}
		else 
		{
			if(t.Hours > 0)
			{
				if(t.Minutes > 0)
				{
					return Localization.Get("TEXT_Time_Remaining_Hours_Minutes", t.Hours, t.Minutes);
				}
				else
				{
					return Localization.Get("TEXT_Time_Remaining_Hours", t.Hours);
				}
			}
			else
			{
				if(t.Minutes > 0)
				{
					if(t.Seconds > 0)
					{
						return Localization.Get("TEXT_Time_Remaining_Minutes_Seconds", t.Minutes, t.Seconds);
					}
					else
					{
						return Localization.Get("TEXT_Time_Remaining_Minutes", t.Minutes);
					}
				}
				else
				{
					// Any input under one minute ends here, so 0 gives the seconds text with 0.
					return Localization.Get("TEXT_Time_Remaining_Seconds", t.Seconds);
				}
			}
		}
	}
}
