/*
 * Condition that is true when save data records no interstitial, or when the recorded time plus
 * the first int in seconds is already before UTC now.
 */
using UnityEngine;
using System;
using ZalviZo;

[EligibilityConditionStub( "Time passed since last Interstitial" )]
public class ElStub_InterstitialLastShown : EligibilityConditionStub
{
	public ElStub_InterstitialLastShown()
	{
	}

	public override bool StatementIsTrue( EligibilityCondition conditionData )
	{
		DateTime? interstitialLastShownDate = SaveDataManager.Instance.GetSaveDataModel().InterstitialLastShownAt;

		// With 300 seconds and a last show at 12:00 UTC, the condition turns true just after
		// 12:05.
		if( interstitialLastShownDate == null || ( interstitialLastShownDate != null && interstitialLastShownDate.Value.AddSeconds( conditionData.GetInt( 0 ) ) < DateTime.UtcNow ) )
		{
			return true;
		}

		return false;
	}

	public override string[] GetRequiredInts()
	{
		return new string[]{ "Seconds since last shown" };
	}
}
