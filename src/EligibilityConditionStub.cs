/*
 * Base for condition types: StatementIsTrue evaluates a condition's data, and each Get method
 * names the parameters it expects, defaulting to none.
 */
using UnityEngine;
using System;

public abstract class EligibilityConditionStub
{
	public virtual string[] GetRequiredInts()
	{
		return new string[0];
	}

	public virtual string[] GetRequiredFloats()
	{
		return new string[0];
	}

	public virtual string[] GetRequiredDates()
	{
		return new string[0];
	}

	public virtual string[] GetRequiredStrings()
	{
		return new string[0];
	}

	/// <summary>
	/// Gives one enum type per int parameter, matched by position.
	/// </summary>
	public virtual System.Type[] GetIntEnumTypes()
	{
		return new System.Type[0];
	}

	public abstract bool StatementIsTrue( EligibilityCondition conditionData );
}
