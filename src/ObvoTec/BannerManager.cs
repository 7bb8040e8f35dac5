/*
 * Sends banner requests to MoPub by placement name and relays MoPub banner callbacks to
 * subscribers. The public events are backed by static delegates, so subscribers are shared by
 * every BannerManager instance. Initialize runs once: it records the configured placements and
 * subscribes to the MoPub banner events, and Terminate removes those subscriptions. CreateBanner
 * turns a placement name into its ad unit id, while show and destroy act on MoPub's current
 * banner.
 */
using System.Collections.Generic;
using System;

namespace ObvoTec
{
	public class BannerManager
	{
		private bool initialized = false;

		private IList<BannerPlacement> banners = new List<BannerPlacement>();

		/// <summary>
		/// Static, so every instance raises to the same subscriber lists.
		/// </summary>
		private static event Action<float> _OnBannerLoaded;
		private static event Action _OnBannerFailed, _OnBannerClicked, _OnBannerExpanded, _OnBannerCollapsed;

		public event Action<float> OnBannerLoaded {
			add {
				_OnBannerLoaded += value;
			}
			remove {
				_OnBannerLoaded -= value;
			}
		}

		public event Action OnBannerFailed {
			add {
				_OnBannerFailed += value;
			}
			remove {
				_OnBannerFailed -= value;
			}
		}

		public event Action OnBannerClicked {
			add {
				_OnBannerClicked += value;
			}
			remove {
				_OnBannerClicked -= value;
			}
		}

		public event Action OnBannerExpanded {
			add {
				_OnBannerExpanded += value;
			}
			remove {
				_OnBannerExpanded -= value;
			}
		}

		public event Action OnBannerCollapsed
		{
			add{
				_OnBannerCollapsed += value;
			}
			remove{
				_OnBannerCollapsed -= value;
			}
		}

		/// <summary>
		/// Passes on the banner height that MoPub reports.
		/// </summary>
		private void BannerLoaded(float bannerHeight)
		{
			if (_OnBannerLoaded != null) {
				_OnBannerLoaded (bannerHeight);
			}
		}

		private void BannerFailed()
		{
			if (_OnBannerFailed != null) {
				_OnBannerFailed ();
			}
		}

		private void BannerClicked()
		{
			if (_OnBannerClicked != null) {
				_OnBannerClicked ();
			}
		}

		private void BannerCollapsed()
		{
			if (_OnBannerCollapsed != null) {
				_OnBannerCollapsed ();
			}
		}

		private void BannerExpanded()
		{
			if (_OnBannerExpanded != null) {
				_OnBannerExpanded ();
			}
		}

		/// <summary>
		/// Linear search that returns the first placement whose name matches, or null.
		/// </summary>
		private string GetAdUnitId(string placement)
		{
			foreach(BannerPlacement b in banners)
			{
				if(b.name == placement)
				{
					return b.adUnitId;
				}
			}
			return null;
		}

		public void Initialize(BannerConfiguration configuration)
		{
			// The flag is never cleared, so a call after Terminate is also ignored.
			if(initialized)
			{
				AdSupport.Log ("Already initialized!");
				return;
			}
			initialized = true;

			foreach(BannerPlacement bannerPlacement in configuration.placements)
			{
				AddBanner (bannerPlacement);
			}

			MoPubManager.onAdLoadedEvent 			+= BannerLoaded;
			MoPubManager.onAdFailedEvent 			+= BannerFailed;
			MoPubManager.onAdClickedEvent 			+= BannerClicked;
			MoPubManager.onAdExpandedEvent 			+= BannerExpanded;
			MoPubManager.onAdCollapsedEvent 		+= BannerCollapsed;
		}

		public void Terminate()
		{
			MoPubManager.onAdLoadedEvent 			-= BannerLoaded;
			MoPubManager.onAdFailedEvent 			-= BannerFailed;
			MoPubManager.onAdClickedEvent 			-= BannerClicked;
			MoPubManager.onAdExpandedEvent 			-= BannerExpanded;
			MoPubManager.onAdCollapsedEvent 		-= BannerCollapsed;
		}

		public void AddBanner(BannerPlacement banner)
		{
			// Contains skips a placement already in the list.
			if(!banners.Contains(banner))
			{
				banners.Add (banner);
			}
		}

		/// <summary>
		/// An unknown placement does nothing, with no log. Banners are always placed at the bottom
		/// center.
		/// </summary>
		public void CreateBanner(string placement)
		{	
			string adUnitId = GetAdUnitId (placement);
			if(adUnitId != null)
			{
				AdSupport.Log("Attempting to create banner with adUnitId: " + adUnitId);

			    MoPub.createBanner(adUnitId, MoPubAdPosition.BottomCenter);
			}
		}

		/// <summary>
		/// Takes no placement and acts on MoPub's current banner.
		/// </summary>
		public void DestroyBanner()
		{
			AdSupport.Log ("Destroy banner!");

			MoPub.destroyBanner();
		}

		public void ShowBanner(bool shouldShow)
		{
			AdSupport.Log ("Attempting to show banner!");

			MoPub.showBanner(shouldShow);
		}
	}
}
