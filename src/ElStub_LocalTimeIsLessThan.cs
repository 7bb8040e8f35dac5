/*
 * Condition that is true while local now is before the midnight starting the first date, so that
 * whole day is false.
 */
using UnityEngine;
using System;

[EligibilityConditionStub( "LocalTimeIsLessThan" )]
public class ElStub_LocalTimeIsLessThan : EligibilityConditionStub
{
	public ElStub_LocalTimeIsLessThan()
	{
	}
	
	public override bool StatementIsTrue( EligibilityCondition conditionData )
	{
		return DateTime.Now < conditionData.GetDateTime( 0 ).Date;
	}

	public override string[] GetRequiredDates()
	{
		return new string[] { "Comparison Date" };
	}
}
