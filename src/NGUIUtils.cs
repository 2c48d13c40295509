using System;
using System.Globalization;

// Number and date text for labels.
public static class NGUIUtils
{
	// Thousands grouped with commas: 1234567 gives "1,234,567".
	public static string GetNiceNumber(int number)
	{
		return number.ToString("#,0", CultureInfo.InvariantCulture);
	}

	// English ordinal suffix: 1 "st", 2 "nd", 3 "rd", 11 to 13 and the rest "th".
	public static string GetSuffixForNumber(int number)
	{
		int lastTwo = Math.Abs(number) % 100;
		if (lastTwo >= 11 && lastTwo <= 13)
		{
			return "th";
		}
		switch (lastTwo % 10)
		{
		case 1:
			return "st";
		case 2:
			return "nd";
		case 3:
			return "rd";
		default:
			return "th";
		}
	}

	// Seconds since 1970 (UTC) as the player's local date and time, e.g. "05 Mar 2014 14:07".
	public static string GetNiceDateTime(int unixSeconds)
	{
		DateTime time = DateTimeOffset.FromUnixTimeSeconds(unixSeconds).LocalDateTime;
		return time.ToString("dd MMM yyyy HH:mm", CultureInfo.InvariantCulture);
	}
}
