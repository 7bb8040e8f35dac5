/*
 * Sends one Graph API call through the Facebook SDK and records the outcome in fields that a
 * coroutine polls with IsDone before it reads WasSuccess, GetResult or GetGraphResponse. POST
 * calls may first go through FacebookPlayer.GrantPermission for publish_actions when the player
 * profile is loaded. The request is then sent from that permission callback whether or not the
 * grant succeeded. When no user is logged in, the waiter is finished and failed at construction,
 * and no response is ever stored.
 */
using System.Collections.Generic;

using Facebook.Unity;

using UnityEngine;

namespace ZalviZo
{
	public class FacebookAPIWaiter {
	    private bool		m_isDone;
	    private bool		m_isSuccess;
	    private string		m_result;
		private IGraphResult	m_graphResponse;
	    
	    private string		m_apiCall;
	

	/// <summary>
	/// Prefixed to every API path and to the logged call name.
	/// </summary>
	private string m_apiVerson = string.Empty;

	    /// <summary>
	    /// Chains to the dictionary overload with no form data.
	    /// </summary>
	    public FacebookAPIWaiter(string apiCall, HttpMethod method, bool applyForPermissions = true)
	    :this(apiCall, method, null, applyForPermissions)
	    {
	    }
	
	    // UploadProfilePicture
	    public FacebookAPIWaiter(string apiCall, WWWForm formData, bool applyForPermissions = true)
	    {
	        m_apiCall = apiCall;
	        if (FB.IsLoggedIn)
	        {
	            // Form uploads always go out as POST, so only the flag and the loaded profile
	            // decide whether publish_actions is requested first.
	            if (applyForPermissions && FacebookManager.Instance.HasInitialisedProfile())
	            {
	                FacebookManager.Instance.Profile.GrantPermission("publish_actions", delegate()
	                {
						FB.API(m_apiVerson + apiCall, HttpMethod.POST, callback, formData);
	                });
	            }
	            else
	            {
					FB.API(m_apiVerson + apiCall, HttpMethod.POST, callback, formData);
	            }            
	        }
	        else
	        {
	            DebugLog.LogError("[FacebookAPIWaiter] Not Logged into Facebook yet!");
        
	            m_isSuccess = false;
	            m_isDone = true;
	        }        
	    }

	    // All other API Calls
	    public FacebookAPIWaiter(string apiCall, HttpMethod method, Dictionary<string, string> formData, bool applyForPermissions = true)
	    {
	        // Send Score || Post
	        m_apiCall = apiCall;
	        if (FB.IsLoggedIn)
	        {             
	            // Only POST calls ask for the publish permission, so GET and DELETE are sent
	            // straight away even when applyForPermissions is true.
	            if (method == HttpMethod.POST && applyForPermissions && FacebookManager.Instance.HasInitialisedProfile())
	            {
	                FacebookManager.Instance.Profile.GrantPermission("publish_actions", delegate()
	                {
						FB.API(m_apiVerson + apiCall, method, callback, formData);
	                });
	            }
	            else
	            {
					FB.API(m_apiVerson + apiCall, method, callback, formData);
	            }  
	        }
	        else
	        {
	            DebugLog.LogError("[FacebookAPIWaiter] Not Logged into Facebook yet!");
        
	            m_isSuccess = false;
	            m_isDone = true;
	        }        
	    }
    
	    private void callback(IGraphResult result)
	    {
	        // On failure m_isSuccess stays false and m_result stays null, but the full response is
	        // still kept for GetGraphResponse.
	        m_isDone = true;
			m_graphResponse = result;
		
	        if (string.IsNullOrEmpty(result.Error))
	        {
	            m_isSuccess = true;
	            m_result = result.RawResult;
            
	            DebugLog.Log("[FacebookAPIWaiter] API Call \"" + m_apiVerson + m_apiCall + "\" Succeeded! (" + result.RawResult + ")");
	        }
	        else
	        {
	            DebugLog.LogWarning("[FacebookAPIWaiter] API Call \"" + m_apiVerson + m_apiCall + "\" Failed. Reason: " + result.Error);	                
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
    
	    public string GetResult()
	    {
	        return m_result;
	    }
		
		/// <summary>
		/// Null when the call was never sent because the user was not logged in.
		/// </summary>
		public IGraphResult GetGraphResponse()
		{
			return m_graphResponse;
		}
    }
}
