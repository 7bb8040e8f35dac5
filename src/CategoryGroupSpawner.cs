/*
 * Fills the category list screen. For each category group valid for the current game-data
 * language, it reuses or pools a header view and sets it up. It then lays out the children,
 * measures the scroll content and scrolls to the first unfinished category. A category is unlocked
 * only when the previous valid category is complete, and the first one is always unlocked. Hide
 * deactivates the object and calls back at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZalviZo;
using UnityEngine;

public class CategoryGroupSpawner : ScreenItemSpawner
{
    [SerializeField] private Transform m_groupTransform;
    [SerializeField] private GameObject m_categoryGroupPrefab;
    [SerializeField] private tk2dUIScrollableArea m_scrollArea;
    
    //Pool
    private List<GameObject> m_spawnedObjects = new List<GameObject>();

    public override void Show(float? delay, ActivatorCallback callback)
    {
      StopAllCoroutines();
      // Refresh contains no waiting yield, so it runs to its end, callback included, inside this
      // call.
      StartCoroutine(Refresh(callback));
    }

    public override void Hide(ActivatorCallback callback)
    {
        gameObject.SetActive(false);
        if (callback != null)
        {
            callback();
        }
    }

    public override bool IsActive()
    {
        return gameObject.activeSelf;
    }

    private IEnumerator Refresh(ActivatorCallback callback)
    {
        List<CategoryGroup> categoryGroups = GameData.Instance.GetAllCategoryGroups();
        bool previousCategoryGroupWasComplete = true;
        // The container stays hidden while the headers are rebuilt and is shown again before the
        // layout pass.
        m_groupTransform.gameObject.SetActive(false);
        string languageId = GameState.Instance.GetGameDataLanguageCode();

        int spawnedIndex = 0;

        for (int cgIndex = 0; cgIndex < categoryGroups.Count; ++cgIndex)
        {
            if (categoryGroups[cgIndex].IsValidForLanguage(languageId))
            {
                GameObject cgObj = null;
                if (spawnedIndex < m_spawnedObjects.Count)
                {
                    cgObj = m_spawnedObjects[spawnedIndex];
                }
                else
                {
                    cgObj = PoolManager.Instance.GetFromPool(m_categoryGroupPrefab);
                    m_spawnedObjects.Add(cgObj);
                }

                Transform t = cgObj.GetComponent<Transform>();
                t.parent = m_groupTransform;
                CategoryGroup cg = categoryGroups[cgIndex];
                CategoryGroupHeaderView button = cgObj.GetComponent<CategoryGroupHeaderView>();
                button.SetUp(cg, previousCategoryGroupWasComplete);
                // This category's completion decides whether the next valid one is unlocked;
                // invalid categories leave the value unchanged.
                previousCategoryGroupWasComplete = cg.IsCompleteFast();
                spawnedIndex++;
            }
            else
            {
                // An invalid category destroys the header sitting in the current slot, if there is
                // one, so the next valid category takes that slot.
                if (spawnedIndex < m_spawnedObjects.Count)
                {
                    DestroyImmediate(m_spawnedObjects[spawnedIndex]);
                    m_spawnedObjects.RemoveAt(spawnedIndex);
                }
            }
        }

        m_groupTransform.gameObject.SetActive(true);
        FixedLayout layout = m_groupTransform.GetComponent<FixedLayout>();
        layout.RepositionChildren();
        // Measured after RepositionChildren, so the length reflects the new layout.
        m_scrollArea.ContentLength = m_scrollArea.MeasureContentLength();

        ScrollToGroup();

        if (callback != null)
        {
            callback();
        }

        yield break;
    }

    private void ScrollToGroup()
    {
        if (!BuildConfig.Instance.GetCurrentBuildProfile().m_unlockAllLevels)
        {
            bool previousComplete = true;
            for (int i = 0; i < m_spawnedObjects.Count; ++i)
            {
                GameObject groupHeader = m_spawnedObjects[i];
                CategoryGroupHeaderView catHeaderView = groupHeader.GetComponent<CategoryGroupHeaderView>();
                bool complete = catHeaderView.GetCategoryGroup().IsCompleteFast();

                // Targets the first header whose predecessor is complete but which is not complete
                // itself.
                if (previousComplete && !complete)
                {
                    Transform objectTransform = groupHeader.GetComponent<Transform>();
                    float objectYPos = Mathf.Abs(objectTransform.localPosition.y);
                    // Turns the header's depth into a 0 to 1 scroll value. A header at y = -600,
                    // with content length 2000 and visible length 800, gives 600 / 1200 = 0.5.
                    m_scrollArea.Value = objectYPos / (m_scrollArea.ContentLength - m_scrollArea.VisibleAreaLength);
                    break;
                }

                previousComplete = complete;
            }
        }
    }
}
