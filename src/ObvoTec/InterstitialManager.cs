/*
 * Runs interstitial ads by placement name. Each placement maps to a MoPub ad unit id and may name
 * an interval whose configuration limits how often it can show. Initialize runs once: it stores
 * the placements (each subscribing its own ready-state listeners), the interval configurations and
 * their saved AdInterval state, then hooks the MoPub events and relays them to subscribers as
 * placement names. The show paths check readiness through InterstitialPlacement.IsReady and pacing
 * through IsTimeForInterstitial, which also advances the tick counters. Terminate removes both the
 * manager's and the placements' listeners.
 */
using System.Collections.Generic;
using System;

namespace ObvoTec
{
public class InterstitialManager
{
	private bool initialized = false;

	/// <summary>
	/// Keyed by placement name.
	/// </summary>
	private IDictionary<string, InterstitialPlacement> interstitials = new Dictionary<string, InterstitialPlacement>();
	/// <summary>
	/// Configurations and their counters share the same interval id keys, and both are filled
	/// together in Initialize.
	/// </summary>
	private IDictionary<string, AdIntervalConfiguration> intervalConfigurations = new Dictionary<string, AdIntervalConfiguration>();
	private IDictionary<string, AdInterval> intervals = new Dictionary<string, AdInterval>();

    /// <summary>
    /// Static backing, so subscribers are shared by every manager instance.
    /// </summary>
    private static event Action<string> _OnInterstitialLoaded, _OnInterstitialFailed, _OnInterstitialShown, _OnInterstitialClicked, _OnInterstitialDismissed, _OnInterstitialExpired;

    public event Action<string> OnInterstitialLoaded {
        add {
            _OnInterstitialLoaded += value;
        }
        remove {
            _OnInterstitialLoaded -= value;
        }
    }

    public event Action<string> OnInterstitialFailed {
        add {
            _OnInterstitialFailed += value;
        }
        remove {
            _OnInterstitialFailed -= value;
        }
    }

    public event Action<string> OnInterstitialShown {
        add {
            _OnInterstitialShown += value;
        }
        remove {
            _OnInterstitialShown -= value;
        }
    }

    public event Action<string> OnInterstitialClicked {
        add {
            _OnInterstitialClicked += value;
        }
        remove {
            _OnInterstitialClicked -= value;
        }
    }

    public event Action<string> OnInterstitialDismissed {
        add {
            _OnInterstitialDismissed += value;
        }
        remove {
            _OnInterstitialDismissed -= value;
        }
    }

    public event Action<string> OnInterstitialExpired {
        add {
            _OnInterstitialExpired += value;
        }
        remove {
            _OnInterstitialExpired -= value;
        }
    }

    /// <summary>
    /// MoPub reports an ad unit id. Subscribers receive the matching placement name instead, or
    /// null when no placement uses that id.
    /// </summary>
    private void InterstitialLoaded(string adUnitId = null)
    {
        if (_OnInterstitialLoaded != null) {
            _OnInterstitialLoaded (GetPlacementName(adUnitId));
        }
    }

    private void InterstitialFailed(string adUnitId = null)
    {
        if (_OnInterstitialFailed != null) {
            _OnInterstitialFailed (GetPlacementName(adUnitId));
        }
    }

    private void InterstitialShown(string adUnitId = null)
    {
        if (_OnInterstitialShown != null) {
            _OnInterstitialShown (GetPlacementName(adUnitId));
        }
    }

    private void InterstitialClicked(string adUnitId = null)
    {
        if (_OnInterstitialClicked != null) {
            _OnInterstitialClicked (GetPlacementName(adUnitId));
        }
    }

    private void InterstitialDismissed(string adUnitId = null)
    {
        if (_OnInterstitialDismissed != null) {
            _OnInterstitialDismissed (GetPlacementName(adUnitId));
        }
    }

    private void InterstitialExpired(string adUnitId = null)
    {
        if (_OnInterstitialExpired != null) {
            _OnInterstitialExpired (GetPlacementName(adUnitId));
        }
    }

