/*
 * Keeps the current theme, the list of registered elements, and a cache of tinted material copies.
 * The system loader starts it after the save data is ready. StartLoad chooses the theme collection
 * and restores the saved theme by name. ChangeTheme releases every cached texture, empties the
 * cache and re-applies the theme to each element, and elements rebuild their materials through
 * GetCachedMaterial. Purchase helpers use the save data to check currency, unlock state and
 * whether a theme is new.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZalviZo;

/// <summary>
/// The theme manager affects sprites and textures which are registered with it.
/// Unity has multiple ways of rendering in the 2D/GUI World, all of which require different
/// ways to hook it up to the theme manager. The treatment is applied when the object awakes, or
/// when the theme is changed from the dev panel. It can be applied additional times when purchased
/// from the unlock screen so the player can see the change instantly.
/// </summary>
public class ThemeManager : ZalviZo.Singleton<ThemeManager>, LoadableSystem
{
	/// <summary>
	/// Elements are added by RegisterElement and re-themed on every ChangeTheme. List.Remove drops
	/// only the first matching entry.
	/// </summary>
	List<ThemedElement> m_themedElements = new List<ThemedElement>();

	/// <summary>
	/// Each entry is one unique pairing of source material, texture name and hue, lightness and
	/// saturation shift. The entry owns an instantiated material and a texture handle, both
	/// released in ChangeTheme.
	/// </summary>
	public class CachedMaterial
	{
		public Material m_sourceMaterial;
		public Material m_material;
		public ResourcesTextureCache.LoadedTextureAsset m_textureAsset;
		public float m_hueShift;
		public float m_lightnessShift;
		public float m_saturationShift;
	}

	List<CachedMaterial> m_cachedMaterial = new List<CachedMaterial>();

	[SerializeField]
	private ThemeCollection m_builtInCollection; //The default game themes
	
	[SerializeField]
	private GameObject m_hardCurrencyPopup;

	/// <summary>
	/// Starts as the built-in collection and is replaced by the first asset-bundle collection that
	/// UpdateThemes finds.
	/// </summary>
	ThemeCollection m_themeCollection; //The builtin + downloaded assetbundle themes
	
	/// <summary>
	/// Null means no theme; the debug Reset button and null-theme tiles set it back to this.
	/// </summary>
	UnlockableTheme m_currentTheme = null;
	
	/// <summary>
	/// While true, UpdateThemes waits frame by frame before looking for a new collection.
	/// </summary>
	bool m_isLocked = false;

	private bool m_initialised;

	private void Awake()
	{
		SystemLoader.Instance.RegisterLoadable(this, "ThemeManager");

		PurchaseHooks.PurchaseHook ph = new PurchaseHooks.PurchaseHook("word_all_wallpapers", OnUnlockAllPurchased, null);

		PurchaseHooks.Instance.Register(ph);
	}

	/// <summary>
	/// Any result other than success is ignored. On success, everything is marked unlocked and
	/// saved, and every theme list in the scene is redrawn.
	/// </summary>
	void OnUnlockAllPurchased(IAPOffers.IAPResult result, PurchaseHooks.PurchaseHook hook, TorroVel.CommerceProduct product)
	{
		if (result == IAPOffers.IAPResult.Success)
		{
			SaveDataManager.Instance.GetSaveDataModel().SetAllThemesUnlocked();
			SaveDataManager.Instance.Save();

			ThemeListDisplay[] displays = FindObjectsOfType<ThemeListDisplay>();
			foreach(ThemeListDisplay display in displays)
			{
				display.RefreshAll();
			}
		}
	}
	
	public bool IsLoaded()
	{
		return m_initialised;
	}
	
	public void StartLoad()
	{
		// Assigning the built-in collection first means m_themeCollection is never null, even when
		// no bundle holds themes.
		m_themeCollection = m_builtInCollection;

		// StartCoroutine runs UpdateThemes up to its first yield. When unlocked, the bundle
		// collection is therefore in place before the saved-theme lookup below; when locked, the
		// lookup uses the built-in themes.
		CheckForNewThemes(); //check for assetbundle built themes
		AssetVersionCatalogue.Instance.OnAnyNewData += CheckForNewThemes; //and subscribe to check when new data comes in

		var themeToSelectString = SaveDataManager.Instance.GetSaveDataModel().GetSelectedTheme();
		if(!string.IsNullOrEmpty(themeToSelectString))
		{
			//this time we request the same theme from the builtin, or the new collection
			foreach(UnlockableTheme theTheme in m_themeCollection.GetAllThemes())
			{
				// The match ignores case. If no name matches, the current theme stays null.
				if(theTheme.name.ToLower() == themeToSelectString.ToLower())
				{
					ChangeTheme(theTheme);
					break;
				}
			}
		}

		// IsLoaded and the debug panel both wait on this flag.
		m_initialised = true;
	}
	
	public LoadableSystem[] GetDependencies()
	{
		// SaveDataManager must be loaded first because StartLoad reads the selected theme from it.
		return new LoadableSystem[] {SaveDataManager.Instance};
	}
	
	private void CheckForNewThemes() { StartCoroutine(UpdateThemes()); }
	
	public void LockThemeUpdates( bool setLocked )
	{
		m_isLocked = setLocked;
	}
	
	IEnumerator UpdateThemes()
	{
		while(m_isLocked)
		{
			yield return null;
		}
		
		var themecollections = AssetVersionCatalogue.Instance.LoadAllFromAssetBundles<ThemeCollection>();
		// Only the first collection found is used. If none is found, the previous collection
		// stays.
		if(themecollections.Count > 0)
		{
			m_themeCollection = themecollections[0];
		}
	}

	/// <summary>
	/// Call the register on any object that can have the theme applied to it
	/// they should also deregister themselves when they die
	/// </summary>
	public void RegisterElement( ThemedElement te )
	{
		m_themedElements.Add( te );
		
		// The current theme is applied at once, so an element that registers late still matches
		// elements that registered earlier.
		te.ApplyTheme( m_currentTheme );
	}
	
	public void DeRegisterElement( ThemedElement te )
	{
		m_themedElements.Remove( te );		
	}

	public void ChangeTheme( UnlockableTheme newTheme )
	{
		// The current theme is set before re-applying, and the cache is emptied first, so each
		// element rebuilds its material from fresh entries instead of reusing ones from the old
		// theme.
		m_currentTheme = newTheme;

		foreach (CachedMaterial cm in m_cachedMaterial)
		{
			ZalviZo.Singleton<ResourcesTextureCache>.Instance.UnloadTexture(cm.m_textureAsset);
		}

		m_cachedMaterial.Clear();

		foreach(ThemedElement te in m_themedElements)
		{
			te.ApplyTheme( m_currentTheme );		
		}
	}

	public Material GetCachedMaterial( Material sourceMaterial, string texRef, float hue, float lightness, float saturation, out ResourcesTextureCache.LoadedTextureAsset textureAsset )
	{
		foreach( CachedMaterial cm in m_cachedMaterial )
		{
			// A hit needs all five keys to be equal, and the shifts are compared as exact floats.
			if(cm.m_sourceMaterial == sourceMaterial)
			if(cm.m_textureAsset.m_name == texRef)
			if(cm.m_lightnessShift == lightness)
			if(cm.m_hueShift == hue)
			if(cm.m_saturationShift == saturation)
			{
				textureAsset = cm.m_textureAsset;
				return cm.m_material;
			}
		}

		CachedMaterial newCM = new CachedMaterial();
		var loadedTexRef = ZalviZo.Singleton<ResourcesTextureCache>.Instance.LoadTexture(texRef, true);

		// "_SAME_" keeps the source material's own texture, so an entry is cached even when no
		// texture asset came back.
		if(loadedTexRef != null || texRef == "_SAME_")
		{
			newCM.m_textureAsset = loadedTexRef;
			newCM.m_sourceMaterial = sourceMaterial;
			newCM.m_hueShift = hue;
			newCM.m_lightnessShift = lightness;
			newCM.m_saturationShift = saturation;
			// Tinting a copy leaves the source material, which other renderers may share,
			// unchanged.
			newCM.m_material = UnityEngine.Material.Instantiate(sourceMaterial);
			
			if(texRef != "_SAME_")
			{
				newCM.m_material.mainTexture = loadedTexRef.m_texture;
			}

			newCM.m_material.SetFloat("_HueShift", hue);
			newCM.m_material.SetFloat("_SaturationShift", saturation);
			newCM.m_material.SetFloat("_LightnessShift", lightness);

			m_cachedMaterial.Add(newCM);			
			textureAsset = loadedTexRef;
			return newCM.m_material;
		}
		else
		{
			// A texture that failed to load returns null and caches nothing, so a later call tries
			// the load again.
			textureAsset = null;
			return null;
		}
	}

	public bool IsCurrentTheme( UnlockableTheme ut )
	{
		// If either side is null, they match only when both are null. Otherwise names are
		// compared, so separate objects with the same name count as current.
		if(ut == null || m_currentTheme == null)
		{
			return m_currentTheme == ut;
		}
		else
		{
			return ut.name == m_currentTheme.name;
		}
	}

	public UnlockableTheme GetCurrentTheme()
	{
		return m_currentTheme;
	}

	void OnEnable()
	{
		DebugPanel.Instance.RegisterCallback(ThemeDebugPanel);
	}

	void OnDisable()
	{
		if(!DebugPanel.Instance.Null())
		{
			DebugPanel.Instance.DeRegisterCallback(ThemeDebugPanel);
		}
	}

	void ThemeDebugPanel()
	{
		// Nothing is drawn before StartLoad, because the collection is not set until then.
		if(m_initialised)
		{
			GUILayout.BeginVertical("box");
			GUILayout.Label("Themes");
			
			GUILayout.BeginHorizontal();
			if(GUILayout.Button("Reset"))
			{
				ChangeTheme(null);
			}

			// Buttons wrap into rows of three after Reset; with seven themes the rows are Reset
			// plus 3, then 3, then 1.
			int counter = 0;
			
			foreach( UnlockableTheme ut in m_themeCollection.GetAllThemes() )
			{
				if(GUILayout.Button(ut.name))
				{
					ChangeTheme(ut);
				}
				
				counter ++;
				
				if(counter == 3)
				{
					counter = 0;
					GUILayout.EndHorizontal();
					GUILayout.BeginHorizontal();
				}
			}
			
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();
		}
	}

	public ThemeCollection GetThemeCollection()
	{
		return m_themeCollection;
	}

	public void PurchaseTheme( UnlockableTheme ut)
	{
		int price = ut.m_cost;

		DailyGiftManager.ActiveOfferDetails offer = DailyGiftManager.Instance.IsThemePriceReducedActive();

		if(offer != null)
		{
			// A daily offer scales the price; cost 100 with multiplier 0.5 gives 50.
			price = Mathf.RoundToInt(offer.m_multiplier * ut.m_cost);
		}

		if(SaveDataManager.Instance.GetSaveDataModel().GetHardCurrency() >= price)
		{
			string productName = ut.m_magPurchaseProduct;
			
			if(offer != null)
			{
				// During an offer, the offer's product id is appended to the theme's product name.
				productName += offer.m_productId;
			}
			
			// The currency is deducted locally and the theme unlocked before the commerce call,
			// whose completion callback ignores the result.
			SaveDataManager.Instance.GetSaveDataModel().PredictLocalHardCurrencyChange( -(price), null );
			SaveDataManager.Instance.GetSaveDataModel().UnlockTheme(ut.name);
			
			Spitfire.CommerceMethods.PurchaseProduct(Spitfire.CommerceMethods.GetProductWithName(productName), "1", (bool success) => {});
		}
		else
		{
			// With too little hard currency, only the popup is shown and nothing is deducted or
			// unlocked.
			UIPopupManager.Instance.DisplayPopup(m_hardCurrencyPopup);
		}
	}
	
	public bool IsThemeUnlocked( UnlockableTheme ut )
	{
		if(ut == null)
		{
			// A null theme means the default look, which always counts as unlocked.
			return true;
		}

		if(ut.m_alwaysUnlocked)
		{
			return true;
		}

		return SaveDataManager.Instance.GetSaveDataModel().IsThemeUnlocked(ut.name);
	}

	public bool AnyNewThemes()
	{
		foreach(UnlockableTheme theme in m_themeCollection.GetAllThemes())
		{
			if(IsThemeNewSinceView(theme))
			{
				return true;
			}
		}

		return false;
	}
	
	public bool IsThemeNewSinceView( UnlockableTheme ut )
	{
		if(ut == null)
		{
			return false;
		}

		// A theme seen in the shop list is not new here. This drives the shop toaster, while
		// IsThemeNew below ignores shop views.
		if(SaveDataManager.Instance.GetSaveDataModel().HasViewedShopWithTheme(ut.name))
		{
			return false;
		}

		if(SaveDataManager.Instance.GetSaveDataModel().HasViewedTheme(ut.name))
		{
			return false;
		}

		if(SaveDataManager.Instance.GetSaveDataModel().IsThemeUnlocked(ut.name))
		{
			return false;
		}
		
		return true;
	}
	
	public bool IsThemeNew( UnlockableTheme ut )
	{
		if(ut == null)
		{
			return false;
		}

		if(SaveDataManager.Instance.GetSaveDataModel().HasViewedTheme(ut.name))
		{
			return false;
		}
		
		if(SaveDataManager.Instance.GetSaveDataModel().IsThemeUnlocked(ut.name))
		{
			return false;
		}

		return true;
	}
}
