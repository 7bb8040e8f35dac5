/*
 * Keeps the logged-in user's friends as FacebookProfileData objects keyed by friend id, loaded by
 * the RefreshFriendData coroutine from the Graph API me/friends call. GotData becomes true after
 * the first successful refresh, even when there are zero friends. AllFriends, the indexer and
 * enumeration all need that data. RequestFieldOnFriends sends one field request to every friend
 * and counts the replies to know when all have arrived.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Facebook.MiniJSON;
using Facebook.Unity;

namespace ZalviZo
{
	public class FacebookFriendList : IEnumerable<FacebookProfileData>
	{
	    private Dictionary<string, FacebookProfileData> m_friendData;
	    /// <summary>
	    /// True only while RefreshFriendData is waiting for or parsing its response.
	    /// </summary>
	    private bool m_busy;
	
	    public bool IsBusy
	    {
	        get
	        {
	            return m_busy;
	        }
	    }

	    public bool GotData
	    {
	        get
	        {
	            return m_friendData != null;
	        }
	    }

	    public List<FacebookProfileData> AllFriends
	    {
	        get
	        {            
	            // Throws if no refresh has succeeded yet, because m_friendData is still null.
	            return m_friendData.Values.ToList();
	        }
	    }

	    public FacebookProfileData this[string index]
	    {
	        get
	        {
	            // Throws KeyNotFoundException for an id that is not in the list.
	            return m_friendData[index];
	        }
	    }
    
	    public IEnumerator<FacebookProfileData> GetEnumerator()
	    {
	        // Enumerates a copy of the values, so a refresh that replaces the dictionary does not
	        // disturb a running loop.
	        return m_friendData.Values.ToList().GetEnumerator();
	    }

	    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	    {
	        return GetEnumerator();
	    }
	
	    public bool FriendListReady()
	    {
	        // Starts true, so an empty list counts as ready, and a single busy friend makes the
	        // result false.
	        bool status = true;
	        foreach (FacebookProfileData friend in AllFriends)
	        {
	            status &= !friend.IsBusy;
	        }
	        return status;
	    }
	
	    /// <summary>
	    /// The callback fires once every friend has answered, and at once with zero friends.
	    /// </summary>
	    public void RequestFieldOnFriends(string field, Action callback)
	    {
	        // Without loaded data the method does nothing and the callback never fires.
	        if (m_friendData != null)
	        {
	            var nFriends = m_friendData.Values.Count;
	            // All friend callbacks share this counter through the closure. With 3 friends, the
	            // callback runs when the third reply brings nProcessed to 3.
	            var nProcessed = 0;
	            if (nFriends == 0 && callback != null)
	            {
	                callback();
	            }
	            foreach (FacebookProfileData data in m_friendData.Values)
	            {
	                data.RequestField(field, delegate()
	                {
	                    nProcessed++;
	                    if (nProcessed == nFriends && callback != null)
	                    {
	                        callback();
	                    }
	                });
	            }
	        }
	    }
	
	    public IEnumerator RefreshFriendData()
	    {
	        m_busy = true;

	        DebugLog.Log("[FacebookFriendList] RefreshFriendData");	        
	        FacebookAPIWaiter apiWaiter = new FacebookAPIWaiter("me/friends?fields=name,scores", HttpMethod.GET);        
	        while (!apiWaiter.IsDone())
	        {
	            yield return null;
	        }
	
	        IGraphResult response = apiWaiter.GetGraphResponse();

	        if (!string.IsNullOrEmpty(response.Error))
	        {
	            DebugLog.Log("[FacebookFriendList] FB Error: " + response.Error);
	        }
	        else
	        {
	            // The dictionary is replaced only on success; an error keeps the previous list or
	            // leaves it null.
	            m_friendData = new Dictionary<string, FacebookProfileData>();
	
	            if (!string.IsNullOrEmpty(response.RawResult))
	            {
	                var result = Json.Deserialize(response.RawResult) as Dictionary<string, object>;
	                var dataArr = result["data"] as List<object>;
	                foreach (Dictionary<string, object> friendDic in dataArr)
	                {
	                    var profile = new FacebookProfileData(friendDic);
	                    // A repeated id in the reply makes Add throw and ends the coroutine.
	                    m_friendData.Add((string)friendDic["id"], profile);
	                }
	            }            
	        }
	        m_busy = false;
	    }
	}
}
