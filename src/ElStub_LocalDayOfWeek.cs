/*
 * Condition that is true while the local day of the week lies in an inclusive range given by two
 * DayOfWeek ints, wrapping past Saturday. As an expiry provider, it gives the UTC midnight that
 * ends the range's end day or its start day.
 */
using UnityEngine;
using System;

[EligibilityConditionStub( "LocalDayOfWeek" )]
public class ElStub_LocalDayOfWeek : EligibilityConditionStub, EligibilityExpiry
{
	public ElStub_LocalDayOfWeek()
	{
	}

	public override bool StatementIsTrue( EligibilityCondition conditionData )
	{
		int startDay = conditionData.GetInt( 0 );
		int endDay = conditionData.GetInt( 1 );

		DayOfWeek nowDayOfWeek = DateTime.Now.DayOfWeek;
		int now = (int)nowDayOfWeek;

		if ( startDay <= endDay )
		{
			return now >= startDay && now <= endDay;
		}

		// A range such as Friday (5) to Monday (1) wraps, so Saturday (6) and Sunday (0) also
		// pass.
		return now >= startDay || now <= endDay;
	}

	public override string[] GetRequiredInts()
	{
		return new string[]{ "Start Day", "End Day" };
	}

	public override Type[] GetIntEnumTypes()
	{
		return new System.Type[]{ typeof( DayOfWeek ), typeof( DayOfWeek ) };
	}

	public DateTime GetNextExpiry( bool statementShouldBeTrue, EligibilityCondition conditionData )
	{
		int now = (int) DateTime.Now.DayOfWeek;
		int desiredDay = statementShouldBeTrue ? conditionData.GetInt( 1 ) : conditionData.GetInt( 0 );

		// Days count forward with wrap: Friday (5) to Monday (1) is -4 + 7 = 3, and the extra day
		// added below lands on the midnight after the target day.
		int daysUntilDesiredDay = desiredDay - now;
		if ( daysUntilDesiredDay < 0 )
		{
			daysUntilDesiredDay += 7;
		}

		return ( DateTime.Now.Date.AddDays( 1 ) + TimeSpan.FromDays( daysUntilDesiredDay ) ).ToUniversalTime();
	}
}
