using UnityEngine;
using System;

public static class TimeUtils
{
	public static bool IsTimeBetweenTwoTimes( this DateTime timeToCheck, TimeSpan start, TimeSpan end )
	{
		return IsTimeBetweenTwoTimes( timeToCheck.TimeOfDay, start, end );
	}

	//Ripped, refactored, from find me on stack overfllow. Search "how to see if time is between two times"
	public static bool IsTimeBetweenTwoTimes( TimeSpan timeToCheck, TimeSpan start, TimeSpan end )
	{
		// Normal range: both ends inclusive, so 09:00 to 17:00 takes 17:00.
		if ( start < end )
		{
			return start <= timeToCheck && timeToCheck <= end;
		}
		else
		{
			// Range past midnight, such as 22:00 to 06:00: true unless strictly between end and
			// start.
			return !( end < timeToCheck && timeToCheck < start );
		}
	}

    //I mean, _DAYS_ aren't real times, but whatever, go with it!
    public static MoonPhases GetMoonPhaseForDate( DateTime dateToCheck )
    {

        // SE 3 years ago - Source: http://stackoverflow.com/a/10684124

        int moonPhaseInt = GetDayOfLunarCycleForDate( dateToCheck );

        // Day 0, the first day since the new moon, is the New phase.
        MoonPhases outputPhase = MoonPhases.New;

        if ( moonPhaseInt == 0 )
        {
            outputPhase = MoonPhases.New;
        }
        else if ( moonPhaseInt < 6 )
        {
            outputPhase = MoonPhases.WaxingCrescent;
        }
        else if ( moonPhaseInt < 8 )
        {
            outputPhase = MoonPhases.FirstQuarter;
        }
        else if ( moonPhaseInt < 15 )
        {
            outputPhase = MoonPhases.WaxingGibbous;
        }
        else if ( moonPhaseInt < 17 )
        {
            outputPhase = MoonPhases.Full;
        }
        else if ( moonPhaseInt < 23 )
        {
            outputPhase = MoonPhases.WaningGibbous;
        }
        else if ( moonPhaseInt < 24 )
        {
            outputPhase = MoonPhases.LastQuarter;
        }
        else
        {
            outputPhase = MoonPhases.WaningCrescent;
        }

        return outputPhase;
    }

    /// <summary>
    /// Returns a day of the cycle from 0 to 29.
    /// </summary>
    public static int GetDayOfLunarCycleForDate( DateTime dateToCheck )
	{
		// SE 3 years ago - Source: http://stackoverflow.com/a/10684124
		
		//The last time there was a new moon
		DateTime unixStartForMoon = new DateTime( 1970, 1, 7 );
		
		//Lunar month is roughly 2551443.21964444 seconds long. Math lol
		float lunarMonthInSeconds = 2551443.21964444f;
		
		float daysInSeconds = 24f * 3600f;
		
		//Second since the last new moon
		float positionInCurrentLunarMonth = (float)( dateToCheck - unixStartForMoon ).TotalSeconds % lunarMonthInSeconds;
		
		// Whole days since the new moon, so 36 hours in gives 1.
		return (int) Mathf.Floor( positionInCurrentLunarMonth / daysInSeconds );
	}

	/// <summary>
	/// Returns the earlier date, the only non-null one, or null when both are null.
	/// </summary>
	public static DateTime? GetLowestValueOfTwoNullableDateTimes( DateTime? dateTime1, DateTime? dateTime2 )
	{
		DateTime? lowest = null;

		if ( dateTime1 != null && dateTime2 != null )
		{
			lowest = dateTime1 != null && dateTime2 != null && dateTime1.Value < dateTime2.Value 
				? dateTime1 
						: dateTime2;
		}
		else if ( dateTime1 != null)
		{
			lowest = dateTime1;
		}
        else if (dateTime2 != null)
		{
			lowest = dateTime2;
		}

		return lowest;
	}

	public static string[] GetMonthNamesAsArray()
	{
		string[] monthNames = new string[ 12 ];
		
		// The year is only used to build a date; month names come out in the current culture.
		DateTime time = new DateTime( 2015, 1, 1 );
		for ( int i = 0; i < 12; ++i )
		{
			time = new DateTime( 2015, i + 1, 1 );
			monthNames[ i ] = time.ToString( "MMMM" );
		}
		
		return monthNames;
	}

    //Hours cutoff - number of hours under which reverts to format HH:MM:SS
 	public static string GetFormattedTimeStringForOffers( TimeSpan span, int hoursCutOff,  bool includeRemaining)
	{
		// The cutoff can never be under 24 hours, so smaller arguments are raised to 24.
		hoursCutOff = Mathf.Max( hoursCutOff, 24);

		int countedHours = (int)span.TotalHours;
		int countedDays = (int)span.TotalDays;

        // Past the cutoff a whole-day count is shown; anything else falls through to
        // hours:minutes:seconds.
        if ( countedHours > hoursCutOff)
		{
			if ( includeRemaining )
			{
				if ( countedDays > 1)
				{
					return string.Format( ZalviZo.LanguageProvider.Instance.GetNamedTextImmediate( "days_plural" ), countedDays );
				}
				else if ( countedDays > 0)
				{
					return string.Format( ZalviZo.LanguageProvider.Instance.GetNamedTextImmediate( "day_singular" ), countedDays );
				}
			}
			else
			{
				if ( countedDays > 1)
				{
					return string.Format( ZalviZo.LanguageProvider.Instance.GetNamedTextImmediate( "days_plural_no_remaining" ), countedDays );
				}
				else if (countedDays > 0)
				{
					return string.Format( ZalviZo.LanguageProvider.Instance.GetNamedTextImmediate( "day_singular_no_remaining" ), countedDays );
				}
			}
		}

		// Hours are total hours and are not wrapped at 24, so 30h5m2s gives 30:05:02.
		return (int)span.TotalHours + ":" + span.Minutes.ToString( "00" ) + ":" + span.Seconds.ToString( "00" );
	}
}
