/*
 * Builds the level select grid for the selected board group of the selected category each time it
 * is shown. Show calls Refresh, which stops coroutines, destroys previously spawned buttons,
 * recolours sprites with the category colour, sets the header and section number, spawns one
 * BoardTemplateButton per board for the game data language, repositions them with FixedLayout and
 * then calls the callback. Hide deactivates the object, and OnDisable destroys all spawned
 * buttons.
 */
using ZalviZo;
using System.Collections.Generic;
using UnityEngine;

public class LevelSelectSpawner : CustomActivator
{
    [SerializeField]
    private Transform m_groupTransform;
    [SerializeField]
    private GameObject m_levelSelectPrefab;
    [SerializeField]
    private float m_columnTransitionFactor;
    [SerializeField]
    private int m_numColumns;
    [SerializeField]
    private int m_numRows;
    [SerializeField]
    private tk2dBaseSprite[] m_recolorSprites;
    [SerializeField]
    private tk2dTextMesh m_headerText;
    [SerializeField]
    private tk2dTextMesh m_subHeaderText;
    [SerializeField, NamedText]
    private string m_subHeaderFormat;

    private List<GameObject> m_spawnedObjects = new List<GameObject>();

    /// <summary>
    /// The grid is rebuilt synchronously, and the callback fires at the end of Refresh.
    /// </summary>
    public override void Show(float? delay, ActivatorCallback callback)
    {
        Refresh(callback);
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
        return gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Rows give the main value and columns a smaller offset: with 4 columns, 5 rows and a factor
    /// of 1, index 6 is row 1, column 2, giving 1/5 + 2/20 = 0.3. m_numColumns must be nonzero or
    /// the integer modulo throws.
    /// </summary>
    private float GetT(int index)
    {
        int column = index % m_numColumns;
        int row = index / m_numColumns;

        float vSplit = (float)row / (float)m_numRows;
        float hSplit = (float)column / (float)(m_numColumns * m_numRows) * m_columnTransitionFactor;

        return vSplit + hSplit;
    }

    public override void OnDisable()
    {
        base.OnDisable();

        // DestroyImmediate removes the buttons at once, so a later Refresh starts from an empty
        // parent.
        m_spawnedObjects.ForEach(DestroyImmediate);
        m_spawnedObjects.Clear();
    }

    private void Refresh(ActivatorCallback callback)
    {
        StopAllCoroutines();
        // Both selections must be non-null, since Refresh dereferences them without checks.
        var currentBoardGroup = Singleton<GameState>.Instance.GetCurrentlySelectedBoardGroup();
        var currentCategory = Singleton<GameState>.Instance.GetCurrentlySelectedCategoryGroup();

        m_spawnedObjects.ForEach(DestroyImmediate);
        m_spawnedObjects.Clear();

        foreach (tk2dBaseSprite sprite in m_recolorSprites)
        {
            sprite.color = currentCategory.GetCategoryColor();
        }

        m_headerText.text = Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(currentCategory.CategoryTitle);
        int sectionInCategoryNumber = 0;

        // Counts the groups before the current one; for the third group this gives 2, shown as
        // section 3. If the group is not in the category, the count ends at the total.
        foreach (var boardGroup in currentCategory.BoardGroups)
        {
            if (boardGroup == currentBoardGroup)
                break;

            sectionInCategoryNumber++;
        }

        m_subHeaderText.text = string.Format(Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_subHeaderFormat), sectionInCategoryNumber + 1);

        string languageCode = Singleton<GameState>.Instance.GetGameDataLanguageCode();

        // Each button gets its zero-based board index.
        for (int i = 0; i < currentBoardGroup.GetNumBoards(languageCode); ++i)
        {
            GameObject go = Instantiate(m_levelSelectPrefab);
            Transform goTransform = go.GetComponent<Transform>();
            goTransform.parent = m_groupTransform;

            BoardTemplateButton btn = go.GetComponent<BoardTemplateButton>();

            btn.SetUp(i);

            m_spawnedObjects.Add(go);
        }


        // Runs after all buttons are parented, so the layout positions every one.
        m_groupTransform.GetComponent<FixedLayout>().RepositionChildren();

        if (callback != null)
        {
            callback();
        }
    }
}
