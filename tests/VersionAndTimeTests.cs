/*
 * Tests check that version numbers pad the minor part to three digits under a comma-decimal
 * culture, that a time between two times includes both ends and wraps past midnight, and that a
 * given date reads as a new moon.
 */
using System;
using System.Globalization;
using System.Threading;
using Xunit;

public class VersionAndTimeTests
{
	[Fact]
	public void VersionNumberPadsMinorSoTenIsAboveNineWhateverTheCulture()
	{
		// The culture is restored in finally so the swapped separators don't leak into later tests
		// on this thread.
		var saved = Thread.CurrentThread.CurrentCulture;
		var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		Thread.CurrentThread.CurrentCulture = comma;
		try
		{
			Assert.Equal("1.023", VersionUtils.GetVersionString(1, 23));
			Assert.Equal(1.023f, VersionUtils.GetVersionFloatingPointNumber(1, 23));
			// Padding makes 1.10 become 1.010, which sorts above 1.009.
			Assert.True(VersionUtils.GetVersionFloatingPointNumber(1, 10) > VersionUtils.GetVersionFloatingPointNumber(1, 9));
			Assert.True(VersionUtils.GetVersionFloatingPointNumber(2, 0) > VersionUtils.GetVersionFloatingPointNumber(1, 999));
		}
		finally
		{
			Thread.CurrentThread.CurrentCulture = saved;
		}
	}

	/// <summary>
	/// Hour 17 with end 17 shows the end is inclusive; the 22-to-6 rows wrap midnight, so hour 5 is
	/// inside and hour 12 is not.
	/// </summary>
	[Theory]
	[InlineData(9, 17, 17, true)]
	[InlineData(9, 17, 8, false)]
	[InlineData(22, 6, 5, true)]
	[InlineData(22, 6, 12, false)]
	public void QuietHoursTakeBothEndsAndMayRunPastMidnight(int start, int end, int hour, bool expected)
	{
		var time = new DateTime(2020, 3, 4, hour, 0, 0);
		Assert.Equal(expected, time.IsTimeBetweenTwoTimes(TimeSpan.FromHours(start), TimeSpan.FromHours(end)));
	}

	[Fact]
	public void TheDayOfANewMoonIsTheNewPhase()
	{
		Assert.Equal(MoonPhases.New, TimeUtils.GetMoonPhaseForDate(new DateTime(1970, 1, 7, 12, 0, 0)));
	}
}
