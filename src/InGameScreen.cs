/*
 * Runs while the in-game board screen is enabled: it plays a queued foreground fade, registers the
 * status bar back button when both a board group and a category are selected, reports level
 * completion if the loaded board is already solved, and adds in-game debug buttons. OnDisable
 * removes the debug callback and the back handler, using m_isRegisteredForBack so it only
 * unsubscribes what OnEnable subscribed. QueueForegroundFade has to be called before the screen is
 * enabled for the fade to run.
 */
using ZalviZo;
using System.Collections;
using UnityEngine;

public class InGameScreen : MonoBehaviour
{
    [SerializeField]
    private GameObject m_foregroundFader;

    private bool m_isRegisteredForBack = false;
    /// <summary>
    /// Board whose GameObject is activated one frame after the fader is shown; cleared once used.
    /// </summary>
    private LoadedBoard m_willFadeForegroundOut;

    private void OnEnable()
    {
        if (m_willFadeForegroundOut != null)
        {
            StartCoroutine(DoFade());
        }
        else
        {
            m_foregroundFader.SetActive(false);
        }

        if (Singleton<GameState>.Instance.GetCurrentlySelectedBoardGroup() != null && Singleton<GameState>.Instance.GetCurrentlySelectedCategoryGroup() != null)
        {
            m_isRegisteredForBack = true;
            Singleton<StatusBar>.Instance.OnBackButtonClick += BackButtonClick;
        }
        else
        {
            m_isRegisteredForBack = false;
        }

        // Checking on enable means a board that is already fully solved when the screen appears
        // still triggers OnLevelComplete.
        if (Singleton<BoardManager>.Instance.GetCurrentLoadedBoard().AllSolutionsCorrect())
        {
            Singleton<GameState>.Instance.OnLevelComplete();
        }

        Singleton<DebugPanel>.Instance.RegisterCallback(InGameDebugMenu);
    }

    private void InGameDebugMenu()
    {
        if (GUILayout.Button("Complete current level"))
        {
            Singleton<BoardManager>.Instance.GetCurrentLoadedBoard().Complete(false);
        }

        if (GUILayout.Button("Complete current level and move on"))
        {
            Singleton<BoardManager>.Instance.GetCurrentLoadedBoard().Complete(true);
        }
    }

    private void OnDisable()
    {
        // DebugPanel may be null at disable time, in which case deregistration is skipped.
        if (Singleton<DebugPanel>.Instance != null)
        {
            Singleton<DebugPanel>.Instance.DeRegisterCallback(InGameDebugMenu);
        }

        if (m_isRegisteredForBack)
        {
            Singleton<StatusBar>.Instance.OnBackButtonClick -= BackButtonClick;
            m_isRegisteredForBack = false;
        }
    }

    private void BackButtonClick()
    {
        Singleton<GameState>.Instance.OnLevelQuit();
        Singleton<BoardManager>.Instance.HideLoadedBoard();
    }

    public IEnumerator DoFade()
    {
        if (m_willFadeForegroundOut != null)
        {
            m_foregroundFader.SetActive(true);
            // Waiting one frame lets the fader appear before the board is activated.
            yield return null;
            m_willFadeForegroundOut.gameObject.SetActive(true);
            m_willFadeForegroundOut = null;
        }
    }

    public void QueueForegroundFade(LoadedBoard lb)
    {
        // Hides the fader for now; the next OnEnable starts DoFade because a board is queued.
        m_foregroundFader.SetActive(false);
        m_willFadeForegroundOut = lb;
    }
}
