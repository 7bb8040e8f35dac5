/*
 * Opens the Google Play achievements UI when the button is clicked.
 */
using UnityEngine;

public class GooglePlayAchievementsButton : MonoBehaviour
{
    [SerializeField] private tk2dUIItem m_uiItem;

    private void Start()
    {
        m_uiItem.OnClick += OnClick;
    }

    private void OnClick()
    {
        ZalviZo.GooglePlayServicesManager.Instance.ShowAchievementsUI();
    }
}
