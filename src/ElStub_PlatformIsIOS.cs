/*
 * Platform condition returning false on every call, whatever the condition data holds.
 */
using UnityEngine;

[EligibilityConditionStub( "PlatformIsIOS" )]
public class ElStub_PlatformIsIOS : EligibilityConditionStub
{
	public ElStub_PlatformIsIOS()
	{
	}

	public override bool StatementIsTrue( EligibilityCondition conditionData )
	{
        return false;
	}
}
