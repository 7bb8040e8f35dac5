/*
 * Shows one of three hierarchies to match the Google Play Games connection state: logged out,
 * logging in or logged in. Awake and every Update read the manager's State, and the login and
 * logout entry points refresh straight after calling the manager. On builds whose Android store is
 * not Google Play, the whole object deactivates itself instead.
 */
using UnityEngine;
using ZalviZo;

namespace ZalviZo
{
    public class GooglePlayHierarchyActivator : MonoBehaviour
    {
        [SerializeField] private GameObject m_loggedInHierarchy = null;
        [SerializeField] private GameObject m_loggedOutHierarchy = null;
        [SerializeField] private GameObject m_busyHierarchy = null;

        /// <summary>
        /// Refreshing right after the call shows the busy hierarchy in the same frame, because
        /// LogIn sets LoggingIn before authentication completes.
        /// </summary>
        public void DoLogin()
        {
            Singleton<GooglePlayServicesManager>.Instance.LogIn();
            Update();
        }

        /// <summary>
        /// LogOut sets State to LoggedOut synchronously, so this refresh shows the logged-out
        /// hierarchy at once.
        /// </summary>
        public void DoLogout()
        {
            Singleton<GooglePlayServicesManager>.Instance.LogOut();
            Update();
        }

        /// <summary>
        /// Refreshing in Awake sets the right hierarchy before the first Update, and deactivates
        /// the object early on non-Google Play builds.
        /// </summary>
        private void Awake()
        {
            Update();
        }

        private void Update()
        {
            if (Singleton<BuildConfig>.Instance.GetCurrentBuildProfile().m_androidAppStore == BuildProfile.AndroidAppStoreType.GooglePlay)
            {
                if (Singleton<GooglePlayServicesManager>.Instance.State == GooglePlayServicesManager.ConnectionState.LoggedOut)
                {
                    if (m_loggedOutHierarchy != null)
                    {
                        m_loggedOutHierarchy.SetActive(true);
                    }

                    if (m_busyHierarchy != null)
                    {
                        m_busyHierarchy.SetActive(false);
                    }

                    if (m_loggedInHierarchy != null)
                    {
                        m_loggedInHierarchy.SetActive(false);
                    }
                }

                else if (Singleton<GooglePlayServicesManager>.Instance.State == GooglePlayServicesManager.ConnectionState.LoggingIn)
                {
                    if (m_loggedOutHierarchy != null)
                    {
                        m_loggedOutHierarchy.SetActive(false);
                    }

                    if (m_busyHierarchy != null)
                    {
                        m_busyHierarchy.SetActive(true);
                    }

                    if (m_loggedInHierarchy != null)
                    {
                        m_loggedInHierarchy.SetActive(false);
                    }
                }

                else if (Singleton<GooglePlayServicesManager>.Instance.State == GooglePlayServicesManager.ConnectionState.LoggedIn)
                {
                    if (m_loggedOutHierarchy != null)
                    {
                        m_loggedOutHierarchy.SetActive(false);
                    }

                    if (m_busyHierarchy != null)
                    {
                        m_busyHierarchy.SetActive(false);
                    }

                    if (m_loggedInHierarchy != null)
                    {
                        m_loggedInHierarchy.SetActive(true);
                    }
                }
            }
            else
            {
                // Deactivating the object also stops Update, so this check is not repeated.
                gameObject.SetActive(false);
            }   
        }
    }
}
