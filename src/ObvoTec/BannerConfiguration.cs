/*
 * Banner placements handed to the banner manager; the list starts empty.
 */
using System;
using System.Collections.Generic;

namespace ObvoTec
{
	[Serializable]
	public class BannerConfiguration
	{
		public List<BannerPlacement> placements = new List<BannerPlacement>();
	}
}
