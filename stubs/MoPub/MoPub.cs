// Stands in for the MoPub ads plugin: MoPub's calls, MoPubManager's events, MoPubAdPosition.
using System;
using System.Collections.Generic;
using StandIns;
using UnityEngine;

public enum MoPubAdPosition { BottomCenter }

// Every request fills: an interstitial reports loaded a frame later; showing a loaded one reports shown, then
// dismissed on the frame after; a banner reports loaded at the standard banner height.
public static class MoPub
{
	public static readonly List<string> Told = new List<string>();
	static readonly HashSet<string> s_loaded = new HashSet<string>();
	const float c_bannerHeight = 50f;

	public static void requestInterstitialAd(string adUnitId, string keywords)
	{
		Tell("requestInterstitialAd " + adUnitId);
		Later.Run(() =>
		{
			s_loaded.Add(adUnitId);
			Tell("interstitial loaded " + adUnitId);
			MoPubManager.InterstitialLoaded(adUnitId);
		});
	}

	public static void showInterstitialAd(string adUnitId)
	{
		if (!s_loaded.Remove(adUnitId))
		{
			Tell("showInterstitialAd " + adUnitId + ": not loaded");
			return;
		}
		Tell("showInterstitialAd " + adUnitId);
		Later.Run(() =>
		{
			Tell("interstitial shown " + adUnitId);
			MoPubManager.InterstitialShown(adUnitId);
			Later.Run(() =>
			{
				Tell("interstitial dismissed " + adUnitId);
				MoPubManager.InterstitialDismissed(adUnitId);
			});
		});
	}

	public static void createBanner(string adUnitId, MoPubAdPosition position)
	{
		Tell("createBanner " + adUnitId + " " + position);
		Later.Run(() =>
		{
			Tell("banner loaded " + adUnitId);
			MoPubManager.AdLoaded(c_bannerHeight);
		});
	}

	public static void destroyBanner() => Tell("destroyBanner");
	public static void showBanner(bool shouldShow) => Tell("showBanner " + shouldShow);

	static void Tell(string what)
	{
		Told.Add(what);
		Debug.Log("[MoPub] " + what);
	}
}

public static class MoPubManager
{
	public static event Action<string> onInterstitialLoadedEvent;
	public static event Action<string> onInterstitialFailedEvent;
	public static event Action<string> onInterstitialShownEvent;
	public static event Action<string> onInterstitialClickedEvent;
	public static event Action<string> onInterstitialDismissedEvent;
	public static event Action<string> onInterstitialExpiredEvent;
	public static event Action<float> onAdLoadedEvent;
	public static event Action onAdFailedEvent;
	public static event Action onAdClickedEvent;
	public static event Action onAdExpandedEvent;
	public static event Action onAdCollapsedEvent;

	internal static void InterstitialLoaded(string adUnitId) => onInterstitialLoadedEvent?.Invoke(adUnitId);
	internal static void InterstitialShown(string adUnitId) => onInterstitialShownEvent?.Invoke(adUnitId);
	internal static void InterstitialDismissed(string adUnitId) => onInterstitialDismissedEvent?.Invoke(adUnitId);
	internal static void AdLoaded(float height) => onAdLoadedEvent?.Invoke(height);
}
