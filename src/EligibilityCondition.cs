/*
 * Holds one serialized condition: a type name looked up in EligibilityRegistry, typed parameter
 * arrays read by index, and a flag that negates the statement. GetIsValid passes the condition to
 * the registered stub and compares the stub's answer with the expected truth value, so an unknown
 * type makes the condition invalid either way. Expiry queries are forwarded only to stubs that
 * implement EligibilityExpiry.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;


//EligibilityConditions are the data store for a given piece of game/PLAYER data. It also acts as a toggle to negate the statement.
[Serializable]
[JsonObject( MemberSerialization.OptIn )]
public class EligibilityCondition
{
	[JsonProperty]
	[SerializeField]
	public bool m_statementShouldBeFalse;

	[SerializeField]
	[JsonProperty]
	public string m_conditionType;

	[JsonProperty]
	[SerializeField]
	public int[] m_genericInt;

	[JsonProperty]
	[SerializeField]
	public bool[] m_genericBool;

	[JsonProperty]
	[SerializeField]
	public float[] m_genericFloat;

	[SerializeField]
	[JsonProperty]
	public string[] m_genericString;

	[SerializeField]
	[JsonProperty]
	public ZalviZo.SerializableDateTime[]  m_serializedDateTime;


	/// <summary>
	/// Indexes past the end of the array give 0, so a stub can read parameters that the data never
	/// set.
	/// </summary>
	public int GetInt( int index )
	{
		if ( index >= m_genericInt.Length )
		{
			return 0;
		}

		return m_genericInt[ index ];
	}

	public float GetFloat( int index )
	{
		if ( index >= m_genericFloat.Length )
		{
			return 0;
		}
		
		return m_genericFloat[ index ];
	}

	public string GetString( int index )
	{
		if ( index >= m_genericString.Length )
		{
			return string.Empty;
		}
		
		return m_genericString[ index ];
	}

	public DateTime GetDateTime( int index )
	{
		// Out-of-range or null entries both give DateTime.MinValue.
		if ( index >= m_serializedDateTime.Length )
		{
			return DateTime.MinValue;
		}
		
		if ( m_serializedDateTime[ index ] == null )
		{
			return DateTime.MinValue;
		}
		
		return m_serializedDateTime[ index ].Date.Value;
	}

	public bool GetIsValid()
	{
		// With m_statementShouldBeFalse set, the stub must return false for the condition to count
		// as valid.
		bool valueDefault = !m_statementShouldBeFalse;
		bool conditionStatement = valueDefault;
		bool result = false;
		
		EligibilityConditionStub conditionStub = EligibilityRegistry.GetStub( m_conditionType );
		// When no stub is registered for the type, result stays false whatever the negation flag
		// says.
		if ( conditionStub != null )
		{
			conditionStatement = conditionStub.StatementIsTrue( this );
			result = ( conditionStatement == valueDefault );
		}
		
		return result;
	}

	public bool HasExpiry()
	{
		bool hasExpiry = false;
		
		EligibilityConditionStub conditionStub = EligibilityRegistry.GetStub( m_conditionType );
		if ( conditionStub != null )
		{
			hasExpiry = conditionStub is EligibilityExpiry;
		}
			
		return hasExpiry;
	}

	public DateTime GetNextExpiry()
	{
		DateTime resultDate = DateTime.MaxValue;

		// The expected truth value is passed so the stub can choose which boundary to report;
		// without an expiry stub the result stays DateTime.MaxValue.
		bool valueDefault = !m_statementShouldBeFalse;
		
		EligibilityConditionStub conditionStub = EligibilityRegistry.GetStub( m_conditionType );
		if ( conditionStub != null )
		{
			if ( conditionStub is EligibilityExpiry )
			{
				EligibilityExpiry expiryHolder = (EligibilityExpiry) conditionStub;

				resultDate = expiryHolder.GetNextExpiry( valueDefault, this );
			}
		}
		
		return resultDate;
	}

	public string GetPlayerLocaleString()
	{
		string result = null;
		
		// Reads the default java.util.Locale through the Android Java bridge and returns its
		// toString form, disposing both Java handles afterwards.
		using ( AndroidJavaClass javaLocale = new AndroidJavaClass( "java/util/Locale" ) )
		{
			using ( AndroidJavaObject localeObject = javaLocale.CallStatic< AndroidJavaObject >( "getDefault" ) )
			{
				result = localeObject.Call< string >( "toString" );
			}
		}
		
		return result;
	}
}
