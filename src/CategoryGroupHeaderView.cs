/*
 * Displays one category header with its localized title, category colour and lock state, and below
 * it one button for each pack that is valid for the current game-data language. Pack buttons come
 * from PoolManager and are kept in m_spawnedObjects, so later refreshes reuse them in order.
 * Surplus buttons go back to the pool, and FixedLayout then repositions the children. SetUp runs
 * the full rebuild, while RefreshProgress only pushes the lock state to the existing buttons.
 */
using System.Collections.Generic;
using UnityEngine;

public class CategoryGroupHeaderView : MonoBehaviour
{
    [SerializeField] private GameObject m_lockedHierarchy;
    [SerializeField] private GameObject m_unlockedHierarchy;
    [SerializeField] private tk2dTextMesh[] m_textMesh;
    [SerializeField] private tk2dBaseSprite[] m_backgroundSprites;
    [SerializeField] private Transform m_groupTransform;
    [SerializeField] private GameObject m_boardGroupPrefab;
    private bool m_isUnlocked;
    private CategoryGroup m_group;

    //Pool
    private List<GameObject> m_spawnedObjects = new List<GameObject>();

    private void Start()
    {
    }

    public void SetUp(CategoryGroup group, bool isUnlocked)
    {
        m_isUnlocked = isUnlocked;
        m_group = group;
        Refresh();
    }

    private void RespawnSubObjects()
    {
        string languageId = GameState.Instance.GetGameDataLanguageCode();
        int spawnedIndex = 0;
        // spawnedIndex counts only language-valid packs. With packs A, B and C where B is invalid,
        // A takes slot 0 and C takes slot 1.
        for (int i = 0; i < m_group.BoardGroups.Length; ++i)
        {
            BoardGroup group = m_group.BoardGroups[i];
            if (group.IsValidForLanguage(languageId))
            {
                GameObject groupObj = null;

                if (spawnedIndex < m_spawnedObjects.Count)
                {
                    groupObj = m_spawnedObjects[spawnedIndex];
                }
                else
                {
                    groupObj = PoolManager.Instance.GetFromPool(m_boardGroupPrefab);
                }

                Transform t = groupObj.GetComponent<Transform>();
                t.parent = m_groupTransform;
                BoardGroupButton button = groupObj.GetComponent<BoardGroupButton>();
                button.SetUp(m_group, group, m_isUnlocked);

                // A newly pooled object is appended only after its SetUp, at the position
                // spawnedIndex points to.
                if (spawnedIndex >= m_spawnedObjects.Count)
                {
                    m_spawnedObjects.Add(groupObj);
                }
                spawnedIndex++;
            }
        }

        // Buttons left over from a category with more packs go back to the pool.
        while (m_spawnedObjects.Count > spawnedIndex)
        {
            // Each removal at spawnedIndex shifts the next leftover down, so the loop ends with
            // exactly spawnedIndex entries.
            PoolManager.Instance.ReturnToPool(m_spawnedObjects[spawnedIndex]);
            m_spawnedObjects.RemoveAt(spawnedIndex);
        }

        FixedLayout layout = m_groupTransform.GetComponent<FixedLayout>();
        layout.RepositionChildren();
    }

    public Transform GetTransformFor(BoardGroup bg)
    {
        foreach (GameObject child in m_spawnedObjects)
        {
            BoardGroupButton button = child.GetComponent<BoardGroupButton>();
            if (button.GetBoardGroup() == bg)
            {
                return button.GetBackgroundTransform();
            }
        }

        // Null when no spawned button holds that pack, for example one skipped for the current
        // language.
        return null;
    }

    /// <summary>
    /// The title, colour and button set stay as the last Refresh left them.
    /// </summary>
    public void RefreshProgress(bool isUnlocked)
    {
        m_isUnlocked = isUnlocked;
        if (m_group != null)
        {
            m_lockedHierarchy.SetActive(!m_isUnlocked);
            m_unlockedHierarchy.SetActive(m_isUnlocked);

            foreach (GameObject groupObject in m_spawnedObjects)
            {
                BoardGroupButton button = groupObject.GetComponent<BoardGroupButton>();
                button.RefreshProgress(m_isUnlocked);
            }
        }
    }
    private void Refresh()
    {
        if (m_group != null)
        {
            foreach (tk2dTextMesh textMesh in m_textMesh)
            {
                textMesh.text = ZalviZo.Singleton<ZalviZo.LanguageProvider>.Instance.GetNamedTextImmediate(m_group.CategoryTitle).ToUpper();
            }
            m_lockedHierarchy.SetActive(!m_isUnlocked);
            m_unlockedHierarchy.SetActive(m_isUnlocked);

            for (int i = 0; i < m_backgroundSprites.Length; ++i)
            {
                m_backgroundSprites[i].color = m_group.GetCategoryColor();
            }
            RespawnSubObjects();
        }
    }

    public CategoryGroup GetCategoryGroup()
    {
        return m_group;
    }
}
