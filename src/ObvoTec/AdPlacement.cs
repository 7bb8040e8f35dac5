using System;

namespace ObvoTec
{
	// Placements are looked up by name; intervalId names the AdIntervalConfiguration that limits
	// an interstitial placement.
	[Serializable]
	public class AdPlacement
	{
		public string name;
		public string adUnitId;
		public string intervalId;
	}
}
