/*
 * Keeps per-interval ad pacing counters and persists them as JSON in PlayerPrefs under
 * "adinterval_" plus the interval id. Create loads the saved state. Tick bumps the tick counters,
 * and Shown resets the tick count, stamps the impression time and keeps a per-day impression
 * count; both save right away. Loading resets the session counter, and also the daily count when
 * the stored count date is not today. An empty id skips all saving and loading, so its counters
 * live only in memory.
 */
using UnityEngine;
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace ObvoTec
{
	public class AdInterval
	{
		string intervalId;
		AdIntervalData intervalData = new AdIntervalData();

		/// <summary>
		/// The id is assigned before Load, so later Tick and Shown calls save under the same key.
		/// </summary>
		public static AdInterval Create(string intervalId)
		{
			AdInterval adInterval = new AdInterval ();
			adInterval.intervalId = intervalId;
			adInterval.Load (intervalId);

			return adInterval;
		}

		public uint TickCount {
			get {
				return intervalData.tickCount;
			}
		}

		public uint SessionTickCount {
			get {
				return intervalData.sessionTickCount;
			}
		}

		public uint TotalTickCount {
			get {
				return intervalData.totalTickCount;
			}
		}

		public uint TodayImpressionCount {
			get {
				return intervalData.todayImpressionCount;
			}
		}

		/// <summary>
		/// Defaults to DateTime.MinValue, so an interval that has never been shown appears to be a
		/// very long time past its last impression.
		/// </summary>
		public DateTime LastImpressionDate {
			get {
				return ParseDate(intervalData.lastImpressionDateString);
			}
		}

		/// <summary>
		/// Each call is written to PlayerPrefs at once.
		/// </summary>
		public void Tick()
		{
			intervalData.tickCount++;
			intervalData.sessionTickCount++;
			intervalData.totalTickCount++;

			Save(intervalId);
		}

		/// <summary>
		/// For example, if the count date is yesterday and todayImpressionCount is 5, the count is
		/// reset to 0 and then becomes 1, and the count date moves to now.
		/// </summary>
		public void Shown()
		{
			intervalData.tickCount = 0;
			// "o" is the round-trip format, written from local time.
			intervalData.lastImpressionDateString = DateTime.Now.ToString ("o");

			DateTime lastImpressionCountDate = ParseDate (intervalData.todayImpressionCountDateString);
			if (lastImpressionCountDate.Date != DateTime.Now.Date)
			{
				AdSupport.Log ("Reset today impression counter for interval " + intervalId);

				intervalData.todayImpressionCountDateString = DateTime.Now.ToString("o");
				intervalData.todayImpressionCount = 0;
			}

			intervalData.todayImpressionCount++;

			Save (intervalId);
		}

		void Save(string intervalId)
		{
			if(string.IsNullOrEmpty(intervalId))
			{
				return;
			}

			string key = "adinterval_" + intervalId;
			string intervalDataJson = JsonConvert.SerializeObject(intervalData);

			PlayerPrefs.SetString (key, intervalDataJson);

			AdSupport.Log ("Saved interval data with key: " + key + " and json: " + intervalDataJson);
		}

		void Load(string intervalId)
		{
			if(string.IsNullOrEmpty(intervalId))
			{
				return;
			}

			string key = "adinterval_" + intervalId;
			string intervalDataJson = PlayerPrefs.GetString(key);

			// With no saved value, fresh data starts with every counter at zero.
			if(string.IsNullOrEmpty(intervalDataJson))
			{
				intervalData = new AdIntervalData();
			}
			else
			{
				intervalData = JsonConvert.DeserializeObject<AdIntervalData>(intervalDataJson);

				AdSupport.Log ("Loaded interval data with key: " + key + " and json: " + intervalDataJson);

				DateTime todayImpressionCountDate = ParseDate(intervalData.todayImpressionCountDateString);

				if(todayImpressionCountDate.Date != DateTime.Now.Date)
				{
					AdSupport.Log ("Reset today impression counter for interval " + intervalId);

					intervalData.todayImpressionCount = 0;
				}

				// The session count starts again at zero on every load, while tickCount and
				// totalTickCount carry over.
				intervalData.sessionTickCount = 0;
			}
		}

		// Dates are written in the round-trip form, which reads back in any culture; text saved
		// before that is read in the current culture.
		static DateTime ParseDate(string dateString)
		{
			DateTime date;
			if (DateTime.TryParseExact(dateString, "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date))
			{
				return date;
			}
			// Throws FormatException if the text is in neither form.
			return DateTime.Parse(dateString);
		}

		/// <summary>
		/// Newtonsoft stores the public fields under their own names, so renaming one drops its
		/// saved value on the next load.
		/// </summary>
		[Serializable]
		private class AdIntervalData
		{
			public uint tickCount;
			public uint sessionTickCount;
			public uint totalTickCount;
			public uint todayImpressionCount;

			public string lastImpressionDateString;
			public string todayImpressionCountDateString;

			public AdIntervalData()
			{
				// MinValue makes a stored record's first date check reset the daily count.
				lastImpressionDateString = DateTime.MinValue.ToString("o");
				todayImpressionCountDateString = DateTime.MinValue.ToString("o");
			}
		}
	}
}
