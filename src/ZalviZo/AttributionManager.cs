using System;
using System.Collections.Generic;
using UnityEngine;
using com.adjust.sdk;

namespace ZalviZo
{
    public class AttributionManager : Singleton<AttributionManager>
    {
        [SerializeField] string m_appTokenIOS;
        [SerializeField] string m_appTokenAndroid;

        [SerializeField] bool m_enableFacebookAttribution;

        [SerializeField] List<AttributionEvent> m_events;

        public List<AttributionEvent> AllEvents
        {
            get { return m_events; }
        }

        /// <summary>
        /// Linear search. The first match wins on duplicate names, and null is returned when none
        /// match.
        /// </summary>
        public AttributionEvent EventForName(string name)
        {
            foreach (AttributionEvent aae in m_events)
            {
                if (aae.Name == name)
                {
                    return aae;
                }
            }
            return null;
        }

        /// <summary>
        /// A null or empty name posts nothing. An unknown name reaches the overload below as null
        /// and is logged there.
        /// </summary>
        public void PostUniqueEvent(string eventNameReference)
        {
            if (!String.IsNullOrEmpty(eventNameReference))
            {
                AttributionEvent aae = EventForName(eventNameReference);
                PostUniqueEvent(aae);
            }
            else
            {
                DebugLog.LogWarning("[AdjustAttribution] Post Unique Event - eventNameReference == null, not sending any attribution.");
            }
        }
        /// <summary>
        /// ActivatedApp is logged before every event passed here.
        /// </summary>
        public void PostNonUniqueFacebookEvent(String facebookEvent, float? value, Dictionary<string, object> parameters)
        {
            // adds fb_mobile_activate_app to all events
            Facebook.Unity.FB.LogAppEvent(Facebook.Unity.AppEventName.ActivatedApp);

            Facebook.Unity.FB.LogAppEvent(facebookEvent, value, parameters);
        }

        /// <summary>
        /// Posts at most once per install per Name, tracked by the "Attribution_" + Name flag.
        /// Events sharing a Name share the flag.
        /// </summary>
        public void PostUniqueEvent(AttributionEvent aae)
        {
            if (aae != null)
            {
                int hasBeenPosted = PlayerPrefsWrapper.GetInt("Attribution_" + aae.Name);
                if (hasBeenPosted == 0)
                {
                    DebugLog.Log("[AdjustAttribution] Posting Unique Event - " + aae.Name);
                    if (m_enableFacebookAttribution && aae.FacebookAttributionEvent)
                    {
                        Facebook.Unity.FB.LogAppEvent(aae.Name);
                    }
                    Adjust.trackEvent(aae.GetEvent());
                    // The flag is written and saved only after tracking. If trackEvent throws, the
                    // event is retried on the next call.
                    PlayerPrefsWrapper.SetInt("Attribution_" + aae.Name, 1);
                    PlayerPrefsWrapper.Save();
                }
            }
            else
            {
                DebugLog.LogWarning("[AdjustAttribution] PostEvent - AdjustAttributionEvent == null, not sending any attribution.");
            }
        }

        // Use this for initialization
        void Start()
        {
            #if UNITY_IOS
            string appToken = m_appTokenIOS;
            #else
            string appToken = m_appTokenAndroid;
            #endif

            // Sandbox when the build profile uses development servers, Production otherwise.
            if(Singleton<BuildConfig>.Instance.GetCurrentBuildProfile().m_useDevelopmentServers)
            {
                AdjustConfig adjustConfigDevelopment = new AdjustConfig(appToken, AdjustEnvironment.Sandbox);
                Adjust.start(adjustConfigDevelopment);
            }
            else
            {
                AdjustConfig adjustConfigProduction = new AdjustConfig(appToken, AdjustEnvironment.Production);
                Adjust.start(adjustConfigProduction);                
            }
        }
    }
}
