/*
 * Gives a whole-day counter and the seconds left until the next midnight, both taken from UTC
 * time.
 */
using System;
using UnityEngine;


namespace ZalviZo
{
	public static class DateHelpers
	{
		public static int GetDayAsInt()
		{
			// Whole days since DateTime.MinValue; the value goes up by one at each UTC midnight.
			return (DateTime.UtcNow - DateTime.MinValue).Days;
		}

		public static double GetSecondsUntilNextDay()
		{
			TimeSpan timeTillNewDay = TimeSpan.FromDays(1.0f) - DateTime.UtcNow.TimeOfDay;
			return timeTillNewDay.TotalSeconds;
		}
	}
}
