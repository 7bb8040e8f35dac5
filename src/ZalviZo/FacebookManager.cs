/*
 * Owns the game's Facebook SDK session. Start initialises the SDK; then, whenever a user is logged
 * in, InitialiseProfile loads the player profile and the friend list and raises
 * OnLogInStateChanged(true) once both are fetched. FacebookLogin runs the SDK login from a
 * coroutine that waits for initialisation and ends by running InitialiseProfile. FacebookLogout
 * waits for any login or profile load in progress, then clears the profile and friend list and
 * raises OnLogInStateChanged(false). These paths share m_loggingIn, which is true from a
 * successful login until the profile load finishes.
 */
using System.Collections;
using System.Collections.Generic;

using Facebook.Unity;

using UnityEngine;

namespace ZalviZo
{
	public class FacebookManager : Singleton<FacebookManager>
	{
	    /// <summary>
	    /// Raised with true after the profile and friends are loaded and with false after logout.
	    /// </summary>
	    public event System.Action<bool> OnLogInStateChanged;

	    FacebookPlayer m_profile;
	    FacebookFriendList m_friendList;		

	    bool m_isInitialised;	
	    bool m_loggingIn;

	    bool m_hasFriendsScores;
    
	    /*
			Initialisation
			- Init Facebook SDK
			- Check if logged in (auto-accepts token if exists)
			- Store static data container about complete info of:
				- User
				- Friends


			NOTE: Always check IsInitialising before doing any request on this manager - it WILL break
				if we just start calling things before this is ready
				
				This is a singleton for a reason.
		*/

	    public bool IsInitialising
	    {
	        get
	        {
	            return !m_isInitialised;
	        }
	    }
	
	    public FacebookPlayer Profile
	    {
	        get
	        {
	            return m_profile;
	        }
	    }

	    public FacebookFriendList FriendList
	    {
	        get
	        {
	            return m_friendList;
	        }
	    }

	    public bool IsLoggedInToFacebook()
	    {
	        return FB.IsLoggedIn;
	    }

	    public bool IsLoggingIn()
	    {
	        return m_loggingIn;
	    }

	    public bool IsInitialised()
	    {
	        return m_isInitialised;
	    }

	    public bool HasInitialisedProfile()
	    {
	        // True only once the profile's own data has arrived; FacebookAPIWaiter checks this
	        // before it asks for publish permission.
	        return (m_isInitialised && Profile != null && Profile.ProfileData != null && Profile.ProfileData.HasData);
	    }
	
	    public bool HasInitialisedFriendList()
	    {
	        // GotData is true after any successful friend refresh, even one with zero friends.
	        return (m_isInitialised && FriendList != null && FriendList.GotData);
	    }
	
	    public void FacebookLogin()
	    {
	        FacebookLogin(null);
	    }
   
	    public void FacebookLogin(System.Action<bool> callback)
	    {
	        FacebookLogin(callback, null);
	    }
    
	    private IEnumerator LogInWithPermissions(IEnumerable<string> permissions, System.Action<IResult> resultFunc)
	    {
	        // LogIn requires a coroutine (not a thread :( )
	        while (!m_isInitialised)
	        {
	            yield return null;
	        }
	
	        // Wraps resultFunc so that it fits the SDK's login callback type.
	        FacebookDelegate<ILoginResult> handleResult = delegate(ILoginResult result)
	        {
	            resultFunc(result);
	        };

	        var requiresPublish = false;
	        if (permissions != null)
	        {
	            foreach (string p in permissions)
	            {
	                // Any "publish_actions" entry switches the whole request to a publish login.
	                // Otherwise, including when permissions is null, a read login is used.
	                requiresPublish |= (p == "publish_actions");
	            }
	        }

	        if (requiresPublish)
	        {
	            FB.LogInWithPublishPermissions(permissions, handleResult);
	        }
	        else
	        {
	            FB.LogInWithReadPermissions(permissions, handleResult);
	        }
	    }
    
