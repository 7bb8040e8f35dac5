/*
 * Waits one frame, then every frame until SystemLoader reports it is initialised, before showing
 * the next screen by its object name and deactivating the splash fade.
 */
using ZalviZo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadingScreen : MonoBehaviour {

    [SerializeField]
    private BoardGroup m_tutorialLevels;
    [SerializeField]
    private GameObject m_splashScreenFade;    
    [SerializeField]
    private GameObject m_nextScreen;

    private IEnumerator Start()
    {
        // Wait 1 frame
        yield return null;

        while (!Singleton<SystemLoader>.Instance.IsInitialised())
        {
            yield return null;
        }

        Singleton<UIScreenManager>.Instance.ShowScreen(m_nextScreen.name);
        // The splash fade is turned off after the next screen has been requested.
        m_splashScreenFade.CustomActivate(false, 0.0f);
    }
}
