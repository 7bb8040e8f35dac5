/*
 * Fetches the logged-in user's pending app requests from the Graph API me/apprequests endpoint and
 * passes them to OnAppRequestsFetched as FacebookAppRequest objects. A fetch starts on every
 * log-in state change that FacebookManager reports and whenever the application resumes from
 * pause.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Facebook.Unity;

using UnityEngine;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZalviZo
{
	public class FacebookAppRequestFetcher : Singleton<FacebookAppRequestFetcher>
	{
	    public Action<List<FacebookAppRequest>> OnAppRequestsFetched;

	    /// <summary>
	    /// The callback fires in every case, with an empty list when no user is logged in, when the
	    /// download fails, or when the reply has no "data" array.
	    /// </summary>
	    public IEnumerator GetAppRequests()
	    {
	        var requestData = new List<FacebookAppRequest>();
	        if (Singleton<FacebookManager>.Instance.IsLoggedInToFacebook())
	        {
	            // The token goes in the query string because this request uses a plain WWW
	            // download rather than the SDK.
	            string url = "https://graph.facebook.com/me/apprequests?access_token=" + Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
	            var request = new WWW(url);
	            while (!request.isDone)
	            {
	                yield return null;
	            }

	            var didError = !string.IsNullOrEmpty(request.error);
	            if (!didError)
	            {
	                var parsedResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(request.text);
	                if (parsedResponse.ContainsKey("data"))
	                {
	                    // Newtonsoft leaves nested arrays as JArray when it deserializes into
	                    // object values, which makes this cast valid.
	                    var data = (JArray)parsedResponse["data"];
	                    foreach (JObject element in data)
	                    {
	                        requestData.Add(new FacebookAppRequest(element));
	                    }
	                }
	            }
	        }
	
	        // Call back
	        if (OnAppRequestsFetched != null)
	        {
	            OnAppRequestsFetched(requestData);
	        }
	    }

	    private void OnApplicationPause(bool paused)
	    {
	        if (!paused)
	        {
	            StartCoroutine(GetAppRequests());
	        }
	    }
    
	    private void Start()
	    {
	        // Logouts also start a fetch, which then reports an empty list because the user is no
	        // longer logged in.
	        Singleton<FacebookManager>.Instance.OnLogInStateChanged += delegate(bool loggedIn)
	        {
	            StartCoroutine(GetAppRequests());
	        };
	    }
	}
}
