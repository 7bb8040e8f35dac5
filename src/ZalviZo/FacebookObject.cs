/*
 * Describes one Open Graph object owned by a given id and creates it on Facebook with a direct
 * POST to the Graph API objects endpoint. Values set through the constructor, the two properties
 * and AddData are packed into an "object" JSON form field next to the current access token.
 * SaveObject is a coroutine that sends the form and reports the reply text and error to its
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Facebook.Unity;

using Newtonsoft.Json;

using UnityEngine;

namespace ZalviZo
{
	public class FacebookObject
	{
	    private string m_title;
	    private string m_objectType;
	    private string m_gameNamespace;
	    private string m_ownedBy;
	    private Dictionary<string, object> m_additionalData;
	
	    public string ObjectDescription { set; get; }
    
	    public string LinkToURL { set; get; }

	    public FacebookObject(string objectType, string gameNamespace, string ownerID, string title)
	    {
	        m_title = title;
	        m_ownedBy = ownerID;
	        m_objectType = objectType;
	        m_gameNamespace = gameNamespace;
	        m_additionalData = new Dictionary<string, object>();
	    }

	    public FacebookObject(string jsonData)
	    {
	    }
	
	    public void AddData(string key, object data)
	    {
	        // Dictionary.Add throws if the key has already been added.
	        m_additionalData.Add(key, data);
	    }
    
	    public IEnumerator SaveObject(Action<string, string> callback = null)
	    {
	        // Passing a WWWForm makes WWW send a POST instead of a GET.
	        WWW objectCreationRequest = new WWW(GetURL(), GetWebForm());
	        while (!objectCreationRequest.isDone)
	        {
	            yield return null;
	        }

	        if (callback != null)
	        {
	            var didError = !string.IsNullOrEmpty(objectCreationRequest.error);
	            // The callback gets the reply text and the error. On failure the text is an empty
	            // string and the error holds the message; on success the error is null or empty.
	            callback(didError ? string.Empty : objectCreationRequest.text, objectCreationRequest.error);
	        }
	        // Disposed only after the callback has received its strings.
	        objectCreationRequest.Dispose();
	    }

	    private string GetURL()
	    {
	        // Important: Make sure this is POST otherwise the server freaks out when assigning object proper
	        string url = "https://graph.facebook.com/" + m_ownedBy + "/objects/" + m_gameNamespace + ":" + m_objectType;
	        return url;
	    }
	
	    private WWWForm GetWebForm()
	    {
	        WWWForm wwwForm = new WWWForm();
	        wwwForm.AddField("access_token", AccessToken.CurrentAccessToken.TokenString);
	
	        var json = GetPrivacyJSON();
	        // Privacy and object fields are added only when their JSON is non-empty, so an object
	        // with nothing set posts just the access token.
	        if (!string.IsNullOrEmpty(json))
	        {
	            wwwForm.AddField("privacy", GetPrivacyJSON());
	        }
        
	        json = GetObjectJSON();
	        if (!string.IsNullOrEmpty(json))
	        {
	            wwwForm.AddField("object", json);
	        }
	
	        return wwwForm;
	    }
    
	    private string GetObjectJSON()
	    {                
	        var inputData = new Dictionary<string, object>();

	        // Each value goes in only when it is set. Title "Sword" plus AddData("power", 5) gives
	        // {"title":"Sword","data":{"power":5}}.
	        if (!string.IsNullOrEmpty(m_title))
	        {
	            inputData.Add("title", m_title);
	        }
	
	        if (!string.IsNullOrEmpty(LinkToURL))
	        {
	            inputData.Add("url", LinkToURL);
	        }
        
	        if (!string.IsNullOrEmpty(ObjectDescription))
	        {
	            inputData.Add("description", ObjectDescription);
	        }

	        // The null check covers objects built from the string constructor, which leaves
	        // m_additionalData unset.
	        if (m_additionalData != null && m_additionalData.Keys.Count > 0)
	        {
	            inputData.Add("data", m_additionalData);
	        }
        
	        if (inputData.Keys.Count > 0)
	        {
	            return JsonConvert.SerializeObject(inputData);
	        }
        
	        // Null tells GetWebForm to leave out the object field.
	        return null;
	    }
	
	    private string GetPrivacyJSON()
	    {
	        return null;
	    }

	    public override string ToString()
	    {
	        return string.Format("[FacebookUserObject: URL:{0}, AccessToken:{1}, ObjectJSON:{2}, PrivacyJSON:{3}]", GetURL(), AccessToken.CurrentAccessToken.TokenString, GetObjectJSON(), GetPrivacyJSON());
	    }
	}
}
