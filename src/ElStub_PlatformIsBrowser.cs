/*
 * Platform condition that returns false on every call, whatever the condition data holds.
 */
using UnityEngine;

[EligibilityConditionStub( "PlatformIsBrowser" )]
public class ElStub_PlatformIsBrowser : EligibilityConditionStub
{
	public ElStub_PlatformIsBrowser()
	{
	}

	public override bool StatementIsTrue( EligibilityCondition conditionData )
	{
        return false;
	}
}
