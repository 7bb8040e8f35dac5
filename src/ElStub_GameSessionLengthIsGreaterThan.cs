/*
 * Condition that is true once Time.time, in seconds since startup, reaches the first float given
 * in minutes.
 */
using UnityEngine;

[EligibilityConditionStub( "GameSessionLengthIsGreaterThan" )]
public class ElStub_GameSessionLengthIsGreaterThan : EligibilityConditionStub
{
	public ElStub_GameSessionLengthIsGreaterThan()
	{
	}

	public override bool StatementIsTrue( EligibilityCondition conditionData )
	{
		// Minutes become seconds here, so 1.5 means 90.
		return Time.time >= conditionData.GetFloat( 0 ) * 60;
	}

	public override string[] GetRequiredFloats()
	{
		return new string[] { "Minutes" };
	}
}
