/*
 * Shows one board thumbnail in the currently selected pack, with its solved, locked and clickable
 * state taken from save progress, and loads the image through the texture cache. OnClick uses the
 * template and flags that SetUp sets, and OnDestroy hands the cached texture back.
 */
using ZalviZo;
using UnityEngine;

public class BoardTemplateButton : MonoBehaviour
{
    [SerializeField] private tk2dUIItem m_uiItem;
    [SerializeField] private GameObject m_lockedPlate;
    [SerializeField] private Renderer m_imageRenderer;
    [SerializeField] private GameObject m_solvedHierarchy;
    bool m_isUnlocked;
    bool m_isComplete;
    BoardTemplate m_template;
    BoardTemplateProgress m_progress;
    ResourcesTextureCache.LoadedTextureAsset m_cachedTexture;

    public void SetUp(int boardIndex)
    {
        BoardGroup boardGroup = GameState.Instance.GetCurrentlySelectedBoardGroup();
        string languageId = GameState.Instance.GetGameDataLanguageCode();
        m_template = boardGroup.GetBoard(languageId, boardIndex);
        m_progress = SaveDataManager.Instance.GetSaveDataModel().GetLevelProgress(boardGroup, m_template);

        bool solved = m_isComplete = m_progress == null ? false : m_progress.IsCompleteFast();

        // Progress that is not yet flagged complete is checked against the template. A match sets
        // its Complete flag, so later fast checks succeed.
        if (!solved && m_progress.IsComplete(m_template))
        {
            m_progress.Complete = true;
            solved = m_isComplete = true;
        }

        m_solvedHierarchy.SetActive(solved);

        // A board is playable if it is at or before the last unlocked index, already complete, or
        // the build profile unlocks all levels. With a last unlocked index of 4, board 5 stays
        // locked unless it is solved.
        m_isUnlocked = boardIndex <= boardGroup.GetLastBoardIndexUnlocked(languageId) ||
                       m_progress.IsComplete(m_template) ||
                       BuildConfig.Instance.GetCurrentBuildProfile().m_unlockAllLevels;
        m_lockedPlate.SetActive(!m_isUnlocked);
        if (m_isUnlocked && !solved)
        {
            m_uiItem.gameObject.SetActive(true);
        }
        else
        {
            m_uiItem.gameObject.SetActive(false);
        }
        
        m_cachedTexture = ResourcesTextureCache.Instance.LoadTexture(m_template.GetTextureReference(), false);
        
        RendererUtils.SafeSwitchTexture(m_imageRenderer, m_cachedTexture.m_texture);
    }

    private void Start()
    {
        m_uiItem.OnClick += OnClick;
    }

    void OnDestroy()
    {
        if (m_cachedTexture != null && ResourcesTextureCache.Instance != null)
        {
            ResourcesTextureCache.Instance.UnloadTexture(m_cachedTexture);
        }
    }

    public void FakeClick()
    {
        OnClick();
    }

    private void OnClick()
    {
        // Repeats the unlocked and unsolved test, so FakeClick cannot load a locked or solved
        // board.
        if (m_isUnlocked && !m_isComplete)
        {
            GameState.Instance.LoadLevel(m_template);
        }
    }
}
