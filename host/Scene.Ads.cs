// The ads: the rewarded-video network AdManager asks, and the popup offering a video once the coin shop closes.
using UnityEngine;
using ZalviZo;

namespace Host
{
	public partial class Scene
	{
		// AdColony, configured from the AppConfig values its key-name fields point at, is AdManager's one provider.
		// Interstitials need no object: AdSupport gets its configuration from GameData.
		private static void BuildAds(GameObject go)
		{
			AdColonyManager adColony = go.Add<AdColonyManager>(("m_adColonyConfigKey_appKey_android", "ADCOLONY_APP_KEY_ANDROID"),
				("m_adColonyConfigKey_adZones_android", "ADCOLONY_ZONES_ANDROID"));
			go.Add<AdManager>(("m_adProviders", new AdProvider[] { adColony }));
		}

		// What the coin shop shows on closing while a rewarded video is available.
		private static GameObject VideoOfferPopupPrefab()
		{
			return MessagePopupPrefab("VideoOfferPopup", "WATCH A VIDEO FOR FREE COINS?");
		}
	}
}
