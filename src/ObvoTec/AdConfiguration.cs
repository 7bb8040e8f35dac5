/*
 * Ad settings in two parts, which AdSupport.Initialize hands to their managers.
 */
using System;

namespace ObvoTec
{
	[Serializable]
	public class AdConfiguration
	{
		public InterstitialsConfiguration interstitials = new InterstitialsConfiguration();
		public BannerConfiguration banners = new BannerConfiguration();
	}
}
