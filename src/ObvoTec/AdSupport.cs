namespace ObvoTec
{
	// Owns the interstitial and banner managers. They exist from the start, so Interstitial can be
	// asked for before the configuration has arrived; Initialize hands each its configuration.
	public static class AdSupport
	{
		private static InterstitialManager s_interstitial = new InterstitialManager();
		private static BannerManager s_banner = new BannerManager();

		public static InterstitialManager Interstitial
		{
			get { return s_interstitial; }
		}

		public static void Initialize(AdConfiguration configuration)
		{
			Log("Initialize");
			s_interstitial.Initialize(configuration.interstitials);
			s_banner.Initialize(configuration.banners);
		}

		public static void Log(string message)
		{
			DebugLog.Log("[AdSupport] " + message);
		}
	}
}
