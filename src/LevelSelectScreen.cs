/*
 * Handles the level select screen's enable and disable. On enable it subscribes to the status bar
 * back button when a board group and a category are both selected, and shows the solved indicator
 * if the current board group is complete for the game data language. OnDisable unsubscribes only
 * if OnEnable subscribed.
 */
using ZalviZo;
using UnityEngine;

public class LevelSelectScreen : MonoBehaviour
{
    [SerializeField]
    private GameObject m_solvedIndicator;
    [SerializeField]
    private LevelSelectSpawner m_levelSelection;

    private bool m_isRegisteredForBack = false;

    private void OnEnable()
    {
        if (Singleton<GameState>.Instance.GetCurrentlySelectedBoardGroup() != null && Singleton<GameState>.Instance.GetCurrentlySelectedCategoryGroup() != null)
        {
            m_isRegisteredForBack = true;
            Singleton<StatusBar>.Instance.OnBackButtonClick += BackButtonClick;
        }
        else
        {
            m_isRegisteredForBack = false;
        }

        var currentBoardGroup = Singleton<GameState>.Instance.GetCurrentlySelectedBoardGroup();
        if (currentBoardGroup != null)
        {
            string languageCode = Singleton<GameState>.Instance.GetGameDataLanguageCode();
            // Completion is judged for the current game data language code.
            m_solvedIndicator.SetActive(currentBoardGroup.IsComplete(languageCode));
        }
    }

    private void OnDisable() 
    {
        if (m_isRegisteredForBack)
        {
            Singleton<StatusBar>.Instance.OnBackButtonClick -= BackButtonClick;
            m_isRegisteredForBack = false;
        }
    }

    private void BackButtonClick()
    {
        // Back only tells GameState that the level was quit.
        Singleton<GameState>.Instance.OnLevelQuit();
    }
}
