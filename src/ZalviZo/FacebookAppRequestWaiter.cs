/*
 * Shows a Facebook app request dialog through the SDK and records how it ended in fields that
 * callers poll with IsDone. The targeted constructor names the recipients and an Open Graph
 * action, while the other constructor passes recipient filters. OnCompleteCallback sorts the reply
 * into success, cancel or error, and it sets m_isDone only after the other fields are filled.
 */
using System;
using System.Collections.Generic;

using Facebook.Unity;

using Newtonsoft.Json;

namespace ZalviZo
{
	public class FacebookAppRequestWaiter {
	    private bool m_isDone;
	    private bool m_isSuccess;
	    private bool m_isCancelled;
	
	    private Dictionary<string, object> m_errorObject;
	    private Dictionary<string, object> m_responseObject;
    
	    public FacebookAppRequestWaiter(string[] to, OGActionType actionType, string objectId, string title, string message, string data = "")
	    {
	        if (FB.IsLoggedIn)
	        {
	            FB.AppRequest(message, actionType, objectId, to, data, title, OnCompleteCallback);
	        }
	        else
	        {
	            m_isDone = true;
	            m_isSuccess = false;
            
	            DebugLog.LogError("[FacebookAppRequestWaiter] Must be logged in to Facebook to make a request!");
	        }
	    }

	    public FacebookAppRequestWaiter(string title, string message, List<object> filters)
	    {
	        if (FB.IsLoggedIn)
	        {
	            FB.AppRequest(message, null, filters, null, null, string.Empty, title, OnCompleteCallback);
	        }
	        else
	        {
	            m_isDone = true;
	            m_isSuccess = false;
            
	            DebugLog.LogError("[FacebookAppRequestWaiter] Must be logged in to Facebook to make a request!");
	        }    
	    }

	    public bool IsDone()
	    {
	        return m_isDone;
	    }
    
	    public bool WasSuccess()
	    {
	        return m_isSuccess;
	    }
	
	    public bool WasCancelled()
	    {
	        return m_isCancelled;
	    }
   
	    /// <summary>
	    /// Null until a reply without an error has arrived.
	    /// </summary>
	    public Dictionary<string, object> GetResponse()
	    {
	        return m_responseObject;
	    }
   
	    /// <summary>
	    /// Null unless the SDK error text parsed as a JSON object.
	    /// </summary>
	    public Dictionary<string, object> GetError()
	    {
	        return m_errorObject;
	    }

	    private void OnCompleteCallback(IResult response)
	    {
			DebugLog.Log("[FacebookAppRequestWaiter] Response: "+response.RawResult);
			DebugLog.Log("[FacebookAppRequestWaiter] Error: "+response.Error);
	        if (string.IsNullOrEmpty(response.Error))
	        {
	            // Can parse out List of request IDs here into List type if passed in filter
	            // is TargetedThreads + Multiple IDs
	            m_responseObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.RawResult);
	
	            object cancelValue = null;
	            // "cancelled" may arrive as a bool or as a string such as "true"; any other type
	            // leaves m_isCancelled false.
	            if (m_responseObject.TryGetValue("cancelled", out cancelValue))
	            {
	                if (cancelValue is bool)
	                {
	                    m_isCancelled = (bool)cancelValue;
	                }
	                else if (cancelValue is string)
	                {
	                    bool.TryParse((string)cancelValue, out m_isCancelled);
	                }                
	            }

	            object errorCodeValue = null;
	            // An error_code always means failure and overrides the cancelled flag read above.
	            // For {"error_code":4201} the value converts to "4201", so m_isCancelled becomes
	            // true and m_isSuccess false, and any other code leaves both false.
	            if (m_responseObject.TryGetValue("error_code", out errorCodeValue))
	            {
	                m_isCancelled = Convert.ToString(errorCodeValue) == "4201";
	                m_isSuccess = false;                                
	            }
	            else
	            {
	                // For example, {"request":"123","to":["456"]} has no cancel flag or error
	                // code, so m_isSuccess becomes true.
	                m_isSuccess = !m_isCancelled;
	            }
	        }
	        else
	        {
	            // The error text may be plain text and not JSON, and then no error object is kept.
	            try
	            {
	                m_errorObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(response.Error);
	            }
	            catch (JsonException)
	            {
	            }
	            DebugLog.LogWarning(response.Error);
	        }
        
	        // Set after all other fields so that a poller which sees IsDone true reads the final
	        // values.
	        m_isDone = true;
	    }
	}
}