	public void Initialize(InterstitialsConfiguration configuration)
	{
		if(initialized)
		{
			AdSupport.Log ("Already initialized!");
			return;
		}
		initialized = true;

		foreach(var interstitial in configuration.placements)
		{
			// A placement with an empty name is skipped and gets no listeners.
			if(!String.IsNullOrEmpty(interstitial.name))
			{
				interstitial.SetupEventListeners();
				interstitials[interstitial.name] = interstitial;
			}
		}

		foreach(var adInterval in configuration.intervals)
		{
			if(!String.IsNullOrEmpty(adInterval.id))
			{
				intervalConfigurations[adInterval.id] = adInterval;
				// Create reads the saved counters for this id from PlayerPrefs.
				intervals[adInterval.id] = AdInterval.Create(adInterval.id);
			}
		}

        MoPubManager.onInterstitialLoadedEvent += InterstitialLoaded;
        MoPubManager.onInterstitialFailedEvent += InterstitialFailed;
        MoPubManager.onInterstitialShownEvent += InterstitialShown;
        MoPubManager.onInterstitialClickedEvent += InterstitialClicked;
        MoPubManager.onInterstitialDismissedEvent += InterstitialDismissed;
        MoPubManager.onInterstitialExpiredEvent += InterstitialExpired;
	}

    public void Terminate()
    {
        MoPubManager.onInterstitialLoadedEvent -= InterstitialLoaded;
        MoPubManager.onInterstitialFailedEvent -= InterstitialFailed;
        MoPubManager.onInterstitialShownEvent -= InterstitialShown;
        MoPubManager.onInterstitialClickedEvent -= InterstitialClicked;
        MoPubManager.onInterstitialDismissedEvent -= InterstitialDismissed;
        MoPubManager.onInterstitialExpiredEvent -= InterstitialExpired;

		foreach(string key in interstitials.Keys)
		{
			interstitials[key].RemoveEventListeners();
		}
	}

	public void LoadPlacement(string[] placements)
	{
		foreach(string placement in placements)
		{
			LoadPlacement (placement);
		}
	}

	/// <summary>
	/// Skips placements that are already loaded. An unknown placement makes no request.
	/// </summary>
	public void LoadPlacement(string placement)
	{
		if(IsPlacementReady(placement))
		{
			AdSupport.Log("Interstitial already loaded for placement " + placement);
			return;
		}

		string adUnitId = GetAdUnitId (placement);
		if(adUnitId != null)
		{
			AdSupport.Log("Attempting to load interstitial ad with adUnitId: " + adUnitId);

			MoPub.requestInterstitialAd(adUnitId, string.Empty);
		}
	}

	/// <summary>
	/// Picks the first placement, in array order, that is ready and due. Because &amp;&amp; stops
	/// early, pacing is checked, and the counters ticked, only for ready placements, up to the
	/// first one that passes.
	/// </summary>
	public void ShowPlacement(string[] placements)
	{
		string placementToShow = null;

		foreach(string placement in placements)
		{
			if(IsPlacementReady(placement) && IsTimeForInterstitial(placement))
			{
				placementToShow = placement;
				break;
			}
		}

		if(placementToShow != null)
		{
			ShowPlacement(placementToShow);
		}
	}

	/// <summary>
	/// Shows without checking readiness or pacing. A non-null ad unit id means the placement
	/// exists, so interP is not null. Shown runs before the ad opens, which resets the tick count
	/// and adds a daily impression.
	/// </summary>
	public void ShowPlacement(string placement)
	{
		string adUnitId = GetAdUnitId (placement);

		if(adUnitId != null)
		{
			AdSupport.Log("Attempting to show interstitial ad with adUnitId: " + adUnitId);

			InterstitialPlacement interP = GetPlacement(placement);
			AdInterval interval = GetAdInterval(interP.intervalId);
			if(interval != null)
				interval.Shown();

			MoPub.showInterstitialAd(adUnitId);

			ZalviZo.Singleton<AnalyticsInterface>.Instance.OnShowInterstitial();
		}
	}

