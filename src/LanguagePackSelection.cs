/*
 * Chooses the UI language, loads its string pack into the language provider and keeps the choice
 * in save data. It registers with the system loader in Awake and depends on SaveDataManager.
 * StartLoad restores the saved language, or picks one automatically from the device language when
 * none is saved or the saved one is not allowed in this build. Automatic choice matches
 * Application.systemLanguage against the configured entries and, for entries with an extended
 * code, also checks the device locale. A debug panel callback switches languages, reloads strings
 * and returns to the start screen.
 */
using UnityEngine;
using System.Collections.Generic;
using Spitfire;
using ZalviZo;
using Newtonsoft.Json;

/// <summary>
/// Manages selecting and replacing language data with appropriate choices
/// </summary>
public class LanguagePackSelection : Singleton<LanguagePackSelection>, LoadableSystem
{
	[System.Serializable]
	public class LanguageTypeSelection
	{
		[SerializeField] public string m_uniqueIdentifier;
		[SerializeField] public string m_gameLanguageCode;
		[SerializeField] public string m_textLanguageCode;
		[SerializeField] public SystemLanguage m_fromSystemLanguage;
        [SerializeField] public string m_extendedLanguageCode;
        /// <summary>
        /// Entries with this unset are selectable only when the build profile allows debug
        /// languages.
        /// </summary>
        [SerializeField] public bool m_availableInRelease;
    }

	private bool m_loaded = false;
	/// <summary>
	/// Holds the file version of the last string pack that LoadStrings loaded.
	/// </summary>
	private int m_languageDataVersion;	

	[SerializeField] LanguageTypeSelection[] m_languages;
	[SerializeField] LanguageTypeSelection m_defaultLanguage;

    public bool IsLoaded()
    {
    	return m_loaded;
    }

    private void SetAuto()
    {
        Singleton<SaveDataManager>.Instance.GetSaveDataModel().SetLanguageSelection( GetAuto() );
        // The automatic key is saved whether or not LoadStrings succeeds, unlike SetLanguage; a
        // key with no matching entry loads the default entry's text code.
        LoadStrings((System.Array.Find(m_languages, lt => lt.m_uniqueIdentifier == GetAuto()) ?? m_defaultLanguage).m_textLanguageCode);
        Singleton<SaveDataManager>.Instance.Save();
    }

    private string GetPreciseLocale()
    {
        string locale = string.Empty;
        // Reads the Java default locale through Android interop, e.g. "en_US" becomes "en_us" and
        // then "enus" once everything but a to z is dropped.
        using (AndroidJavaClass cls_Locale = new AndroidJavaClass("java/util/Locale")) {
            using (AndroidJavaObject obj_Locale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault")) {
                locale = obj_Locale.Call<string>("toString");
            }
        }

        locale = locale.ToLower();
        var filteredLocale = "";
        foreach (char c in locale) {
            if (c >= 'a' && c <= 'z') {
                filteredLocale += (c);    
            }
        }

        return filteredLocale;
    }

    private string GetAuto()
    {
    	// Every entry is checked and later matches overwrite earlier ones, so the last allowed
    	// match wins; with no match the default entry's identifier is returned.
    	string bestKey = m_defaultLanguage.m_uniqueIdentifier;
        foreach(LanguageTypeSelection lt in m_languages)
        {
            if(lt.m_fromSystemLanguage == Application.systemLanguage)
            {
                // We don't want to bypass this for the new languages we are not releasing, just in case.
                if (lt.m_availableInRelease || Singleton<BuildConfig>.Instance.GetCurrentBuildProfile().m_allowDebugLanguages ) {
                    // We are sure we want the default language
                    if ( string.IsNullOrEmpty(lt.m_extendedLanguageCode )) {
                        bestKey = lt.m_uniqueIdentifier;    
                    } else {
                        // We have a extended language code
                        // WE MUST BE SURE TO MANUALLY SHOW THIS LANGUAGE at a some point though as sometimes we won't hit it even it it matches.
                        string preciseLocale = GetPreciseLocale();
                        // A substring test on the filtered locale, so an extended code such as
                        // "br" matches "ptbr".
                        if (preciseLocale.Contains(lt.m_extendedLanguageCode)) {
                            bestKey = lt.m_uniqueIdentifier;
                        }        
                    }    
                }
            }
        }

    	return bestKey;
    }

