/*
 * One button per language, identified by m_languageToken, that highlights itself while that
 * language is selected and switches to it on click. Awake hooks the click and sets the initial
 * background; Update polls the selected language each frame and swaps the backgrounds only when
 * the selection changes, tracked by m_wasSelected. A click sets the matching supported language,
 * quits any level, clears the board group and category selection, dismisses the popup and returns
 * to StartScreen.
 */
using ZalviZo;
using UnityEngine;

public class LanguageSelectionButton : MonoBehaviour
{
    [SerializeField]
    private string m_languageToken;
    [SerializeField]
    private tk2dUIItem m_uiItem;
    [SerializeField]
    GameObject m_backgroundEnabled;
    [SerializeField]
    GameObject m_backgroundDisabled;

    /// <summary>
    /// Last applied highlight state, so SetBackgroundEnabled runs only on a change rather than
    /// every frame.
    /// </summary>
    private bool m_wasSelected = false;

    void Awake()
    {
        m_uiItem.OnClick += OnClick;

        if (Singleton<LanguagePackSelection>.Instance.GetSelectedLanguageUniqueId() == m_languageToken)
        {
            SetBackgroundEnabled(true);
            m_wasSelected = true;
        }
        else
        {
            SetBackgroundEnabled(false);
            m_wasSelected = false;
        }

    }

    void Update()
    {
        if (Singleton<LanguagePackSelection>.Instance.GetSelectedLanguageUniqueId() == m_languageToken)
        {
            if (m_wasSelected == false)
            {
                SetBackgroundEnabled(true);
                m_wasSelected = true;
            }
        }
        else
        {
            if (m_wasSelected == true)
            {
                SetBackgroundEnabled(false);
                m_wasSelected = false;
            }
        }
    }

    void SetBackgroundEnabled(bool enabled)
    {
        m_backgroundEnabled.SetActive(enabled);
        m_backgroundDisabled.SetActive(!enabled);
    }

    void OnClick()
    {
        // With no matching token SetLanguage is not called but the reset below still happens; if
        // several entries match, each is set in turn and the last wins.
        foreach (LanguagePackSelection.LanguageTypeSelection type in Singleton<LanguagePackSelection>.Instance.GetSupportedLanguages())
        {
            if (type.m_uniqueIdentifier == m_languageToken)
            {
                Singleton<LanguagePackSelection>.Instance.SetLanguage(type);
            }
        }

        Singleton<GameState>.Instance.OnLevelQuit();
        // With both selections cleared, the in-game and level select screens skip their
        // back-button registration on their next enable.
        Singleton<GameState>.Instance.SelectBoardGroup(null);
        Singleton<GameState>.Instance.SelectCategoryGroup(null);

        Singleton<UIPopupManager>.Instance.DismissCurrentPopup();
        Singleton<UIScreenManager>.Instance.ShowScreen("StartScreen");
    }
}
