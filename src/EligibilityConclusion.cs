using UnityEngine;
using System;
using Newtonsoft.Json;

//Use in the editor to get the right list from the same path. It will follow conditions until it runs into true, then return that value.
//you can also set up a default value to be returned if no rules pass
[Serializable]
[JsonObject( MemberSerialization.OptIn )]
public class EligibilityConclusion< T >
{
	
	[JsonProperty]
	[SerializeField]
	private EligibilityAndValue[] m_listOfResults;
	
	[SerializeField]
	[JsonProperty]
	private T m_default;

	public EligibilityConclusion()
	{
	}

	public void SetDefault( T defaultVal )
	{
		m_default = defaultVal;
	}

	/// <summary>
	/// Rules are tried in order and the first whose conditions all pass wins; if none pass, the
	/// default is returned.
	/// </summary>
	public T GetValue()
	{
		T result =  m_default;

		if ( m_listOfResults != null )
		{
			foreach ( EligibilityAndValue pair in m_listOfResults )
			{
				bool pairIsValid = true;

				// A rule with null conditions always passes, so any later rule is never reached.
				if ( pair.m_eligibiltyConditions != null )
				{
					foreach ( EligibilityCondition data in pair.m_eligibiltyConditions )
					{
						// Every condition is still evaluated after one fails, since &= does not
						// stop early.
						pairIsValid &= data.GetIsValid();
					}
				}

				if ( pairIsValid )
				{
					result = pair.m_value;
					break;
				}
			}
		}

		return result;
	}

	[Serializable]
	public class EligibilityAndValue
	{

		[JsonProperty]
		[SerializeField]
		public T m_value;
		
		[SerializeField]
		[JsonProperty]
		public EligibilityCondition[] m_eligibiltyConditions;
	}
}

//If this is used, any work should just be done on an EligiblityConclusion<T> object, but I _really_ after tested the Non-Generic way ('cause that way, the values could be serialized), I'll leave this in here.
[Serializable]
[JsonObject( MemberSerialization.OptIn )]
public class EligibilityConclusionInt
{
	
	[SerializeField]
	[JsonProperty]
	private EligibilityAndValue[] m_listOfResults;
	
	[JsonProperty]
	[SerializeField]
	private int m_default;


	public void SetDefault( int defaultVal )
	{
		m_default = defaultVal;
	}

	/// <summary>
	/// First rule whose conditions all pass gives the value; otherwise the default is returned.
	/// </summary>
	public int GetValue()
	{
		int result = m_default;
		
		if ( m_listOfResults != null )
		{
			foreach ( EligibilityAndValue pair in m_listOfResults )
			{
				bool pairIsValid = true;
				
				if ( pair.m_eligibiltyConditions != null )
				{
					foreach ( EligibilityCondition data in pair.m_eligibiltyConditions )
					{
						pairIsValid &= data.GetIsValid();
					}
				}
				
				if ( pairIsValid )
				{
					result = pair.m_value;
					break;
				}
			}
		}
		
		return result;

	}
		[Serializable]
	public class EligibilityAndValue
	{

		[JsonProperty]
		[SerializeField]
		public  int m_value;

		[JsonProperty]
		[SerializeField]
		public  EligibilityCondition[] m_eligibiltyConditions;
	}
}


//If this is used, any work should just be done on an EligiblityConclusion<T> object, but I _really_ after tested the Non-Generic way ('cause that way, the values could be serialized), I'll leave this in here.
[Serializable]
[JsonObject( MemberSerialization.OptIn )]
public class EligibilityConclusionPrefabReference
{
	
	[SerializeField]
	[JsonProperty]
	private EligibilityAndValue[] m_listOfResults;
	
	[SerializeField]
	[JsonProperty]
	private PrefabReference m_default;

		
	public void SetDefault( PrefabReference defaultVal )
	{
		m_default = defaultVal;
	}

	/// <summary>
	/// First rule whose conditions all pass gives the value; a null condition list always passes.
	/// </summary>
	public PrefabReference GetValue()
	{
		PrefabReference result = m_default;
		
		if ( m_listOfResults != null )
		{
			foreach ( EligibilityAndValue pair in m_listOfResults )
			{
				bool pairIsValid = true;
				
				if ( pair.m_eligibiltyConditions != null )
				{
					foreach ( EligibilityCondition data in pair.m_eligibiltyConditions )
					{
						pairIsValid &= data.GetIsValid();
					}
				}
				
				if ( pairIsValid )
				{
					result = pair.m_value;
					break;
				}
			}
		}
		
		return result;

	}
		[Serializable]
	public class EligibilityAndValue
	{

		[JsonProperty]
		[SerializeField]
		public  PrefabReference m_value;

		[SerializeField]
		[JsonProperty]
		public EligibilityCondition[] m_eligibiltyConditions;
	}
}

//If this is used, any work should just be done on an EligiblityConclusion<T> object, but I _really_ after tested the Non-Generic way ('cause that way, the values could be serialized), I'll leave this in here.
[Serializable]
[JsonObject( MemberSerialization.OptIn )]
public class EligibilityConclusionString
{
	
	[SerializeField]
	[JsonProperty]
	private EligibilityAndValue[] m_listOfResults;
	
	[JsonProperty]
	[SerializeField]
	private string m_default;

	public void SetDefault( string defaultVal )
	{
		m_default = defaultVal;
	}

	
	/// <summary>
	/// First matching rule wins; with no rules or none passing, the default is returned.
	/// </summary>
	public string GetValue()
	{
		string result = m_default;
		
		if ( m_listOfResults != null )
		{
			foreach ( EligibilityAndValue pair in m_listOfResults )
			{
				bool pairIsValid = true;
				
				if ( pair.m_eligibiltyConditions != null )
				{
					foreach ( EligibilityCondition data in pair.m_eligibiltyConditions )
					{
						pairIsValid &= data.GetIsValid();
					}
				}
				
				if ( pairIsValid )
				{
					result = pair.m_value;
					break;
				}
			}
		}
		
		return result;

	}
		[Serializable]
	public class EligibilityAndValue
	{

		[JsonProperty]
		[SerializeField]
		public string m_value;

		[SerializeField]
		[JsonProperty]
		public EligibilityCondition[] m_eligibiltyConditions;
	}
}

//If this is used, any work should just be done on an EligiblityConclusion<T> object, but I _really_ after tested the Non-Generic way ('cause that way, the values could be serialized), I'll leave this in here.
[Serializable]
[JsonObject( MemberSerialization.OptIn )]
public class EligibilityConclusionStringPairing
{
	[JsonProperty]
	[SerializeField]
	public string m_keyName;
	
	[SerializeField]
	[JsonProperty]
	public EligibilityConclusionString m_eligibilityConclusion;
}