    public bool LoadStrings(string langCode)
    {
        DownloadableAsset fallbackData = Singleton<AssetVersionCatalogue>.Instance.GetAssetFromName("LanguageData");
        // The language-specific pack replaces the generic "LanguageData" pack when it exists;
        // false is returned only when neither asset is found.
        DownloadableAsset currentLanguageData = Singleton<AssetVersionCatalogue>.Instance.GetAssetFromName("LanguageData_"+langCode);

        if(currentLanguageData != null)
        {
        	fallbackData = currentLanguageData;
        }

        if (fallbackData != null){
        	string basePackJSON = fallbackData.GetText();
	        Dictionary<string, List<Dictionary<string, string>>> deserialisedStrings = 
	                                              JsonConvert.DeserializeObject<Dictionary<string, List<Dictionary<string, string>>>>(basePackJSON);
	        Singleton<LanguageProvider>.Instance.SetUpFromJSON(deserialisedStrings);
	        m_languageDataVersion = fallbackData.FileVersion;
	        return true;
        }

        return false;
    }

	public void StartLoad()
	{
		string langCode = Singleton<SaveDataManager>.Instance.GetSaveDataModel().GetLanguageSelection();

        // An empty saved selection leads to an automatic choice, which SetAuto also saves.
        if( string.IsNullOrEmpty(langCode) )
        {
        	SetAuto();
        }
        else
        {
            // Save set to English but on US device -- We have removed English so set to US
        	if ( langCode == "en" && GetAuto() == "us") {
        		langCode = "us";
        	}

        	bool loadedLang = false;
        	foreach(LanguageTypeSelection lt in m_languages)
        	{
        		if ( lt.m_uniqueIdentifier == langCode)
        		{
                    // A saved language that is hidden in this build, or that matches no entry,
                    // falls through to SetAuto.
                    if (lt.m_availableInRelease || Singleton<BuildConfig>.Instance.GetCurrentBuildProfile().m_allowDebugLanguages ) {
                        SetLanguage(lt);
                        loadedLang = true;   
                        break;   
                    }
        		}	
        	}

        	if (!loadedLang) {
        		SetAuto();
        	}
        }

        // Loaded is set even when no string pack was found.
        m_loaded = true;

        Singleton<DebugPanel>.Instance.RegisterCallback(LanguageSelectionDebug);
    }

    private void LanguageSelectionDebug()
    {
        GUILayout.BeginVertical("box");
        GUILayout.Label("Select Language");
        GUILayout.BeginHorizontal();
        // IMGUI reruns this on every GUI pass; lt is set only on the pass where a button reports a
        // click.
        LanguagePackSelection.LanguageTypeSelection lt = null;
        foreach(LanguagePackSelection.LanguageTypeSelection ltv in m_languages)
        {
            if(GUILayout.Button(ltv.m_uniqueIdentifier))
            {
                lt = ltv;
            }
        }
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
        
        if(lt != null)
        {
            SetLanguage(lt);
            
            // After switching, the level is quit and the board and category selections are cleared
            // before the start screen is shown.
            Singleton<GameState>.Instance.OnLevelQuit();
            Singleton<GameState>.Instance.SelectBoardGroup(null);
            Singleton<GameState>.Instance.SelectCategoryGroup(null);
            Singleton<UIScreenManager>.Instance.ShowScreen("StartScreen");
        }
    }

    public LoadableSystem[] GetDependencies()
    {
    	return new LoadableSystem[] { Singleton<SaveDataManager>.Instance };
    }

    void Awake()
    {
    	Singleton<SystemLoader>.Instance.RegisterLoadable(this, "LanguageSelection");
    }

    public string GetSelectedLanguageUniqueId()
    {
    	// Before StartLoad finishes, the automatic choice is returned instead of the saved one.
    	if (m_loaded) {
			return Singleton<SaveDataManager>.Instance.GetSaveDataModel().GetLanguageSelection();
    	} else {
    		return GetAuto();
    	}
	}

	public string GetSelectedLanguageGameData()
	{
		string selection = GetSelectedLanguageUniqueId();
        foreach(LanguageTypeSelection lt in m_languages)
        {
            if(lt.m_uniqueIdentifier == selection)
            {
                return lt.m_gameLanguageCode;
            }
        }
        // An identifier with no matching entry falls back to the default entry's game code.
        return m_defaultLanguage.m_gameLanguageCode;
	}

	public void SetLanguage(LanguageTypeSelection lt)
    {
        // The selection is saved only when the strings loaded.
        bool success = LoadStrings(lt.m_textLanguageCode);
        if(success)
        {
            Singleton<SaveDataManager>.Instance.GetSaveDataModel().SetLanguageSelection(lt.m_uniqueIdentifier);
            Singleton<SaveDataManager>.Instance.Save();
        }
    }

    public bool IsReady()
    {
        return m_loaded;
    }

    public LanguageTypeSelection[] GetSupportedLanguages()
    {
        return m_languages;
    }
}
