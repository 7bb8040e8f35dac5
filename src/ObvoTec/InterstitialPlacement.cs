/*
 * An ad placement that tracks whether its MoPub interstitial ad unit is loaded. The ready flag is
 * kept in a static dictionary keyed by ad unit id, so placements that share an id share the flag,
 * and an id with no entry reads as not ready. SetupEventListeners subscribes the instance to every
 * MoPub interstitial event, and each handler acts only for its own ad unit. A load marks it ready,
 * while a failure, show, dismissal or expiry clears it. RemoveEventListeners must be called to
 * remove these subscriptions.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace ObvoTec {
  [Serializable]
  public class InterstitialPlacement : AdPlacement {
    // Track if this adUnitId is loaded or not, we assume false if it doesn't exist
    private static IDictionary<string, bool> adUnitLoaded = new Dictionary<string, bool>();

    /// <summary>
    /// Calling this twice subscribes twice; the handlers only set the same flag.
    /// </summary>
    public void SetupEventListeners() {
      AdSupport.Log("SetupEventListeners for interstitial with adUnitId: " + adUnitId);

      MoPubManager.onInterstitialLoadedEvent += OnInterstitialLoaded;
      MoPubManager.onInterstitialFailedEvent += OnInterstitialFailed;
      MoPubManager.onInterstitialShownEvent += OnInterstitialShown;
      MoPubManager.onInterstitialClickedEvent += OnInterstitialClicked;
      MoPubManager.onInterstitialDismissedEvent += OnInterstitialDismissed;
      MoPubManager.onInterstitialExpiredEvent += OnInterstitialExpired;
    }

    public void RemoveEventListeners() {
      AdSupport.Log("RemoveEventListeners for interstitial with adUnitId: " + adUnitId);

      MoPubManager.onInterstitialLoadedEvent -= OnInterstitialLoaded;
      MoPubManager.onInterstitialFailedEvent -= OnInterstitialFailed;
      MoPubManager.onInterstitialShownEvent -= OnInterstitialShown;
      MoPubManager.onInterstitialClickedEvent -= OnInterstitialClicked;
      MoPubManager.onInterstitialDismissedEvent -= OnInterstitialDismissed;
      MoPubManager.onInterstitialExpiredEvent -= OnInterstitialExpired;
    }

    /// <summary>
    /// Requests the ad directly. InterstitialManager makes the same MoPub request itself rather
    /// than calling this method.
    /// </summary>
    public void Load() {
      if (!String.IsNullOrEmpty(adUnitId)) {
        AdSupport.Log("Attempting to load ad with id " + adUnitId);

        MoPub.requestInterstitialAd(adUnitId, string.Empty);
      }
    }

    public void Show() {
      if (!String.IsNullOrEmpty(adUnitId)) {
        AdSupport.Log("Attempting to show ad with id " + adUnitId);

        MoPub.showInterstitialAd(adUnitId);
      }
    }

    /// <summary>
    /// Reads the shared flag for this ad unit id, and is false when the id is empty or has no
    /// entry.
    /// </summary>
    public bool IsReady {
      get {
        bool currentValue = false;
        if (!String.IsNullOrEmpty(adUnitId)) {
          adUnitLoaded.TryGetValue(adUnitId, out currentValue);
        }
        return currentValue;
      }
      // Ignored when the ad unit id is empty.
      set {
        if (!String.IsNullOrEmpty(adUnitId)) {
          adUnitLoaded[adUnitId] = value;
        }
      }
    }

    private bool shouldHandleEventWithAdUnitId(string adUnitId) {
      // Each instance reacts only to the events of its own ad unit.
      return adUnitId == this.adUnitId;
    }

    private void OnInterstitialLoaded(string adUnitId = null) {
      if (shouldHandleEventWithAdUnitId(adUnitId)) {
        AdSupport.Log("Loaded ad with id " + this.adUnitId);
        IsReady = true;
      }
    }

    private void OnInterstitialFailed(string adUnitId = null) {
      if (shouldHandleEventWithAdUnitId(adUnitId)) {
        IsReady = false;
      }
    }

    private void OnInterstitialShown(string adUnitId = null) {
      if (shouldHandleEventWithAdUnitId(adUnitId)) {
        IsReady = false;
      }
    }

    private void OnInterstitialClicked(string adUnitId = null) {

    }

    private void OnInterstitialDismissed(string adUnitId = null) {
      if (shouldHandleEventWithAdUnitId(adUnitId)) {
        IsReady = false;
      }
    }

    private void OnInterstitialExpired(string adUnitId = null) {
      if (shouldHandleEventWithAdUnitId(adUnitId)) {
        IsReady = false;
      }
    }
  }
}
