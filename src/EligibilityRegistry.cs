/*
 * Finds every loaded class that carries EligibilityConditionStubAttribute, creates an instance of
 * it and stores that instance under the attribute's name. GetStub looks stubs up by that name and
 * runs SetUp on first use. The name list is sorted, and a "NULL COMMAND" entry is placed first.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class EligibilityRegistry
{
	private static Dictionary<string, EligibilityConditionStub> s_registeredStubs = new Dictionary<string, EligibilityConditionStub>();
	private static bool s_initialised = false;
	
	private static List<string> s_registeredStubNames = new List<string>();		

	public static void SetUp()
	{
	    Assembly[] assemblies = System.AppDomain.CurrentDomain.GetAssemblies();
	    foreach (Assembly assembly in assemblies)
	    {
	        foreach (System.Type type in assembly.GetTypes())
	        {
	            // The false argument does not search base classes for the attribute, so only the
	            // tagged class itself is registered.
	            object[] attributes = type.GetCustomAttributes(typeof(EligibilityConditionStubAttribute), false);                                
	            if (attributes != null && attributes.Length > 0)
	            {
	                // Build a "rule name" : "rule" lookup for every attributed condition stub.
	                foreach(EligibilityConditionStubAttribute attr in attributes)
	                {
						// The type must derive from EligibilityConditionStub and have a public
						// parameterless constructor, or this line throws. A repeated name replaces
						// the earlier instance, while the name list keeps both entries.
						s_registeredStubs[attr.GetName()] = (EligibilityConditionStub)System.Activator.CreateInstance(type);
						s_registeredStubNames.Add(attr.GetName());
	                }
	                
	            }
	        }
	    }
		
		s_registeredStubNames.Sort();
		// "NULL COMMAND" goes only into the name list and not the lookup, so GetStub returns null
		// for it unless a stub is registered under that name.
		s_registeredStubNames.Insert(0, "NULL COMMAND");	            
		
		s_initialised = true;			
	}
	
	public static EligibilityConditionStub GetStub(string eligibilityCode)
	{
		EligibilityConditionStub conditionStub = null;
		if (!s_initialised)
		{
			SetUp();
		}
    	// Unknown codes leave conditionStub null, and the caller gets that null.
    	s_registeredStubs.TryGetValue(eligibilityCode, out conditionStub);

		return conditionStub;
	}		
		
	public static List<string> GetRegisteredStubNames ()
	{
		// Returns the registry's own list, which stays empty until SetUp has run.
		return s_registeredStubNames;
	}
	
}
