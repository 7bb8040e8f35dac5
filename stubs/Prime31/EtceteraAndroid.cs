// Stands in for Prime31's Etcetera plugin for Android: local notifications by id, and the native share sheet.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class EtceteraAndroid
	{
		public static readonly List<string> Told = new List<string>();
		public static readonly Dictionary<int, AndroidNotificationConfiguration> Scheduled = new Dictionary<int, AndroidNotificationConfiguration>();
		static int s_lastId;

		public static int scheduleNotification(AndroidNotificationConfiguration config)
		{
			int id = ++s_lastId;
			Scheduled[id] = config;
			Tell("scheduleNotification " + id + " in " + config.secondsFromNow + " s: " + config.title + " / " + config.subtitle);
			return id;
		}

		public static void cancelNotification(int notificationId)
		{
			Tell("cancelNotification " + notificationId + (Scheduled.Remove(notificationId) ? "" : " (none pending)"));
		}

		public static void shareImageWithNativeShareIntent(string pathToImage, string caption)
		{
			Tell("shareImageWithNativeShareIntent " + pathToImage + ": " + caption);
		}

		static void Tell(string what)
		{
			Told.Add(what);
			Debug.Log("[EtceteraAndroid] " + what);
		}
	}

	public class AndroidNotificationConfiguration
	{
		public long secondsFromNow;
		public string title;
		public string subtitle;
		public string tickerText;

		public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
		{
			this.secondsFromNow = secondsFromNow;
			this.title = title;
			this.subtitle = subtitle;
			this.tickerText = tickerText;
		}
	}
}
