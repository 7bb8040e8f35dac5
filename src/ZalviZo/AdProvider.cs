using System;
using UnityEngine;

namespace ZalviZo
{
	// An ad network. By default it offers nothing; each network overrides what it supports.
	public abstract class AdProvider : MonoBehaviour
	{
		Action<bool> m_incentivisedCallback;

		public virtual bool AllowsIncentivised()
		{
			return false;
		}

		public virtual bool AllowsInterstitials()
		{
			return false;
		}

		public virtual bool IsInterstitialReady(int zoneIndex)
		{
			return false;
		}

		public virtual bool IsIncentivisedReady(int zoneIndex)
		{
			return false;
		}

		protected virtual void DoShowInterstitial(int zoneIndex)
		{
		}

		protected virtual void DoShowIncentivised(int zoneIndex)
		{
		}

		// The callback hears whether the video was watched to the end.
		public void ShowIncentivised(int zoneIndex, Action<bool> callback)
		{
			m_incentivisedCallback = callback;
			DoShowIncentivised(zoneIndex);
		}

		protected void IncentivisedCallback(bool success, string name, int amount)
		{
			DebugLog.Log("[AdProvider] Incentivised result " + success + " : " + name + " x" + amount);

			Action<bool> callback = m_incentivisedCallback;
			m_incentivisedCallback = null;
			if(callback != null)
			{
				callback(success);
			}
		}
	}
}
