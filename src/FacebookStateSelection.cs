/*
 * Each frame, asks the Facebook manager singleton for its login state and shows one of three
 * assigned objects, for logged in, logging in or logged out, while hiding the other two.
 * Unassigned fields are skipped, so any of the three can be left empty.
 */
using UnityEngine;
using ZalviZo;

public class FacebookStateSelection : MonoBehaviour
{
    [SerializeField] private GameObject m_showIfLoggedIn = null;
    [SerializeField] private GameObject m_showIfLoggedOut = null;
    [SerializeField] private GameObject m_showIfLoggingIn = null;

    /// <summary>
    /// Polled every frame rather than driven by events, so the display catches up with the manager
    /// on the next frame. The logged-in check comes first, so if both queries report true the
    /// logged-in object wins.
    /// </summary>
    private void Update()
    {
        if (Singleton<FacebookManager>.Instance.IsLoggedInToFacebook())
        {
            if (m_showIfLoggedOut != null)
            {
                m_showIfLoggedOut.SetActive(false);
            }

            if (m_showIfLoggingIn != null)
            {
                m_showIfLoggingIn.SetActive(false);
            }

            if (m_showIfLoggedIn != null)
            {
                m_showIfLoggedIn.SetActive(true);
            }
        }
        else if (Singleton<FacebookManager>.Instance.IsLoggingIn())
        {
            if (m_showIfLoggedIn != null)
            {
                m_showIfLoggedIn.SetActive(false);
            }

            if (m_showIfLoggedOut != null)
            {
                m_showIfLoggedOut.SetActive(false);
            }

            if (m_showIfLoggingIn != null)
            {
                m_showIfLoggingIn.SetActive(true);
            }
        }
        else
        {
            if (m_showIfLoggedIn != null)
            {
                m_showIfLoggedIn.SetActive(false);
            }

            if (m_showIfLoggingIn != null)
            {
                m_showIfLoggingIn.SetActive(false);
            }

            if (m_showIfLoggedOut != null)
            {
                m_showIfLoggedOut.SetActive(true);
            }
        }
    }
}
