/*
 * Interstitial placements plus the interval limits their intervalId fields name; both lists start
 * empty.
 */
using System;
using System.Collections.Generic;

namespace ObvoTec
{
	[Serializable]
	public class InterstitialsConfiguration
	{
		public List<InterstitialPlacement> placements = new List<InterstitialPlacement>();
		public List<AdIntervalConfiguration> intervals = new List<AdIntervalConfiguration>();
	}
}
