using System;

namespace ObvoTec
{
	// Limits on how often the placements using this interval show: ticks since the last ad, in
	// this session and in total, minutes since the last ad, and ads per day (0 for no cap).
	[Serializable]
	public class AdIntervalConfiguration
	{
		public string id;
		public uint tickDelay;
		public uint sessionTickDelay;
		public uint totalTickDelay;
		public uint timeDelay;
		public uint maxImpressions;
	}
}
