/*
 * Platform condition that returns true on every call, whatever the condition data holds.
 */
using UnityEngine;

[EligibilityConditionStub( "PlatformIsAndroid" )]
public class ElStub_PlatformIsAndroid : EligibilityConditionStub
{
	public ElStub_PlatformIsAndroid()
	{
    }

    public override bool StatementIsTrue( EligibilityCondition conditionData )
    {
        return true;
	}
}
