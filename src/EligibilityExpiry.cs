using System;

// A condition stub whose answer changes at a known time.
public interface EligibilityExpiry
{
	DateTime GetNextExpiry(bool statementShouldBeTrue, EligibilityCondition conditionData);
}
