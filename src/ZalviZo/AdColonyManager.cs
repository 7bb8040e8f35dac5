/*
 * Adapts the AdColony SDK to the AdProvider base as a source of incentivised video only;
 * interstitials are reported as unavailable, and showing one does nothing. Start waits for
 * AppConfiguration, reads the app key and a comma-separated zone list through the configured keys,
 * configures the SDK and hooks its reward callback. Zone indexes from the base class select
 * entries in that list, and each reward result is forwarded to IncentivisedCallback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ZalviZo
{

	public class AdColonyManager : AdProvider
	{			
		[SerializeField] string m_adColonyConfigKey_appKey_iOS;
		[SerializeField] string m_adColonyConfigKey_appKey_android;
		[SerializeField] string m_adColonyConfigKey_adZones_iOS;
		[SerializeField] string m_adColonyConfigKey_adZones_android;
						
		bool m_isSetUp = false;

		string[] m_adZones;
				
		public override bool AllowsIncentivised()
		{
			return true;
		}
		
		public override bool AllowsInterstitials()
		{
			return false;
		}
		
		public override bool IsInterstitialReady(int zoneIndex)
		{
			return false;
		}
		
		protected override void DoShowInterstitial(int zoneIndex)
		{

		}

		IEnumerator Start()
		{			
			// Waits one frame at a time, because the configuration values below are read from
			// AppConfiguration.
			while(!Singleton<AppConfiguration>.Instance.Initialised)
			{
				yield return null;
			}
			
			// Only the android key fields are checked and read, on every platform; if either is
			// empty, the provider stays disabled and m_isSetUp stays false.
			if (string.IsNullOrEmpty(m_adColonyConfigKey_appKey_android) || string.IsNullOrEmpty(m_adColonyConfigKey_adZones_android))
			{
				DebugLog.LogWarning("AdColony disabled on platform");
				yield break;
			}
			
			string appKey = Singleton<AppConfiguration>.Instance.GetConfigurationString(m_adColonyConfigKey_appKey_android);
			string adZonesString = Singleton<AppConfiguration>.Instance.GetConfigurationString(m_adColonyConfigKey_adZones_android);
	
			DebugLog.Log("[AdColonyManager] Configure Version : " + Singleton<VersionNumber>.Instance.GetVersionString());
			DebugLog.Log("[AdColonyManager] Configure Application Key : " + appKey);
			DebugLog.Log("[AdColonyManager] Configure AdZones : " + adZonesString);
			
			// For example, "zoneA,zoneB" gives two zones at indexes 0 and 1; spaces around the
			// commas are kept.
			m_adZones = adZonesString.Split(',');
			
			AdColony.Configure(Singleton<VersionNumber>.Instance.GetVersionString(), appKey, m_adZones);
			AdColony.OnV4VCResult = HandleIncentivisedVideoResult;
			
			m_isSetUp = true;
		}
		
		public override bool IsIncentivisedReady(int zoneIndex)
		{
			// Reports false before setup finishes and for any index past the end of the zone list.
			if (m_isSetUp && zoneIndex < m_adZones.Length)
			{
				bool availableResult = AdColony.IsV4VCAvailable(m_adZones[zoneIndex]);
				DebugLog.Log("[AdColonyManager] V4VC available == " + availableResult);
								
				return availableResult;
			}
			else
			{
				DebugLog.Log("[AdColonyManager] V4VC not available : not set up!");
				
				return false;
			}
		}
		
		protected override void DoShowIncentivised(int zoneIndex)
		{
			DebugLog.Log("[AdColonyManager] DoShowIncentivised");

			// true = show prepopup. false = don't
			AdColony.ShowV4VC(false, m_adZones[zoneIndex]);
		}

		/// <summary>
		/// AdColony calls this through OnV4VCResult; success, reward name and amount are passed on
		/// unchanged.
		/// </summary>
		void HandleIncentivisedVideoResult(bool success, string name, int amount)
		{
			DebugLog.Log("[AdColonyManager] HandleIncentivisedVideoResult success == " + success);
			IncentivisedCallback(success, name, amount);
		}
	}
}
