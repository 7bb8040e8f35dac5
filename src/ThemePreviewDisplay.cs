/*
 * Drives one tile in the theme list. SetUp binds the theme, its list and its index, hooks up both
 * buttons, loads a preview texture, and marks the theme as seen in the shop. Refresh then shows or
 * hides the locked, active and new parts using ThemeManager. Activating applies the theme even
 * when it is locked, as a preview, and buying purchases it before applying it.
 */
using UnityEngine;

public class ThemePreviewDisplay : MonoBehaviour
{
	[SerializeField]
	Renderer m_previewIcon;

	[SerializeField]
	GameObject m_unlockedHierarchy;
	
	[SerializeField]
	GameObject m_lockedHierarchy;
	
	[SerializeField]
	tk2dTextMesh m_coinCostText;

	[SerializeField]
	GameObject m_activeHierarchy;

	[SerializeField]
	GameObject m_notActiveHierarchy;
	
	[SerializeField]
	tk2dUIItem m_activateButton;
	
	[SerializeField]
	tk2dUIItem m_buyButton;
	
	[SerializeField]
	GameObject m_newBannerHierarchy;

	UnlockableTheme m_theme;
	ThemeListDisplay m_list;
	int m_listIndex;
	ResourcesTextureCache.LoadedTextureAsset	m_loadedTex;

	public string ProductId
	{
		get 
		{
			if(m_theme != null)
			{
				return m_theme.m_previewIconReference;
			}
			else
			{
				// A null theme stands for the default wallpaper.
				return "default";
			}
		}
	}
	
	public void SetUp( UnlockableTheme theme, ThemeListDisplay list, int listIndex )
	{
		m_list = list;
		m_listIndex = listIndex;
		
		// The handlers are added on every SetUp call, so setting up the same tile twice subscribes
		// them twice.
		m_activateButton.OnClick += ActivateTheme;
		m_buyButton.OnClick += BuyTheme;
		
		m_theme = theme;

		if(theme != null)
		{
			// This texture handle is kept so that OnDestroy can release it.
			m_loadedTex = ResourcesTextureCache.Instance.LoadTexture(theme.m_previewIconReference, true);
			
			RendererUtils.SafeSwitchTexture(m_previewIcon, m_loadedTex.m_texture);
			
			// The base cost is shown, not any reduced offer price.
			m_coinCostText.text = theme.m_cost.ToString();

			// After this, the shop toaster no longer counts the theme, but the new banner stays
			// until ViewTheme is called.
			SaveDataManager.Instance.GetSaveDataModel().ViewShopWithTheme(theme.name);
		}
		else
		{
			m_loadedTex = ResourcesTextureCache.Instance.LoadTexture("Default_Thumb", true);
			RendererUtils.SafeSwitchTexture(m_previewIcon, m_loadedTex.m_texture);
		}

		Refresh();
	}

	void OnDestroy()
	{
		//we always have a loaded theme from the builtin stuff, but it may not so check for null
		if(m_loadedTex != null)
		{
			// The cache may already be gone during scene teardown.
			if(!ResourcesTextureCache.Instance.Null())
			{
				ResourcesTextureCache.Instance.UnloadTexture(m_loadedTex);
			}
		}
	}
	
	public void Refresh()
	{
		bool isUnlocked = ThemeManager.Instance.IsThemeUnlocked(m_theme);
		
		m_unlockedHierarchy.SetActive(isUnlocked);
		m_lockedHierarchy.SetActive(!isUnlocked);
		
		bool isActive = ThemeManager.Instance.IsCurrentTheme(m_theme);
		
		m_activeHierarchy.SetActive(isActive);
		m_notActiveHierarchy.SetActive(!isActive);
		
		bool isNew = ThemeManager.Instance.IsThemeNew(m_theme);
		m_newBannerHierarchy.SetActive(isNew);
	}

	void ActivateTheme()
	{
		if(!ThemeManager.Instance.IsThemeUnlocked(m_theme))
		{
			// The preview is reported only for a locked theme.
			AnalyticsInterface.Instance.OnPreviewTheme(m_theme == null ? null : m_theme.name);
		}

		if(m_theme != null)
		{
			SaveDataManager.Instance.GetSaveDataModel().ViewTheme(m_theme.name);
		}
		
		ThemeManager.Instance.ChangeTheme(m_theme);
		m_list.RefreshAll();
		// RefreshAll redraws every tile; the list then scrolls back to this tile.
		m_list.ScrollToIndex(m_listIndex);
	}
	
	void BuyTheme()
	{
		ThemeManager.Instance.PurchaseTheme(m_theme);
		ThemeManager.Instance.ChangeTheme(m_theme);
		
		// Saving here stores the unlock and currency change that PurchaseTheme made.
		SaveDataManager.Instance.Save();
		
		m_list.RefreshAll();

		AnalyticsInterface.Instance.OnPurchaseTheme(m_theme == null ? null : m_theme.name);

		WingroveAudio.WingroveRoot.Instance.PostEvent("ButtonPress");
	}
}
