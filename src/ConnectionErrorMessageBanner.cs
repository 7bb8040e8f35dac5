/*
 * Singleton banner that starts hidden on Awake and is shown through CustomActivate when
 * ShowMessage is called.
 */
using ZalviZo;
using UnityEngine;

public class ConnectionErrorMessageBanner : Singleton<ConnectionErrorMessageBanner> {
    [SerializeField] private GameObject m_messageHierarchy;
    
	private void Awake ()
    {
        m_messageHierarchy.SetActive(false);
    }

    public void ShowMessage()
    {
        m_messageHierarchy.CustomActivate(true);
    }
}
