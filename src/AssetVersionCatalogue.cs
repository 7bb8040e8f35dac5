/*
 * Keeps a catalogue of versioned asset files on the device, loads asset bundles from them and
 * tells per-identifier listeners when assets arrive or leave. On load it reads the saved list from
 * a file named after the app version and loads each entry. It then installs the built-in assets.
 * Unless local-only mode is set, it then waits for unpause and save data, asks a Parse cloud
 * function which assets to fetch, and downloads each one with unlimited retries. LoadAsset and
 * UnloadAsset keep m_cachedAssets, m_toDownload and m_loadedAssetBundles in step and fire the
 * added and removed callbacks. SaveAssetList writes m_cachedAssets back to disk, and each new
 * session reruns the update once initialised.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Parse;
using System.IO;
using Newtonsoft.Json;
using Unity.Tasks;
using BestHTTP;
using System.Linq;
using ZalviZo;
using System;

public class AssetVersionCatalogue : Singleton<AssetVersionCatalogue>
,  LoadableSystem {

    /// <summary>
    /// An asset shipped inside the build: its bytes, the catalogue identifier it installs under,
    /// and a version compared against cached copies by HandleBuiltInAssets; m_asset is set to null
    /// once installation has run.
    /// </summary>
    [System.Serializable]
    public class BuiltInAsset {

        [UnityEngine.SerializeField]
        public TextAsset m_asset;

        [UnityEngine.SerializeField]
        public string m_identifier;

        [UnityEngine.SerializeField]
        public int m_versionNumber;
    }

    [SerializeField]
    private BuiltInAsset[] m_builtInAssets;

    [SerializeField]
    private string m_gameID;

    /// <summary>
    /// Overwritten from BuildConfig at the start of InitialLoad; when true no server check or
    /// download ever happens.
    /// </summary>
    [SerializeField]
    private bool m_useLocalOnly;

    /// <summary>
    /// Set by PauseDownloads; holds UpdateCatalogue before the version check and AttemptDownloadOf
    /// after a successful response, before the file is written.
    /// </summary>
    private bool m_isPaused;

    /// <summary>
    /// Assets whose files are on disk and were loaded; this is the list SaveAssetList persists,
    /// searched by FileIdentifier.
    /// </summary>
    private List<DownloadableAsset> m_cachedAssets = new List<DownloadableAsset>();
    /// <summary>
    /// Assets picked by CheckForNewVersions. An entry leaves when LoadAsset handles it or when it
    /// has no URL. AttemptDownloadOf keeps retrying only while its asset is still listed here.
    /// </summary>
    private List<DownloadableAsset> m_toDownload = new List<DownloadableAsset>();
    /// <summary>
    /// One loaded bundle per FileIdentifier, filled by LoadAsset and emptied by UnloadAsset.
    /// </summary>
    private Dictionary<string, AssetBundle> m_loadedAssetBundles = new Dictionary<string, AssetBundle>();

    // Delegates to collect assets
    private Dictionary<string, Func<DownloadableAsset, bool>> m_assetAddedCallBackDictionary = new Dictionary<string, Func<DownloadableAsset, bool>>();
    /// <summary>
    /// Added callbacks return false to reject an asset, which deletes its file and unloads it;
    /// removed callbacks' results are ignored. Several registrations for one identifier are
    /// combined into one multicast delegate, whose result is that of the last delegate invoked.
    /// </summary>
    private Dictionary<string, Func<DownloadableAsset, bool>> m_assetRemovedCallBackDictionary = new Dictionary<string, Func<DownloadableAsset, bool>>();

    // Called if anything is added or removed
    public event System.Action OnAnyNewData;

    /// <summary>
    /// Becomes true once built-in assets are handled, before any server check, so downloads may
    /// still be pending.
    /// </summary>
    public bool Initialised { get; private set; }

    /// <summary>
    /// Both properties return the live lists, so changes made by callers alter the catalogue
    /// itself.
    /// </summary>
    public List<DownloadableAsset> CachedAssets { get { return m_cachedAssets; } }
    public List<DownloadableAsset> AssetsToDownload { get { return m_toDownload; } }

    private string GetFilename()
    {
        // Dots in the version become underscores, so version "1.2.3" gives
        // "AssetVersions1_2_3.dat" and each app version keeps its own list.
        return DataPathResolver.persistentDataPath + "/AssetVersions" + Singleton<VersionNumber>.Instance.GetVersionString().Replace(".", "_") + ".dat";
    }

    // Remove any asset files that aren't part of the stored list
    private void ClearUpOldData()
    {
        // Scans the persistent data folder, not the catalogue, so this works on whatever files are
        // actually present.
        DirectoryInfo info = new DirectoryInfo(DataPathResolver.persistentDataPath);
        FileInfo[] files = info.GetFiles();

        for (int i=0;i<files.Length;++i)
        {
            FileInfo file = files[i];
            string name = file.Name;
            // Only names containing "_VER_" and not ".json" are candidates; each is kept if any
            // cached asset's path matches its full path ignoring case, otherwise it is deleted and
            // a failed delete is ignored.
            if (name.Contains("_VER_") && !name.Contains(".json"))
            {
                bool found = false;

                foreach (DownloadableAsset asset in m_cachedAssets)
                {
                    if (asset.GetPath().ToLower() == file.FullName.ToLower())
                    {
                        found = true;
                    }
                }

                if (!found)
                {
                    try
                    {
                        File.Delete(file.FullName);
                    }
                    catch
                    {

                    }
                }
            }
        }
    }

    // Use this for initialization
    void Awake() {
        // StartLoad, IsLoaded and GetDependencies below implement LoadableSystem for this
        // registration.
        Singleton<SystemLoader>.Instance.RegisterLoadable(this, this.name);
    }

    public void StartLoad()
    {
        StartCoroutine(InitialLoad());
    }

    public bool IsLoaded()
    {
        // True after built-in assets are handled, even while a version check or downloads are
        // still running.
        return Initialised;
    }

    public LoadableSystem[] GetDependencies()
    {
        return new LoadableSystem[] { };
    }

    private IEnumerator InitialLoad()
    {
        // Lets later sessions rerun UpdateCatalogue; HandleOnNewSessionStart ignores the event
        // until loading finishes.
        Singleton<NewSessionDetector>.Instance.OnNewSessionStart += HandleOnNewSessionStart;

        m_useLocalOnly = Singleton<BuildConfig>.Instance.GetUseLocalFilesOnly();

        // Registered before any cloud call so Parse results can arrive as DownloadableAsset
        // objects.
        ParseObject.RegisterSubclass<DownloadableAsset>();

        if (m_useLocalOnly)
        {
            DebugLog.LogWarning("[AssetVersionCatalogue] Using Local Data only!!");
        }

        // Load list of assets from disk
        m_cachedAssets = new List<DownloadableAsset>();        

        List<DownloadableAsset> cachedAssets = new List<DownloadableAsset>();
        // A read or parse failure is only logged; the catalogue then starts empty and built-in
        // assets fill it.
        try
        {

            if (FileSystem.Provider.Exists(GetFilename(), FileSystem.FileType.FileCacheHighImportance))
            {
                string data = FileSystem.Provider.ReadAllText(GetFilename(), FileSystem.FileType.FileCacheHighImportance);

                cachedAssets = JsonConvert.DeserializeObject<List<DownloadableAsset>>(data);
                
                // JSON text "null" deserialises to null, so an empty list replaces it before
                // entries without an identifier are dropped.
                if (cachedAssets == null ) 
                {
                    cachedAssets = new List<DownloadableAsset>();
                }
                cachedAssets.RemoveAll(da => string.IsNullOrEmpty(da.FileIdentifier));
            }
            else
            {
                cachedAssets = new List<DownloadableAsset>();
            }
        }
        catch (System.Exception e)
        {
            DebugLog.LogError(e);
        }

        // m_cachedAssets was just emptied, so LoadAsset re-adds each saved entry whose file still
        // exists and whose date is valid; others simply vanish. Nothing is saved or notified per
        // asset; one OnAnyNewData follows.
        foreach (DownloadableAsset da in cachedAssets)
        {
            LoadAsset(da, false, false);
        }

        // Call any delegates
        if (OnAnyNewData != null)
        {
            OnAnyNewData();
        }

        // Purge any memory we've used
        Resources.UnloadUnusedAssets();
        // The same unload-and-collect sequence also runs after every LoadAsset call, to release
        // memory from bundle loading.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();

        // In local-only mode Initialised is set here; otherwise UpdateCatalogue sets it after the
        // built-ins and before waiting on the network.
        if (!m_useLocalOnly)
        {
            yield return StartCoroutine(UpdateCatalogue());
        }
        else
        {
            yield return StartCoroutine(HandleBuiltInAssets());
            Initialised = true;
        }
    }

    private void HandleOnNewSessionStart()
    {
        // Reruns the full update, but built-in installation finds every m_asset already null and
        // adds nothing.
        if(Initialised && !  m_useLocalOnly)
        {
            StartCoroutine(UpdateCatalogue());
        }
    }
    
    /// <summary>
    /// True if either an added or a removed callback exists for the identifier.
    /// </summary>
    public bool IsAssetCallbackRegestered(string identifier)
    {
        return m_assetAddedCallBackDictionary.ContainsKey(identifier) || m_assetRemovedCallBackDictionary.ContainsKey(identifier);
    }

    /// <summary>
    /// Fires removed then added callbacks for each cached asset; added results are ignored, so a
    /// rejection here unloads nothing.
    /// </summary>
    public void DebugReloadCurrentCachedAssets()
    {
        // Call anything still listening
        foreach (DownloadableAsset da in m_cachedAssets)
        {
            if (m_assetRemovedCallBackDictionary.ContainsKey(da.FileIdentifier))
            {
                m_assetRemovedCallBackDictionary[da.FileIdentifier](da);
            }

            if (m_assetAddedCallBackDictionary.ContainsKey(da.FileIdentifier))
            {
                m_assetAddedCallBackDictionary[da.FileIdentifier](da);
            }
        }
    }

    /// <summary>
    /// Does not abort requests already sent; it only delays the steps that check m_isPaused.
    /// </summary>
    public void PauseDownloads(bool pause)
    {
        m_isPaused = pause;
    }

    /// <summary>
    /// Drops every delegate of both kinds for the identifier; null or empty identifiers are
    /// ignored.
    /// </summary>
    public void UnregisterCallbacksForAsset(string identifier)
    {
        if (!string.IsNullOrEmpty(identifier))
        {
            if (m_assetAddedCallBackDictionary.ContainsKey(identifier))
            {
                m_assetAddedCallBackDictionary.Remove(identifier);
            }

            if (m_assetRemovedCallBackDictionary.ContainsKey(identifier))
            {
                m_assetRemovedCallBackDictionary.Remove(identifier);
            }
        }
    }
    
    // Register a callback for a given file identifier. Fires the callbavks
    // for any pre-existing cached assets matching the given identifier
    public void RegisterForAsset(string identifier,  Func<DownloadableAsset, bool> assetAddedCallback, Func<DownloadableAsset, bool> assetRemovedCallback = null)
    {
        // Listeners are chained with +=, so one identifier can have many; the ones already
        // registered are not re-run below.
        if (m_assetAddedCallBackDictionary.ContainsKey(identifier))
        {
            m_assetAddedCallBackDictionary[identifier] += assetAddedCallback;
        }
        else
        {
            m_assetAddedCallBackDictionary[identifier] = assetAddedCallback;
        }

        if (assetRemovedCallback != null)
        {
            if (m_assetRemovedCallBackDictionary.ContainsKey(identifier))
            {
                m_assetRemovedCallBackDictionary[identifier] += assetRemovedCallback;
            }
            else
            {
                m_assetRemovedCallBackDictionary[identifier] = assetRemovedCallback;
            }
        }

        // Call whatever still exists
        List<DownloadableAsset> toRemove = new List<DownloadableAsset>();

        // Only the new added callback is invoked, once per cached asset with this identifier;
        // rejected ones are collected and unloaded after the loop, because UnloadAsset removes
        // from m_cachedAssets and that would break this foreach.
        foreach (DownloadableAsset da in m_cachedAssets)
        {
            if (da.FileIdentifier == identifier)
            {
                // Call
                bool result = assetAddedCallback(da);
                if (!result)
                {
                    toRemove.Add(da);
                }
            }
        }

        // Remove
        foreach (DownloadableAsset da in toRemove)
        {
            // Unloads without saving but with OnAnyNewData; all removed callbacks fire, including
            // one just registered, and the file stays on disk.
            UnloadAsset(da, false, true);
        }
    }

    // Loads all loaded assets of given type from currently loaded AssetBundles
    // Does not discriminate between assets and scenes.
    public List<T> LoadAllFromAssetBundles<T>() where T : UnityEngine.Object
    {
        // Each non-null bundle is asked for every asset of type T; the results of all bundles are
        // concatenated.
        List<T> loadedObjects = new List<T>();

        foreach (AssetBundle ab in m_loadedAssetBundles.Values)
        {
            if (ab != null)
            {
                UnityEngine.Object[] resources = ab.LoadAllAssets(typeof(T));

                foreach (UnityEngine.Object o in resources)
                {
                    if (o is T)
                    {
                        loadedObjects.Add((T)o);
                    }                    
                }
            }
        }

        return loadedObjects;
    }

    // Loads a given asset under the heading identifier
    public UnityEngine.Object LoadFromAssetBundles(string identifier)
    {
        // Returns the first bundle's asset with that name, or null. When several bundles hold the
        // name, which one wins depends on dictionary enumeration order.
        UnityEngine.Object resource = null;

        foreach (AssetBundle ab in m_loadedAssetBundles.Values)
        {
            if (ab != null && ab.Contains(identifier))
            {
                resource = ab.LoadAsset(identifier);
                break;
            }
        }

        return resource; 
    }

    // Loads a given asset under the heading identifier
    public T LoadFromAssetBundles<T>(string identifier) where T : UnityEngine.Object
    {
        // The search stops at the first bundle containing the name even if that asset isn't a T,
        // in which case null is returned.
        T loadedObject = null;

        foreach (AssetBundle ab in m_loadedAssetBundles.Values)
        {
            if (ab != null && ab.Contains(identifier))
            {
                loadedObject = ab.LoadAsset<T>(identifier);
                break;
            }
        }

        return loadedObject;
    }

    private IEnumerator HandleBuiltInAssets()
    {
        // A cached copy with a strictly higher version wins; equal or lower ones are replaced.
        // Example: built-in version 3 against cached 5 is skipped, against cached 3 or 2 the
        // cached one is unloaded and the built-in bytes are installed.
        foreach (BuiltInAsset bia in m_builtInAssets)
        {
            bool shouldAdd = bia.m_asset != null;
            DownloadableAsset toRemove =null;            

            // Is there a more upto date version already
            foreach (DownloadableAsset compare in m_cachedAssets)
            {               

                if (compare.FileIdentifier == bia.m_identifier)
                {
                    if (bia.m_versionNumber < compare.FileVersion)
                    {
                        shouldAdd = false;
                    }
                    else
                    {
                        toRemove = compare;
                    }
                }
            }

            // Remove any old versions
            if (toRemove != null && shouldAdd)
            {
                // Unloaded without saving or notifying; its removed callbacks still fire.
                UnloadAsset(toRemove, false, false);
            }

            if (shouldAdd && bia.m_asset != null)
            {
                DownloadableAsset da = new DownloadableAsset();
                da.FileIdentifier = bia.m_identifier;
                da.FileVersion = bia.m_versionNumber;

                // The bytes must be on disk first, since LoadAsset rejects any asset whose file
                // doesn't exist.
                FileSystem.Provider.WriteAllBytes(da.GetPath(), FileSystem.FileType.FileCacheHighImportance, bia.m_asset.bytes);

                LoadAsset(da, false, false);
            }

            // One built-in asset per frame.
            yield return null;
        }

        DebugLog.Log("[AVC] Forcibly Unloading built in assets!");


        // Dropping the TextAsset references lets UnloadUnusedAssets below free them, and makes
        // later calls install nothing.
        foreach (BuiltInAsset bia in m_builtInAssets)
        {
            bia.m_asset = null;
        }
        
        // Purge any memory we've used
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();

        // Call any delegates
        if (OnAnyNewData != null)
        {
            OnAnyNewData();
        }

        // Saves even when no built-in asset changed the list.
        SaveAssetList();
    }

    private IEnumerator UpdateCatalogue()
    {
        DebugLog.Log("[AssetVersionCatalogue] Handling built in assets...");
        // Let's set up built in here
        yield return StartCoroutine(HandleBuiltInAssets());
        // Set before the waits below so loaders depending on this system aren't held up by the
        // network.
        Initialised = true;

        DebugLog.Log("[AssetVersionCatalogue] Waiting for game ready...");
        // Wait until it's safe and wanted
        while (m_isPaused)
        {
            yield return null;
        }

        // CheckForNewVersions reads the unique key from the save data model, so that must be
        // loaded first.
        while (!Singleton<SaveDataManager>.Instance.IsLoaded())
        {
            yield return null;
        }

        DebugLog.Log("[AssetVersionCatalogue] Game ready - checking for new versions");

        // Check online to see if we've got new versions
        yield return StartCoroutine(CheckForNewVersions());

        DebugLog.Log("[AssetVersionCatalogue] Starting downloads...");

        // Only starts the download coroutines; UpdateCatalogue ends without waiting for them.
        DoDownloads();
    }

    private IEnumerator AttemptDownloadOf(DownloadableAsset da)
    {
        // The first yield means DoDownloads' foreach finishes before any coroutine can remove
        // entries from m_toDownload.
        yield return null;
        // Loops only while the asset is still queued, so anything that takes it out of
        // m_toDownload stops the retries.
        while (m_toDownload.Contains(da))
        {

            string url = da.GetCorrectURL();

            // With no URL the asset is dropped and logged, which also ends the loop.
            if (string.IsNullOrEmpty(url))
            {
                if (m_toDownload.Contains(da))
                {
                    m_toDownload.Remove(da);
                    DebugLog.LogError("[AssetVersionCatalogue] DownloadableAsset missing file (" + da.FileIdentifier + "-" + da.FileVersion + ")");
                }


            }
            else
            {
                DebugLog.Log("[AssetVersionCatalogue] Starting download of: " + url);

                HTTPRequest downloader = new HTTPRequest(new System.Uri(url));
                downloader.Send();

                // Yielding the request waits until BestHTTP finishes it.
                yield return StartCoroutine(downloader);

                if (downloader.Response != null && downloader.Response.IsSuccess)
                {
                    da.Status = "DONE";

                    while (m_isPaused)
                    {
                        yield return null;
                    }

                    // If the asset left the queue meanwhile, for example because a new session's
                    // check cleared it, the data is discarded and the loop ends.
                    if (m_toDownload.Contains(da))
                    {

                        DebugLog.Log("[AssetVersionCatalogue] Asset downloaded: " + da.FileIdentifier + " version " + da.FileVersion);
                        FileSystem.Provider.WriteAllBytes(da.GetPath(), FileSystem.FileType.FileCacheHighImportance, downloader.Response.Data);


                        // Remove any older versions
                        DownloadableAsset toRemove = null;
                        // Takes the last cached entry with this identifier, whatever its version,
                        // and unloads it without saving; LoadAsset below saves instead.
                        foreach (DownloadableAsset existing in m_cachedAssets)
                        {
                            if (existing.FileIdentifier == da.FileIdentifier)
                            {
                                toRemove = existing;
                            }
                        }

                        if (toRemove != null)
                        {
                            UnloadAsset(toRemove, false, false);
                        }

                        downloader.Dispose();
                        downloader = null;

                        // Saves the list and fires OnAnyNewData on success; false means a missing
                        // file, a bad date, a bundle that failed to load or a rejecting callback.
                        bool loadedAsset = LoadAsset(da, true, true);

                        // An asset whose added callback rejected it has had its file deleted: it is not fetched again
                        if (loadedAsset || !FileSystem.Provider.Exists(da.GetPath(), FileSystem.FileType.FileCacheHighImportance))
                        {                           
                            if (m_toDownload.Contains(da))
                            {
                                m_toDownload.Remove(da);
                            }

                            break;
                        }
                        else
                        {
                            // Reaching here means the file exists but the load failed, typically a
                            // bad bundle, so the asset is queued again and fetched anew.
                            if (!m_toDownload.Contains(da))
                            {
                                m_toDownload.Add(da);
                            }

                            da.Status = "ERROR! - retrying shortly...";
                            // Waits 3 seconds before another request; there is no retry limit.
                            yield return new WaitForSeconds(3);
                        }
                    }
                }
                else
                {
                    downloader.Dispose();
                    downloader = null;
                    // If there was an error downloading the asset then try again after a set period
                    da.Status = "ERROR! - retrying shortly...";
                    // Failed or missing responses wait 3 seconds and retry without limit.
                    yield return new WaitForSeconds(3);
                }
            }
        }
    }

    private void DoDownloads()
    {
        DebugLog.Log("[AssetVersionCatalogue] Downloading assets: "+m_toDownload.Count);
        // Every queued asset gets its own coroutine, so downloads run concurrently.
        foreach (DownloadableAsset da in m_toDownload)
        {
            StartCoroutine(AttemptDownloadOf(da));
        }
    }

    private void SaveAssetList()
    {
        DebugLog.Log ("[AssetVersionCatalogue] Saving Asset List");
		// Overwrites the whole file with the current m_cachedAssets as indented JSON.
		FileSystem.Provider.WriteAllText(GetFilename(), FileSystem.FileType.FileCacheHighImportance, JsonConvert.SerializeObject(m_cachedAssets, Formatting.Indented));        
    }

    public DownloadableAsset GetAssetFromName(string id)
    {
        // First cached entry with the identifier, or null.
        foreach (DownloadableAsset da in m_cachedAssets)
        {
            if (da.FileIdentifier == id)
            {
                return da;
            }
        }

        return null;
    }

	public string GetPlayerLocaleString()
	{
		string deviceLocale= null;
		// Reads java.util.Locale.getDefault().toString() through JNI, which gives forms like
		// "en_US"; the Android Java classes make this Android-only.
		using (AndroidJavaClass cls_Locale = new AndroidJavaClass("java/util/Locale")) {
			using (AndroidJavaObject obj_Locale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault")) {
				deviceLocale = obj_Locale.Call<string> ("toString");
			}
		}
	return deviceLocale;
	}
    
    // Queries the server for new asset versions and fills the download list
    private IEnumerator CheckForNewVersions()
    {
        // GameData must be loaded before the query; when not logged in nothing is queried and
        // m_toDownload keeps its previous contents.
        while (!Singleton<GameData>.Instance.IsLoaded())
        {
            yield return null;
        }

        if (Spitfire.UserMethods.LoggedIn)
        {
            DebugLog.Log("[AssetVersionCatalogue] Checking for new data");

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters["version"] = Singleton<VersionNumber>.Instance.GetVersionFloatingPointNumber();
            parameters["uniqueKey"] = Singleton<SaveDataManager>.Instance.GetSaveDataModel().UniqueKey();
            parameters["newUser"] = false;
            parameters["languageRegion"] = Application.systemLanguage.ToString();
			parameters["languageLocale"] = GetPlayerLocaleString();

            parameters["gameId"] = m_gameID;

            List<string> abCache = new List<string>();

            if (Spitfire.UserMethods.Player.abTests != null)
            {
                // AB TESTING------------------------------------
                foreach (TorroVel.ABTest abTest in Spitfire.UserMethods.Player.abTests)
                {
                    // Each assigned test is sent as "name_group".
                    abCache.Add( abTest.name + "_" + abTest.group);
                }
            }

            parameters["abGroupsSet"] = abCache;
            foreach (KeyValuePair<string, object> kvp in parameters) 
            {
                Debug.Log(kvp.Key + ", " + kvp.Value);
            }
            // -----------------------------------

            ParseCloudCallWaiter<List<object>> cw = new ParseCloudCallWaiter<List<object>>("getItemsToDownloadSpecifyAB", parameters);

            // Polls each frame until the cloud call finishes.
            while (!cw.IsDone())
            {
                yield return null;
            }

            DebugLog.Log("[AssetVersionCatalogue] Query complete");

            if (!cw.IsError())
            {
                // Combine results into one list
                List<object> catResults = cw.GetResult();
                List<DownloadableAsset> results = new List<DownloadableAsset>();
                List<string> abTests = new List<string>();

                // The server result mixes assets and strings; strings are AB test names, stored
                // comma-joined in save data, and other types are ignored.
                foreach (object o in catResults)
                {
                    if (o is DownloadableAsset)
                    {
                        results.Add(o as DownloadableAsset);
                    }
                    else if (o is string)
                    {
                        abTests.Add(o as string);
                    }
                }

                Singleton<SaveDataManager>.Instance.GetSaveDataModel().SetABTests(string.Join(",", abTests.ToArray()));

                // Clear comparison table
                m_toDownload.Clear();

                // Find out what we need to download
                foreach (DownloadableAsset result in results)
                {
                    // Check for deleted assets
                    if (result.HasBeenWithdrawn() || !result.SupportsCurrentVersion())
                    {
                        // Unload and remove the local copy of this cached asset
                        DownloadableAsset assetToRemove = m_cachedAssets.Find(ca => ca.FileIdentifier == result.FileIdentifier && result.FileVersion == ca.FileVersion);

                        // A withdrawn or unsupported result unloads the cached entry with the same
                        // identifier and version, saving and notifying; its file isn't deleted
                        // here.
                        if (assetToRemove != null)
                        {
                            UnloadAsset(assetToRemove, true, true);
                        }
                    }

                    // Wanted only if within its dates, not withdrawn, supported by this version
                    // and with both an identifier and a URL.
                    bool isOk = result.IsValidForCurrentDate() && !result.HasBeenWithdrawn() && result.SupportsCurrentVersion() && !string.IsNullOrEmpty(result.FileIdentifier) && !string.IsNullOrEmpty(result.GetCorrectURL());

                    // If this is something we need
                    if (isOk)
                    {
                       
                        // Check to see if we've already cached
                        foreach (DownloadableAsset da in m_cachedAssets)
                        {
                            // Against each date-valid cached entry with this identifier: an older
                            // server version is skipped, and an equal version is skipped only when
                            // the AB tags match. Example: cached v4 tag "A", server v4 tag "B"
                            // stays wanted.
                            if (da.FileIdentifier == result.FileIdentifier && da.IsValidForCurrentDate())
                            {                                
                                // AB
                                if (result.FileVersion < da.FileVersion)
                                {
                                    isOk = false;
                                }
                                else if(result.FileVersion == da.FileVersion)
                                {
                                    if (result.AbTestTag == da.AbTestTag)
                                    {
                                        isOk = false;
                                    }
                                }
                            }
                        }
                    }

                    if (isOk)
                    {
                        // Check to see if we've previously logged this asset as being more upto date
                        // Have to do this because there IS NO SQL ORDER;(
                        DownloadableAsset replaceAsset = null;
                        DownloadableAsset toDownload = result;

                        // Results come in no fixed order, so only the highest version per
                        // identifier stays queued. Example: v2 queued, v5 replaces it, then v3 and
                        // another v5 are dropped.
                        foreach (DownloadableAsset test in m_toDownload)
                        {
                            if (test.FileIdentifier == result.FileIdentifier)
                            {
                                if (result.FileVersion > test.FileVersion)
                                {
                                    replaceAsset = test;
                                }
                                else
                                {
                                    toDownload = null;
                                }
                                break;
                            }
                        }

                        // If we've already got an asset in the to download list that's out of date then remove it!
                        if (replaceAsset != null)
                        {
                            m_toDownload.Remove(replaceAsset);
                        }

                        // Add the new file
                        if (toDownload != null)
                        {
                            m_toDownload.Add(toDownload);
                        }
                    }
                }
            }
            else
            {
                DebugLog.Log("[AssetVersionCatalogue] Parse Query error getting new data...");
            }
        }
    }

    /// <summary>
    /// Always removes the asset from m_toDownload, succeed or fail; a missing file or invalid date
    /// also removes it from m_cachedAssets and returns false.
    /// </summary>
    private bool LoadAsset(DownloadableAsset da, bool performSaveAfter, bool callNewData)
    {
        // Not valid assets?
		if (!FileSystem.Provider.Exists(da.GetPath(), FileSystem.FileType.FileCacheHighImportance) || !da.IsValidForCurrentDate())
		{
            if (m_toDownload.Contains(da))
            {
                m_toDownload.Remove(da);
            }
            if (m_cachedAssets.Contains(da))
            {
                m_cachedAssets.Remove(da);
            }
            return false;
        }

        AssetBundle newBundle = null;
        bool result = true;

        // Non-bundle assets load nothing here and count as loaded as long as the file exists.
        if (da.IsAssetBundle)
        {
            newBundle = AssetBundle.LoadFromFile(da.GetPath());

            // A failed bundle load is logged below, not added to the catalogue, and returns false.
            if (newBundle == null)
            {
                result = false;
            }
        }
        
        {
            if (m_toDownload.Contains(da))
            {
                m_toDownload.Remove(da);
            }
            if (result)
            {
                if (da.IsAssetBundle)
                {
                    if (newBundle != null)
                    {
                        // Stored under the identifier so UnloadAsset and the LoadFromAssetBundles
                        // methods can find it.
                        m_loadedAssetBundles[da.FileIdentifier] = newBundle;
                    }
                }
                
                if (!m_cachedAssets.Contains(da))
                {
                    m_cachedAssets.Add(da);
                    // Saved only when the asset is new to the catalogue.
                    if(performSaveAfter)
                    {
                        SaveAssetList();
                    }
                }

                Func<DownloadableAsset, bool> del = null;

                // Call if registered
                m_assetAddedCallBackDictionary.TryGetValue(da.FileIdentifier, out del);

                if (del != null)
                {
                    // With no callback registered the result stays true.
                    result = del(da);
                }

                // If the callback returned false then delete the local data and remove the asset from the catalogue!
                if (!result && !string.IsNullOrEmpty(da.GetPath()) && FileSystem.Provider.Exists(da.GetPath(), FileSystem.FileType.FileCacheHighImportance))
                {
                    FileSystem.Provider.Delete(da.GetPath(), FileSystem.FileType.FileCacheHighImportance);
                    UnloadAsset(da, false, false);
                }

                // Call any delegates
                if (OnAnyNewData != null && callNewData)
                {
                    OnAnyNewData();
                }
            }
            else
            {
                DebugLog.LogError( "[AssetVersionCatalogue] Error Loading AssetBundle: " + da.GetPath());
            }            
        }

        // Purge any memory we've used
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();

        // False after a failed bundle load or a rejection by the added callback.
        return result;
    }

    // Unloads the given asset from memory and the catalogue
    private void UnloadAsset(DownloadableAsset asset, bool performSaveAfter, bool callNewData)
    {
        // Do we need to unload the asset bundle too?
        if (asset.IsAssetBundle)
        {
            // Unload(false) frees the bundle but keeps objects already loaded from it alive.
            if (m_loadedAssetBundles.ContainsKey(asset.FileIdentifier))
            {
                m_loadedAssetBundles[asset.FileIdentifier].Unload(false);
                m_loadedAssetBundles.Remove(asset.FileIdentifier);
            }
        }
        // Removing an asset that isn't listed does nothing, so this is also safe for assets
        // LoadAsset never added.
        m_cachedAssets.Remove(asset);

        // Save the asset list
        if (performSaveAfter)
        {
            SaveAssetList();
        }

        // Call back
        Func<DownloadableAsset, bool> del = null;

        // Call if registered
        m_assetRemovedCallBackDictionary.TryGetValue(asset.FileIdentifier, out del);

        if (del != null)
        {
            // The removed callback's return value is ignored.
            del(asset);
        }

        // Call any delegates
        if (OnAnyNewData != null && callNewData)
        {
            OnAnyNewData();
        }
    }
}