	    public void FacebookLogin(System.Action<bool> callback, params string[] additionalPermissions)
	    {
	        // A call made while a login is running, or when a user is already logged in, is
	        // ignored, and its callback is never invoked.
	        if (!m_loggingIn && !FB.IsLoggedIn)
	        {        
	            m_loggingIn = true;
	            StartCoroutine(LogInWithPermissions(
	                additionalPermissions,
	                delegate(IResult result)
	                {
	                    if (result != null)
	                    {
	                        bool success = !result.Cancelled && string.IsNullOrEmpty(result.Error);
	                        // On success m_loggingIn stays true until InitialiseProfile finishes
	                        // loading; on failure or cancel it drops back to false at once.
	                        m_loggingIn = success;

	                        if (callback != null)
	                        {
	                            callback(success);
	                        }
	                    }

	                    // Runs even after a failed login, in which case InitialiseProfile does
	                    // nothing because no user is logged in.
	                    StartCoroutine(InitialiseProfile());
	                }));
	        }
	    }
    
	    public void FacebookLogout()
	    {
	        StartCoroutine(DoLogOut());
	    }

	    public IEnumerator PostScore(int score)
	    {
	        if (FB.IsLoggedIn)
	        {
	            var scoreObject = new Dictionary<string, string>();
	            scoreObject.Add("score", score.ToString());
	            // Sent as POST with the default permission flag, so the waiter may first ask for
	            // publish_actions.
	            FacebookAPIWaiter waiter = new FacebookAPIWaiter("/me/scores", HttpMethod.POST, scoreObject);
	            while (!waiter.IsDone())
	            {
	                yield return null;
	            }
	        }
	    }
	
	    public IEnumerator GetFriendsScores(FacebookDelegate<IGraphResult> callback)
	    {
	        FacebookAPIWaiter waiter = new FacebookAPIWaiter(string.Format("{0}/scores", FB.AppId), HttpMethod.GET);
	        while (!waiter.IsDone())
	        {
	            yield return null;
	        }
	
	        // The response is null when no user is logged in, because the waiter never sent the
	        // call.
	        callback(waiter.GetGraphResponse());
	    }

	    private void Start()
	    {        
	        m_isInitialised = false;
	        // m_isInitialised becomes true only inside this callback, so callers must wait for
	        // IsInitialising to turn false before they use the manager.
	        FB.Init(delegate()
	        {
	            m_isInitialised = true;

	            FB.ActivateApp();
            
	            StartCoroutine(InitialiseProfile());
	        });
	    }
   
	    private IEnumerator InitialiseProfile()
	    {            
	        if (FB.IsLoggedIn)
	        {
	            m_loggingIn = true;

	            DebugLog.Log("[FacebookManager] Logged in - Fetching Profile + Friend Info.");	            

	            // Load up the profile manager
	            if (m_profile == null)
	            {
	                m_profile = new FacebookPlayer();
	                // Yielding on the nested coroutine loads the profile completely before the
	                // friend list request starts.
	                yield return StartCoroutine(m_profile.ProfileData.RefreshProfileData());	
	            }

	            // Load up the friend list
	            if (m_friendList == null)
	            {
	                m_friendList = new FacebookFriendList();
	                yield return StartCoroutine(m_friendList.RefreshFriendData());
	            }
	
	            DebugLog.Log("[FacebookManager] Logged in + Fetched all Data.");
            
	            m_loggingIn = false;
	
	            if (OnLogInStateChanged != null)
	            {
	                OnLogInStateChanged(true);
	            }		
	        }
	    }

	    private IEnumerator DoLogOut()
	    {
	        DebugLog.Log("[FacebookManager] DoLogOut");	        
	        // Waiting here keeps m_profile and m_friendList from being cleared while
	        // InitialiseProfile is still filling them.
	        while (m_loggingIn)
	        {
	            yield return null;
	        }
        
	        FB.LogOut();
	
	        m_loggingIn = false;
	        m_profile = null;
	        m_friendList = null;

	        DebugLog.Log("[FacebookManager] DoLogOut Complete");

	        if (OnLogInStateChanged != null)
	        {
	            OnLogInStateChanged(false);
	        }        
	    }
	}
}
