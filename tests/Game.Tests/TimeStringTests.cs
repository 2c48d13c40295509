using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

// Timers across the game show at most two units, largest first.
public class TimeStringTests
{
	[Theory]
	[InlineData(90061, "TEXT_Time_Remaining_Days_Hours")]
	[InlineData(86400 * 2 + 59, "TEXT_Time_Remaining_Days")]
	[InlineData(3600 + 60, "TEXT_Time_Remaining_Hours_Minutes")]
	[InlineData(7200 + 30, "TEXT_Time_Remaining_Hours")]
	[InlineData(61, "TEXT_Time_Remaining_Minutes_Seconds")]
	[InlineData(120, "TEXT_Time_Remaining_Minutes")]
	[InlineData(0, "TEXT_Time_Remaining_Seconds")]
	public void PicksTheFormatForTheLargestUnits(int seconds, string key)
	{
		// With no translations loaded, Localization answers with the key it was asked for.
		Assert.Equal(key, TimeString.FormatSecondsAsTime(seconds));
	}
}