	/// <summary>
	/// Returns false for an unknown placement. It returns true, with no tick, when the placement
	/// has no interval configuration. Otherwise all five checks run, so each failing one is logged.
	/// The tick comes after the checks: with tickDelay 3 and TickCount 2 this call fails, TickCount
	/// becomes 3, and the next call passes that check. Pass tick false to check without counting.
	/// </summary>
	public bool IsTimeForInterstitial(string placement, bool tick = true)
	{
		AdSupport.Log ("Check if time to show interstitial for placement " + placement);
		bool retValue = true;
		InterstitialPlacement interP = GetPlacement (placement);
		if(interP == null)
		{
			AdSupport.Log("No interstitial placement found for placement " + placement);
			return false;
		}

		AdIntervalConfiguration interConfig = GetAdIntervalConfiguration (interP.intervalId);
		if(interConfig == null)
		{
			AdSupport.Log("No interval configuration found for placement " + placement);
			// No interval configuration
			return true;
		}

		AdInterval interval = GetAdInterval (interConfig.id);
		// A placement that has never been shown measures from DateTime.MinValue, so the time check
		// passes.
		TimeSpan timeSpanSinceLastImpression = DateTime.Now - interval.LastImpressionDate;

		if(interConfig.tickDelay > interval.TickCount)
		{
			AdSupport.Log ("tickDelay: " + interConfig.tickDelay + " TickCount: " + interval.TickCount);
			retValue = false;
		}

		if (interConfig.sessionTickDelay > interval.SessionTickCount)
		{
			AdSupport.Log ("sessionTickDelay: " + interConfig.sessionTickDelay + " SessionTickCount: " + interval.SessionTickCount);
			retValue = false;
		}

		if (interConfig.totalTickDelay > interval.TotalTickCount)
		{
			AdSupport.Log ("totalTickDelay: " + interConfig.totalTickDelay + " TotalTickCount: " + interval.TotalTickCount);
			retValue = false;
		}

		// timeDelay is in minutes.
		if (interConfig.timeDelay > timeSpanSinceLastImpression.TotalMinutes)
		{
			AdSupport.Log ("timeDelay: " + interConfig.timeDelay + " timeSpanSinceLastImpression: " + timeSpanSinceLastImpression.TotalMinutes);
			retValue = false;
		}

		// maxImpressions of 0 means no daily cap. With a cap of 3 and TodayImpressionCount 3, the
		// placement is blocked.
		if (interConfig.maxImpressions > 0 && interConfig.maxImpressions <= interval.TodayImpressionCount)
		{
			AdSupport.Log ("maxImpressions: " + interConfig.maxImpressions + " TodayImpressionCount: " + interval.TodayImpressionCount);
			retValue = false;
		}

		if(tick)
		{
			interval.Tick ();
		}

		AdSupport.Log ("Check if time for interstitial for placement " + placement + " returning " + retValue);
		return retValue;
	}

	public bool IsPlacementReady(string placement)
	{
		InterstitialPlacement interP = GetPlacement(placement);
		if(interP != null)
		{
			return interP.IsReady;
		}

		return false;
	}

	/// <summary>
	/// Checks readiness only; there is no pacing check and no tick.
	/// </summary>
	public string GetFirstReadyPlacement(string[] placements)
	{
		foreach(string placement in placements)
		{
			if(IsPlacementReady(placement))
			{
				return placement;
			}
		}

		return null;
	}
		
	private InterstitialPlacement GetPlacement(string placement)
	{
		InterstitialPlacement result = null;
		// Guards against a null key, which Dictionary.TryGetValue rejects with an exception.
		if(!String.IsNullOrEmpty(placement))
		{
			interstitials.TryGetValue (placement, out result);
		}

		return result;
	}

	private AdIntervalConfiguration GetAdIntervalConfiguration(string intervalId)
	{
		AdIntervalConfiguration result = null;
		if(!String.IsNullOrEmpty(intervalId))
		{
			intervalConfigurations.TryGetValue (intervalId, out result);
		}

		return result;
	}

	private AdInterval GetAdInterval(string intervalId)
	{
		AdInterval result = null;
		if(!String.IsNullOrEmpty(intervalId))
		{
			intervals.TryGetValue (intervalId, out result);
		}

		return result;
	}

	private string GetAdUnitId(string placement)
	{
		InterstitialPlacement interP = GetPlacement (placement);
		if(interP != null)
		{
			return interP.adUnitId;
		}

		return null;
	}

	/// <summary>
	/// Linear search that returns the first placement with this ad unit id, or null.
	/// </summary>
	private string GetPlacementName(string adUnitId)
	{
		foreach(InterstitialPlacement p in interstitials.Values)
		{
			if(p.adUnitId == adUnitId)
			{
				return p.name;
			}
		}

		return null;
	}
}
}
