/*
 * Drives one pack button in a category list. It shows the pack's number label, locked or unlocked
 * art, and either a completed badge or a count of finished boards. SetUp stores the category and
 * pack and calls Refresh. Refresh wires the click, tints the pack, builds the label and then calls
 * RefreshProgress, which can also be called alone to update the lock and completion state. A click
 * selects the category and pack in GameState, moves to the lowest selectable screen and posts an
 * audio event.
 */
using ZalviZo;
using UnityEngine;
using WingroveAudio;

public class BoardGroupButton : MonoBehaviour
{
    /// <summary>
    /// Filled with the completed and total board counts, so 3 of 10 gives "3 / 10".
    /// </summary>
    [SerializeField] private string m_completionTextFormat = "{0} / {1}";
    [SerializeField][NamedText] private string m_textFormat = "PACK {0}";
    [SerializeField] private tk2dUIItem m_uiItem;
    [SerializeField] private GameObject m_lockedHierachy;
    [SerializeField] private GameObject m_unlockedHierachy;
    [SerializeField] private tk2dTextMesh m_completionStatusText;
    [SerializeField] private GameObject m_incompleteHierarchy;
    [SerializeField] private GameObject m_completeHierarchy;
    [SerializeField] private tk2dTextMesh[] m_numberText;
    private BoardGroup m_group;
    private CategoryGroup m_catGroup;
    private ResourcesTextureCache.LoadedTextureAsset m_loadedTextureAsset;

    public void SetUp(CategoryGroup catGroup, BoardGroup group, bool isUnlocked)
    {
        m_group = group;
        m_catGroup = catGroup;
        Refresh(isUnlocked);
    }

    public Transform GetBackgroundTransform()
    {
        return gameObject.transform;
    }

    public void RefreshProgress(bool isUnlocked)
    {
        if (m_group != null)
        {
            m_unlockedHierachy.SetActive(isUnlocked);
            m_lockedHierachy.SetActive(!isUnlocked);

            m_unlockedHierachy.SetActive(isUnlocked);
            m_lockedHierachy.SetActive(!isUnlocked);
            int completeBoards = 0;
            BoardTemplate[] templates = m_group.GetBoardTemplates(GameState.Instance.GetGameDataLanguageCode());
            // When the pack reports itself complete, the per-board save lookups are skipped and
            // every board counts as done.
            if (m_group.IsCompleteFast(GameState.Instance.GetGameDataLanguageCode()))
            {
                completeBoards = templates.Length;
            }
            else
            {
                foreach (BoardTemplate template in templates)
                {
                    BoardTemplateProgress progress = SaveDataManager.Instance.GetSaveDataModel().GetLevelProgress(m_group, template);
                    if (progress.IsCompleteFast())
                    {
                        completeBoards++;
                    }
                }
            }

            // A pack with zero templates also lands here, because 0 equals 0.
            if (completeBoards == templates.Length)
            {
                m_completeHierarchy.SetActive(true);
                m_incompleteHierarchy.SetActive(false);
            }
            else
            {
                m_completeHierarchy.SetActive(false);
                m_incompleteHierarchy.SetActive(true);

                m_completionStatusText.text = string.Format(m_completionTextFormat, completeBoards, templates.Length);
            }
        }
    }

    public void Refresh(bool isUnlocked)
    {
        if (m_group != null)
        {
            // Removing before adding keeps a single subscription when Refresh runs again on a
            // reused button.
            m_uiItem.OnClick -= GoToBoardGroup;
            m_uiItem.OnClick += GoToBoardGroup;
            if (m_catGroup != null)
            {
                m_group.SetColor(m_catGroup.GetCategoryColor());
            }

            // The label number is the pack's 1-based position in its category's BoardGroups. For
            // example, the third pack leaves index at 2, and 3 goes into the localized format.
            int index = 0;
            foreach (BoardGroup otherGroup in m_catGroup.BoardGroups)
            {
                if (otherGroup == m_group)
                {
                    break;
                }
                index++;
            }

            string formatString = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_textFormat);
            foreach (tk2dTextMesh textMesh in m_numberText)
            {
                textMesh.text = string.Format(formatString, (index + 1).ToString());
            }
            RefreshProgress(isUnlocked);
        }
    }

    public BoardGroup GetBoardGroup()
    {
        return m_group;
    }

    private void GoToBoardGroup()
    {
        GameState.Instance.SelectCategoryGroup(m_catGroup);
        GameState.Instance.SelectBoardGroup(m_group);
        GameState.Instance.GoToLowestSelectable(false);
        WingroveRoot.Instance.PostEvent("BoardPackSelect");
    }
}
