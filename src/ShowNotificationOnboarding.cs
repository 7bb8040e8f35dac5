/*
 * Singleton holding an inspector-assigned popup object and two integer level settings.
 */
using UnityEngine;

public class ShowNotificationOnboarding : ZalviZo.Singleton<ShowNotificationOnboarding> {



    [SerializeField]
    private GameObject m_popUp;

    [SerializeField]
    private int m_firstShowAfterLevel;

    [SerializeField]
    private int m_showAfterNumberOfLevels;

    public void OnLevelComplete()
    {
    }
}
