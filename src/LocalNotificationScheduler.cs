/*
 * Schedules Android local notifications from the game's notification rules and keeps their ids in
 * PlayerPrefs so they can be cancelled later. When the app is paused, OnApplicationPause picks
 * each rule that passes its conditions and whose exclusivity bits are still free, then schedules
 * it through ScheduleNotification. ScheduleNotification moves any time that lands in the
 * configured do-not-disturb window to the window's end. Each new id is appended to the stored JSON
 * list, and when the app resumes every stored id is cancelled and the list is emptied.
 */
using ZalviZo;
using Prime31;
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class LocalNotificationScheduler : Singleton<LocalNotificationScheduler> {

	[SerializeField, ConfigurationKey] private string m_doNotDisturbHourStart;
	[SerializeField, ConfigurationKey] private string m_doNotDisturbHourEnd;


	public void ScheduleNotification(DateTime utcEventCompleteTime, string notificationTitle, string notificationBody) {
		// The UTC delay is added to the local clock so that the do-not-disturb check runs against
		// the device's wall-clock time.
		var delta = utcEventCompleteTime - DateTime.UtcNow;
		var localTime = DateTime.Now+ delta;

		// The window is applied only when both hour keys are configured; the minute keys are read
		// without a presence check.
		if (AppConfiguration.Instance.ContainsConfigurationValue(m_doNotDisturbHourStart) && AppConfiguration.Instance.ContainsConfigurationValue(m_doNotDisturbHourEnd))
		{
			var startTimeSpan = new TimeSpan(AppConfiguration.Instance.GetConfigurationInteger(m_doNotDisturbHourStart).Value , AppConfiguration.Instance.GetConfigurationInteger("NOTIFICATION_DO_NOT_DISTURB_START_MINUTES").Value, 0);
			var endTimeSpan   = new TimeSpan(AppConfiguration.Instance.GetConfigurationInteger(m_doNotDisturbHourEnd).Value   , AppConfiguration.Instance.GetConfigurationInteger("NOTIFICATION_DO_NOT_DISTURB_END_MINUTES").Value  , 0);

			if (localTime.IsTimeBetweenTwoTimes(startTimeSpan,endTimeSpan)) {
				// With a window of 22:00 to 08:00, a time of 23:30 is later than the start, so it
				// moves to 08:00 the next day, while 06:00 moves to 08:00 the same day.
				if (localTime.TimeOfDay > startTimeSpan) {
					localTime = localTime.AddDays(1).Date + endTimeSpan;
					localTime = localTime.Date + endTimeSpan;
				}else{
					localTime = localTime.Date + endTimeSpan;
				}
			}
		}

		DebugLog.Log("Attempting to schedule notification for local time: "+localTime.ToShortDateString()+" "+localTime.ToShortTimeString()+"\n"+notificationTitle+"\n"+notificationBody);

		var localDelta = localTime - DateTime.Now;

		// The delay is rounded down to whole seconds after adding one, so a delta of 90.4 seconds
		// gives 91.
		var notification = new AndroidNotificationConfiguration( (long)(localDelta.TotalSeconds +1), notificationTitle, notificationBody, notificationBody );
		
		int notificationId = EtceteraAndroid.scheduleNotification( notification );

		var androidNotificationIds = GetAndroidPendingNotificationIds ();
		androidNotificationIds.Add (notificationId);
		SetAndroidPendingNotificationIds (androidNotificationIds);
	}

	void OnApplicationPause(bool pause) {

		// On resume, all notifications scheduled by earlier pauses are cancelled, so they never
		// fire while the app is in use.
		if (pause == false) {
			var androidNotificationsIds = GetAndroidPendingNotificationIds();
			foreach (var androidPendingNotification in androidNotificationsIds) {

				EtceteraAndroid.cancelNotification(androidPendingNotification);
			}
			androidNotificationsIds.Clear ();
			SetAndroidPendingNotificationIds(androidNotificationsIds);
			return;
		}

		if(SystemLoader.Instance.IsInitialised() == false ) {
			return;
		}

		var rules = GameData.Instance.LocalNotificationRules;
		if (rules == null) {
			return;
		}

		int exclusivityFlags = 0;
		var notificationsToSchedule = new List<LocalNotificationWithEligibility>();

		foreach (var rule in rules) {
			if (rule.PassesAllConditions () == false) {
				continue;
			}
			// Rules are checked in list order, and an earlier rule claims its mask bits. A rule
			// with mask 1 blocks a later rule with mask 3 because 1 & 3 is not zero. A mask of 0
			// never blocks and is never blocked.
			if ((exclusivityFlags & rule.GetFlags ()) != 0) {
				continue;
			}

			notificationsToSchedule.Add (rule);
			exclusivityFlags |= rule.GetFlags ();
		}

		foreach (var rule in notificationsToSchedule) {
			ScheduleNotification(rule.GetCurrentUtcTimeWithOffset(), rule.GetTitleText(), rule.GetResultingText());
		}
	}


	private static string s_playerPrefsAndroidPendingNotificationsKey = "AndroidPendingNotifications";
	private List<int> GetAndroidPendingNotificationIds() {
		List<int> notificationIds = null;
		if(PlayerPrefs.HasKey(s_playerPrefsAndroidPendingNotificationsKey) == true) {
			var jsonString = PlayerPrefs.GetString(s_playerPrefsAndroidPendingNotificationsKey);
			notificationIds = JsonConvert.DeserializeObject<List<int>>(jsonString);
		}
		// A missing key or JSON that deserializes to null both yield an empty list, so callers can
		// always add to the result.
		if(notificationIds == null) {
			notificationIds = new List<int>();
		}
		return notificationIds;
	}
	private void SetAndroidPendingNotificationIds(List<int> androidNotificationsList) {
		var jsonString = JsonConvert.SerializeObject(androidNotificationsList);
		PlayerPrefs.SetString(s_playerPrefsAndroidPendingNotificationsKey, jsonString);
		PlayerPrefs.Save();
	}
}
