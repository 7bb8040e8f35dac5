/*
 * Raises events when the app resumes after a pause long enough to count as a new session, or on a
 * later UTC day. Each pause stores the current UTC tick count in player prefs, and each resume
 * that follows a pause compares that stamp with now. Pause events are ignored until Start has
 * waited for game data and read the minimum gap from configuration.
 */
using UnityEngine;

using System.Collections;
using ZalviZo;
using System;

public class NewSessionDetector : Singleton< NewSessionDetector > 
{
	int m_minimumTimeBetweenNewSessionsInSeconds = 0;
	bool m_initialised = false;
	bool m_wasPreviouslyPaused = false;

	static string s_lastSessionEndedKey = "LastSessionEnded";

	public event System.Action OnNewSessionStart;
	public event System.Action OnNewDaySessionStart;

	IEnumerator Start()
	{
		while(!GameData.Instance.IsLoaded())
		{
			yield return false;
		}

		m_minimumTimeBetweenNewSessionsInSeconds = Singleton<AppConfiguration>.Instance.GetConfigurationInteger("MIN_SECONDS_BETWEEN_SESSIONS").Value;
		m_initialised = true;
	}

	void OnApplicationPause(bool paused)
	{
		if(m_initialised)
		{
			if(paused)
			{
				HandleEndSession();
			}
			else
			{
				if(m_wasPreviouslyPaused)
					CheckIfNewSessionStarted();
			}
		}

		// Updated even before initialisation, so only a resume that follows a recorded pause
		// triggers the check.
		m_wasPreviouslyPaused = paused;
	}

	void HandleEndSession()
	{
		PlayerPrefsWrapper.SetString(s_lastSessionEndedKey, DateTime.UtcNow.Ticks.ToString()  );
	}

	void CheckIfNewSessionStarted()
	{ 
		//if this is not the first time they've ever played (e.g. they have ended a previous session)
		if(PlayerPrefsWrapper.HasKey(s_lastSessionEndedKey) && !string.IsNullOrEmpty(PlayerPrefsWrapper.GetString(s_lastSessionEndedKey)))
		{
			// Example: with a minimum of 1800 s, a 3600 s gap raises OnNewSessionStart, while a 60
			// s gap across UTC midnight raises only OnNewDaySessionStart.
			DateTime previousSessionEndTime = new DateTime( Convert.ToInt64(PlayerPrefsWrapper.GetString(s_lastSessionEndedKey)) );
			TimeSpan timeBetweenSessions = (DateTime.UtcNow - previousSessionEndTime);

			//if we want to alert if a session began
			if(timeBetweenSessions.TotalSeconds > m_minimumTimeBetweenNewSessionsInSeconds)
			{
				HandleNewSessionStarted();
			}

			//if we want to alert if the day rolled over
			if(DateTime.UtcNow.Date > previousSessionEndTime.Date)
			{
				if(OnNewDaySessionStart != null)
				{
					OnNewDaySessionStart();
				}
			}
		}
		else
		{
			// No stored end time means no earlier pause was recorded, so this counts as a new
			// session.
			HandleNewSessionStarted();
		}
	}

	void HandleNewSessionStarted()
	{
		if(OnNewSessionStart != null)
		{
			OnNewSessionStart();
		}
	}
}
