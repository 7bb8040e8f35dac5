/*
 * Condition that is true when local now is past midnight of the first date; the stored time of day
 * is dropped.
 */
using UnityEngine;
using System;

[EligibilityConditionStub( "LocalTimeIsGreaterThan" )]
public class ElStub_LocalTimeIsGreaterThan : EligibilityConditionStub
{
	public ElStub_LocalTimeIsGreaterThan()
	{
	}

	public override bool StatementIsTrue( EligibilityCondition conditionData )
	{
		return DateTime.Now > conditionData.GetDateTime( 0 ).Date;
	}

	public override string[] GetRequiredDates()
	{
		return new string[] { "Comparison Date" };
	}
}
