/*
 * Sends the status bar's back button to the configured screen while this component is enabled,
 * subscribing on enable and unsubscribing on disable.
 */
using UnityEngine;

public class BackButtonScreenChange : MonoBehaviour
{
    [SerializeField] private ZalviZo.UIScreen m_toScreen;

    private void OnEnable()
    {
        StatusBar.Instance.OnBackButtonClick += BackButtonClick;
    }

    private void OnDisable()
    {
        StatusBar.Instance.OnBackButtonClick -= BackButtonClick;
    }

    private void BackButtonClick()
    {
        ZalviZo.UIScreenManager.Instance.ShowScreen(m_toScreen, null, false);
    }
}
