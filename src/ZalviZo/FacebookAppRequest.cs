/*
 * Holds one Facebook app request parsed from a Graph API JSON object and can delete it on the
 * server. The constructor copies the application, sender, recipient and text fields out of the
 * JObject. DeleteRequest is a coroutine, run through StartCoroutine, that issues a DELETE through
 * FacebookAPIWaiter. It records the outcome in MarkedForDeletion before it invokes the optional
 * callback.
 */
using System;
using System.Collections;

using Facebook.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZalviZo
{
	/// <summary>
	/// With opt-in serialization only the [JsonProperty] members are written, so MarkedForDeletion
	/// is left out of any JSON.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class FacebookAppRequest
	{
	    public bool MarkedForDeletion {get; private set;}
	
		[JsonProperty] public Application application { get; private set; }
		[JsonProperty] public DateTime created_time { get; private set; }
		[JsonProperty] public string id { get; private set; }
		[JsonProperty] public string data { get; private set; }
		[JsonProperty] public string message { get; private set; }
		[JsonProperty] public User from { get; private set; }
		[JsonProperty] public User to { get; private set; }

        public FacebookAppRequest(JObject jsonData)
        {
            // The application, from and to entries must be JSON objects. If one is missing, the
            // nested constructor indexes a null value and throws.
            application = new Application((JObject)jsonData["application"]);
            // DateTime.Parse throws if created_time is missing or cannot be parsed.
            created_time = DateTime.Parse((string)jsonData["created_time"]);
            id = (string)jsonData["id"];
            data = (string)jsonData["data"];
            message = (string)jsonData["message"];

            from = new User((JObject)jsonData["from"]);
            to = new User((JObject)jsonData["to"]);
        }

	    public IEnumerator DeleteRequest(Action<bool> callback = null)
	    {
	        bool done = false;
	        bool success = false;
	
	        // The method is DELETE, so FacebookAPIWaiter skips the publish permission step despite
	        // the true flag.
	        FacebookAPIWaiter apiWaiter = new FacebookAPIWaiter(this.id, HttpMethod.DELETE, true);
	        while (!apiWaiter.IsDone())
	        {
	            yield return null;
	        }
	
	        // This is null if the waiter finished without sending, which happens when no user is
	        // logged in.
	        IGraphResult result = apiWaiter.GetGraphResponse();	

	        string error = result.Error;
	        if (string.IsNullOrEmpty(error))
	        {
	            // A successful reply is expected to look like {"success":true}; a reply without
	            // that key makes the indexer throw.
	            var json = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, bool>>(result.RawResult);
	            success = json["success"];
	        }
	        else
	        {
	            DebugLog.LogWarning(error);
	        }

	        done = true;
	
	        while (!done)
	        {
	            yield return null;
	        }

	        // Stays false on any error, so only requests the server confirmed as deleted are
	        // marked.
	        MarkedForDeletion = success;
	        if (callback != null)
	        {
	            callback(success);
	        }
	    }

	    public override string ToString()
	    {
	        return string.Format("[FacebookAppRequest: application={0}, created_time={1}, id={2}, data={3}, message={4}, from={5}, to={6}]", application, created_time, id, data, message, from, to);
	    }
    
    
	    [JsonObject]
	    public class Application	
	    {
	        public string name { get; private set; }
	        public string app_namespace { get; private set; }
	        public string id { get; private set; }

	        public Application(JObject jsonData)
	        {
	            name = (string)jsonData["name"];
	            // The JSON key "namespace" is stored as app_namespace.
	            app_namespace = (string)jsonData["namespace"];
	            id = (string)jsonData["id"];
	        }

	        public override string ToString()
	        {
	            return string.Format("[AppRequestApplication: name={0}, app_namespace={1} id={2}]", name, app_namespace, id);
	        }
	    }

	    [JsonObject]
	    public class User
	    {
	        public string id { get; private set; }
	        public string name { get; private set; }

	        public User(JObject jsonData)
	        {
	            id = (string)jsonData["id"];
	            name = (string)jsonData["name"];
	        }

	        public override string ToString()
	        {
	            return string.Format("[AppRequestUser: id={0}, name={1}]", id, name);
	        }
	    }
	}
}
