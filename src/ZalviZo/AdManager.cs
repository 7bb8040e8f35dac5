/*
 * True when any provider both allows incentivised videos and has one ready for the zone.
 */
using UnityEngine;

namespace ZalviZo
{
	public class AdManager : Singleton<AdManager>
	{
		[SerializeField] AdProvider[] m_adProviders;

		public bool GetIsIncentivisedVideoAvailable(int zoneIndex)
		{
			foreach(AdProvider provider in m_adProviders)
			{
				if(provider.AllowsIncentivised() && provider.IsIncentivisedReady(zoneIndex))
				{
					return true;
				}
			}
			return false;
		}
	}
}
