/*
 * Represents the logged-in player. It owns the FacebookProfileData for "me" with the name, gender,
 * scores and permissions fields, posts photos, and checks or requests permissions. HasPermission
 * reads the permission list from the loaded profile data. GrantPermission runs an SDK login for a
 * missing permission and then starts a profile refresh so that later checks see the new state.
 * IsBusy is true while either this object or its profile data is working.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Facebook.Unity;

using UnityEngine;

namespace ZalviZo
{
	public class FacebookPlayer
	{
	    private bool m_busy;
	    private FacebookProfileData m_profileData;
    
	    public bool IsBusy
	    {
	        get
	        {
	            return (m_busy || m_profileData.IsBusy);
	        }
	    }

	    public FacebookProfileData ProfileData
	    {
	        get
	        {
	            return m_profileData;
	        }
	    }

	    public FacebookPlayer()
	    {
	        // "me" is the Graph API alias for the logged-in user.
	        m_profileData = new FacebookProfileData("me", "name,gender,scores,permissions");
	    }

	    public IEnumerator DoPost(Texture2D texture, FacebookCallback callback)
	    {
	        m_busy = true;        
	        var wwwForm = new WWWForm();
	        // EncodeToPNG needs a readable texture.
	        byte[] texturePng = texture.EncodeToPNG();
	        wwwForm.AddBinaryData("image", texturePng, "Picture.png");

	        // Form data makes the waiter POST, and it may ask for publish_actions first.
	        FacebookAPIWaiter apiWaiter = new FacebookAPIWaiter("me/photos?source=Picture.png", wwwForm);
	        while (!apiWaiter.IsDone())
	        {
	            yield return null;
	        }

	        m_busy = false; // Busy with internal post, trigger on success
	
	        if (callback != null)
	        {
	            // The callback gets false both for a failed upload and when no user was logged in.
	            callback(apiWaiter.WasSuccess());
	        }
	    }
   
	    public bool HasPermission(string permissionId)
	    {
	        DebugLog.Log("[FacebookPlayer] Has permission " + permissionId + "?");
	        // The permissions field is expected to look like
	        // {"data":[{"permission":"publish_actions","status":"granted"}]}; without it the
	        // method returns false.
	        if (ProfileData.HasField("permissions"))
	        {
	            var values = ProfileData.ValueForField("permissions") as Dictionary<string, object>;
	            if (values.ContainsKey("data"))
	            {
	                var list = values["data"] as List<object>;
	                foreach (Dictionary<string, object> entry in list)
	                {
	                    string permissionStr = (string)entry["permission"];
	                    bool idMatches = (permissionStr == permissionId);
	                    bool isGranted = ((string)entry["status"] == "granted");
                    
	                    DebugLog.Log("[FacebookPlayer] Permission: " + permissionStr + ":[ matches: " + idMatches + ", granted: " + isGranted + "]");
	                    // Only an entry that both matches the id and is granted returns true; a
	                    // declined match keeps the scan going.
	                    if (idMatches && isGranted)
	                    {
	                        return true;
	                    }
	                }
	            }
	        }
        
	        return false;
	    }

	    public void GrantPermission(string permissionId, Action callback = null)
	    {
	        // When the permission is already granted, no login happens and the callback runs at
	        // once.
	        if (!HasPermission(permissionId))
	        {
	            m_busy = true;

	            FacebookDelegate<ILoginResult> minimalPrivsCallbackAction = delegate(ILoginResult result)
	            {
	                m_busy = false;
	
	                if (!string.IsNullOrEmpty(result.Error))
	                {
	                    DebugLog.LogWarning("[FacebookPlayer] GrantPermission Failed. Reason: " + result.Error);	
	                }
	                else
	                {
	                    DebugLog.Log("[FacebookPlayer] GrantPermission Succeeded: " + result.RawResult);
                    
	                    // FacebookPlayer is not a MonoBehaviour, so the refresh runs on the
	                    // manager. The refresh is started but not awaited, so the callback below
	                    // may run before the new permissions arrive.
	                    Singleton<FacebookManager>.Instance.StartCoroutine(ProfileData.RefreshProfileData());
	                }
	
	                // The callback runs after failures too, so callers cannot tell from it alone
	                // whether the permission was granted.
	                if (callback != null)
	                {
	                    callback();
	                }
	            };

	            if (permissionId.Contains("publish_actions"))
	            {
	                // A comma-separated id such as "publish_actions,user_friends" becomes two
	                // permission entries in one login request.
	                FB.LogInWithPublishPermissions(permissionId.Split(",".ToCharArray()), minimalPrivsCallbackAction);
	            }
	            else
	            {
	                FB.LogInWithReadPermissions(permissionId.Split(",".ToCharArray()), minimalPrivsCallbackAction);
	            }
	        }
	        else if (callback != null)
	        {
	            callback();
	        }
	    }
	}
}
