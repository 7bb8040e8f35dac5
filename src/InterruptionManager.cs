/*
 * Queues optional popups ("interruptions") and shows them in one pass when the game reaches a
 * natural pause. Each callback decides whether it actually showed something. A pass can stop early
 * at a configured limit or at an interruption that ends the pass. An interruption can also be tied
 * to a timer, and its last-shown time is kept in save data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZalviZo;
using System;

public class InterruptionManager : Singleton<InterruptionManager>
{
	private class Interruption
	{
		public Func<bool> m_actionCallback;
		public int m_orderInfo;
		public bool m_endInterruptions;
		public string m_timerReference;
		public int m_waitTimeMinutes;
	}

	private List<Interruption> m_allInterruptions = new List<Interruption>();

	/// <summary>
	/// Sorts in ascending order after each add: orders 5 and 2 run 2 first. List.Sort is not
	/// stable, so equal orders have no guaranteed order.
	/// </summary>
	public void RegisterInterruption(Func<bool> callback, int orderingInfo, bool shouldSkipOtherInterruptions = false, string timerReference = null, int waitTimeMinutes = 0)
	{
		Interruption interruption = new Interruption();
		interruption.m_actionCallback = callback;
		interruption.m_orderInfo = orderingInfo;
		interruption.m_endInterruptions = shouldSkipOtherInterruptions;
		interruption.m_timerReference = timerReference;
		interruption.m_waitTimeMinutes = waitTimeMinutes;
		m_allInterruptions.Add(interruption);

		m_allInterruptions.Sort((Interruption a, Interruption b)=> {
			return a.m_orderInfo - b.m_orderInfo;
		});
	}
	
	/// <summary>
	/// Timer checks read save data, so the pass only starts once save data is loaded.
	/// </summary>
	public void DoInterruptions()
	{
		if(Singleton<SaveDataManager>.Instance.IsLoaded())
		{
			StartCoroutine(DoInterruptionsCo());
		}
	}

	private IEnumerator DoInterruptionsCo()
	{
		int interruptionsShown = 0;
		// A missing or zero MAX_INTERRUPTIONS setting means there is no limit.
		int maxInterruptions = Singleton<AppConfiguration>.Instance.GetConfigurationInteger("MAX_INTERRUPTIONS") ?? 0;

		foreach(Interruption i in m_allInterruptions)
		{
			bool shouldShow = true;
			if(!string.IsNullOrEmpty(i.m_timerReference))
			{
				DateTime lastShownTime = Singleton<SaveDataManager>.Instance.GetSaveDataModel().GetTimeOfEvent(i.m_timerReference);
				TimeSpan timeSince = DateTime.UtcNow - lastShownTime;
				// With a 60-minute wait, an interruption last shown 45 minutes ago is skipped.
				if(timeSince.TotalMinutes < i.m_waitTimeMinutes)
				{
					shouldShow = false;
				}
			}

			if(shouldShow)
			{
				// Each interruption waits one frame at a time until no popup is showing.
				while(Singleton<UIPopupManager>.Instance.IsCurrentlyShowingPopup)
				{
					yield return null;
				}

				bool didShow = i.m_actionCallback();
				if(didShow)
				{
					interruptionsShown++;

					// The timer restarts only when something was actually shown.
					if(!string.IsNullOrEmpty(i.m_timerReference))
					{
						Singleton<SaveDataManager>.Instance.GetSaveDataModel().SetTimeOfEvent(i.m_timerReference, DateTime.UtcNow);
						Singleton<SaveDataManager>.Instance.Save();
					}

					// The check runs after the count is raised, so with a limit of 2 the pass stops
					// once two popups have shown.
					if(interruptionsShown >= maxInterruptions && maxInterruptions != 0)
					{
						break;
					}

					if(i.m_endInterruptions)
					{
						break;
					}
				}
			}
		}
	}
}
