/*
 * Scrollable list of theme previews that is repopulated each time it is enabled. When it is
 * disabled, a current theme that is still locked is reverted to the last unlocked one. The
 * resulting theme is then saved, reported to analytics if it changed, and theme updates are
 * unlocked. Touching the scroll background cancels running coroutines such as an automatic scroll,
 * but not while the loading icon is showing.
 */
using ZalviZo;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class ThemeListDisplay : MonoBehaviour 
{
	[SerializeField] private FixedLayout m_layoutGrid;
	[SerializeField] private GameObject m_themePreviewDisplayPrefab;
    [SerializeField] private tk2dUIScrollableArea m_scrollableArea;
    [SerializeField] private ThemeShopButton m_shopButton;
    [SerializeField] private GameObject m_loadingIcon;

	private UnlockableTheme m_lastUnlockedTheme;

	private List<string> m_themeIds = new List<string>();

	private List<GameObject> m_createdObjects = new List<GameObject>();
	private List<ThemePreviewDisplay> m_displayObjects = new List<ThemePreviewDisplay>();

    private void Start()
    {
        m_scrollableArea.backgroundUIItem.OnDown += OnDown;
    }

	void OnEnable()
	{
        StartCoroutine(PopulateList());
	}
	
	void OnDisable()
	{
        if ( Singleton<ThemeManager>.Instance != null ) {
            // A current theme that is still locked is not kept: it is replaced with
            // m_lastUnlockedTheme before saving.
            if(Singleton<ThemeManager>.Instance.IsThemeUnlocked(Singleton<ThemeManager>.Instance.GetCurrentTheme()) == false)
            {
                Singleton<ThemeManager>.Instance.ChangeTheme(m_lastUnlockedTheme);
            }
            
            if( Singleton<SaveDataManager>.Instance != null ) {
                if (Singleton<ThemeManager>.Instance.GetCurrentTheme() != null) {
                    // Analytics fire only when the theme differs from m_lastUnlockedTheme; the
                    // name is saved either way.
                    if (m_lastUnlockedTheme != Singleton<ThemeManager>.Instance.GetCurrentTheme()) {
                        Singleton<AnalyticsInterface>.Instance.OnSelectTheme(Singleton<ThemeManager>.Instance.GetCurrentTheme().name);
                    }
                    Singleton<SaveDataManager>.Instance.GetSaveDataModel().SetSelectedTheme( Singleton<ThemeManager>.Instance.GetCurrentTheme().name );
                } else {
                    if (m_lastUnlockedTheme != Singleton<ThemeManager>.Instance.GetCurrentTheme()) {
                        Singleton<AnalyticsInterface>.Instance.OnSelectTheme(null);
                    }
                    Singleton<SaveDataManager>.Instance.GetSaveDataModel().SetSelectedTheme( null );
                } 
                Singleton<SaveDataManager>.Instance.Save(); 
            }    
        }
        
        if(Singleton<ThemeManager>.Instance != null)
        {
            // This runs even without SaveDataManager, so theme updates are unlocked whenever a
            // ThemeManager exists.
            Singleton<ThemeManager>.Instance.LockThemeUpdates(false);
        }
	}

    public void RefreshAll()
    {
        foreach (ThemePreviewDisplay display in m_displayObjects)
        {
            display.Refresh();
        }
        m_shopButton.UpdateToaster();
    }
    
    private void OnDown()
    {
        // While the loading icon shows, touches stop nothing, so PopulateList started in OnEnable
        // keeps running.
        if(!m_loadingIcon.activeSelf)
        {
            StopAllCoroutines();    
        }
    }

    public void ScrollToIndex(int index)
	{
		// Each child is one step of the 0 to 1 scroll value, e.g. 5 children give steps of 0.25
		// and index 2 scrolls to 0.5.
		float increments = 1.0f / (m_layoutGrid.transform.childCount - 1);
        float newValue = increments * index;
        StartCoroutine(ScrollToPercent(newValue));
	}

    IEnumerator ScrollToPercent(float scrollPercent)
    {
        float originalValue = m_scrollableArea.Value;
        float lerpDuration = 0.20f;
        float lerpTime = 0.0f;
        
        // Waits 0.2 seconds, then eases over 0.2 seconds with SmoothStep, then snaps to the exact
        // target, since the last eased frame can stop short of it.
        yield return new WaitForSeconds(0.2f);

        while(lerpTime < lerpDuration)
        {
            m_scrollableArea.Value = Mathf.SmoothStep(originalValue, scrollPercent, lerpTime / lerpDuration);

            lerpTime += Time.deltaTime;

            yield return null;
        }
        
        m_scrollableArea.Value = scrollPercent;
    }
}
