// Stands in for the AdColony ads plugin: configured zones have a rewarded video available; a show reports its result.
using System.Collections.Generic;
using StandIns;
using UnityEngine;

// A rewarded video is watched to the end a frame after the show; the reward is named after its zone, one unit.
public static class AdColony
{
	public delegate void V4VCResultDelegate(bool success, string name, int amount);

	public static readonly List<string> Told = new List<string>();
	public static V4VCResultDelegate OnV4VCResult;
	static readonly HashSet<string> s_zones = new HashSet<string>();

	public static void Configure(string appVersion, string appId, params string[] zoneIds)
	{
		s_zones.UnionWith(zoneIds);
		Tell("Configure " + appId + " version " + appVersion + " zones " + string.Join(",", zoneIds));
	}

	public static bool IsV4VCAvailable(string zoneId) => s_zones.Contains(zoneId);

	public static bool ShowV4VC(bool popup, string zoneId)
	{
		if (!s_zones.Contains(zoneId))
		{
			Tell("ShowV4VC " + zoneId + ": not configured");
			return false;
		}
		Tell("ShowV4VC " + zoneId);
		Later.Run(() =>
		{
			Tell("V4VC watched " + zoneId);
			OnV4VCResult?.Invoke(true, zoneId, 1);
		});
		return true;
	}

	static void Tell(string what)
	{
		Told.Add(what);
		Debug.Log("[AdColony] " + what);
	}
}
