/*
 * Loads, holds and writes the player's progress model as indented JSON under the persistent data
 * path. It registers with SystemLoader as a loadable that depends on GameData. StartLoad reads the
 * file or starts a fresh model, and Save writes it and raises OnSaveDataUpdated. QueueSave
 * debounces writes through a named coroutine that Save cancels.
 */
using UnityEngine;
using System.Collections;
using Parse;
using Newtonsoft.Json;

public class SaveDataManager : ZalviZo.Singleton<SaveDataManager>, LoadableSystem
{
    private SaveDataModel m_progressModel;

    private static string s_localProgressModelPath;
	
    private bool m_isLoaded;
	
    public event System.Action OnSaveDataUpdated;
    private void Awake()
    {
        // Static path used by Save and StartLoad; it is set only here.
        s_localProgressModelPath = DataPathResolver.persistentDataPath + "/ProgressModel.json";
        ZalviZo.Singleton<SystemLoader>.Instance.RegisterLoadable(this, name);
        ZalviZo.Singleton<DebugPanel>.Instance.RegisterCallback(DebugMenu);
    }

    private void DebugMenu()
    {
        if (GUILayout.Button("Complete All Levels up to last"))
        {
            var allcategories = ZalviZo.Singleton<GameData>.Instance.GetAllCategoryGroups();
            for (int categoryIndex = 0; categoryIndex < allcategories.Count; categoryIndex++)
            {
                CategoryGroup cat = allcategories[categoryIndex];
                for (int groupIndex = 0; groupIndex < cat.BoardGroups.Length;groupIndex++)
                {
                    BoardGroup bg = cat.BoardGroups[groupIndex];
                    BoardTemplate[] all = bg.GetBoardTemplates(ZalviZo.Singleton<GameState>.Instance.GetGameDataLanguageCode());
                    for (int boardIndex = 0; boardIndex < all.Length; boardIndex++)
                    {
                        // Skips only the final board of the final group of the final category,
                        // leaving that one level incomplete.
                        if (categoryIndex == allcategories.Count-1 && groupIndex == cat.BoardGroups.Length - 1 && boardIndex == all.Length - 1)
                        {
                            continue;
                        }
                        BoardTemplate t = all[boardIndex];
                        SaveDataManager.Instance.GetSaveDataModel().MarkLevelComplete(bg, t);
                    }

                }
            }
            SaveDataManager.Instance.Save();
        }
    }

    public SaveDataModel GetSaveDataModel()
    {
        return m_progressModel;
    }

    public void Save()
    {
        // A pending delayed save is dropped because this write already stores the current model.
        StopCoroutine("DoDelayedSave");
        var jsonstring = JsonConvert.SerializeObject(m_progressModel, Newtonsoft.Json.Formatting.Indented);
        FileSystem.Provider.WriteAllText(s_localProgressModelPath, FileSystem.FileType.SaveData, jsonstring);
        if (OnSaveDataUpdated != null)
        {
            OnSaveDataUpdated();
        }
    }

    public void QueueSave()
    {
        // Restarting the timer debounces saves: calls at 0s and 3s give one write at about 7s. The
        // coroutine is started by name so the StopCoroutine(string) calls can find it.
        StopCoroutine("DoDelayedSave");
        StartCoroutine("DoDelayedSave");
    }
    private IEnumerator DoDelayedSave()
    {
        yield return new WaitForSeconds(4f);
        // Skips the write if no model has been loaded yet.
        if (GetSaveDataModel() != null)
        {
            Save();
        }
    }

    public bool IsLoaded()
    {
        return m_isLoaded;
    }

    public void StartLoad()
    {
        if (FileSystem.Provider.Exists(s_localProgressModelPath, FileSystem.FileType.SaveData))
        {
            string json = FileSystem.Provider.ReadAllText(s_localProgressModelPath, FileSystem.FileType.SaveData);
            // An existing file replaces the model; with no file a new model is used. In both cases
            // the system then reports loaded.
            m_progressModel = JsonConvert.DeserializeObject<SaveDataModel>(json);
        }
        else
        {
            m_progressModel = new SaveDataModel();
        }

        m_isLoaded = true;
    }

    public LoadableSystem[] GetDependencies()
    {
        return new LoadableSystem[] { ZalviZo.Singleton<GameData>.Instance };
    }


   
}
