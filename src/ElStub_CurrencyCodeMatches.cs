/*
 * Condition that is true when the store's main currency code appears in a comma-separated list
 * held in the first string, compared case-insensitively with spaces removed.
 */
using UnityEngine;
using System;
using ZalviZo;

[EligibilityConditionStub( "CurrencyCodeMatches" )]
public class ElStub_CurrencyCodeMatches : EligibilityConditionStub
{
	public ElStub_CurrencyCodeMatches()
	{
	}

	public override bool StatementIsTrue( EligibilityCondition conditionData )
	{
		bool result = false;

		string currentCurrencyCode = IAPOffers.Instance.GetMainCurrencyType();

		result = false;

		// For example "GBP, sek" splits into "GBP" and "sek", and "sek" then matches a main
		// currency of "SEK".
		string[] separatedCurrencyCodes = conditionData.GetString( 0 ).Replace( " ", string.Empty ).Split( ",".ToCharArray() );

		foreach ( string code in separatedCurrencyCodes )
		{
			if ( code.Trim().ToLower() == currentCurrencyCode.Trim().ToLower() )
			{
				result = true;
				break;
			}
		}

		return result;
	}

	public override string[] GetRequiredStrings()
	{
		return new string[] { "Comma separated currency codes (e.g. GBP,SEK)" };
	}
}
