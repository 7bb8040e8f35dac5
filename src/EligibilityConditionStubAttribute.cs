/*
 * Marks a class for EligibilityRegistry and carries the name it is registered and looked up under.
 */
using UnityEngine;
		
public class EligibilityConditionStubAttribute : System.Attribute
{
	private string	m_name;
	
	public EligibilityConditionStubAttribute(string name)
	{
		m_name = name;
	}
	
	public string GetName()
	{
		return m_name;	
	}		
}
