/*
 * A serializable set of per-build switches, edited in the Unity inspector and written to JSON.
 * With OptIn serialization only members marked JsonProperty go to JSON, and every field here
 * carries that mark.
 */
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class BuildProfile
{
    [JsonProperty]
    public string m_profileName;

    [JsonProperty]
    public string m_bundleId;

    [JsonProperty]
    public string m_bundleIdAndroid;

    [JsonProperty]
    public AndroidAppStoreType m_androidAppStore;

    [JsonProperty]
    public bool m_bypassIAPs;

    [JsonProperty]
    public bool m_useDevelopmentServers;

    [JsonProperty]
    public bool m_unlockAllLevels;

    [JsonProperty]
    public bool m_noLogging;

    [JsonProperty]
    public bool m_localDataOnly;

    [JsonProperty]
    public bool m_debugMenu;

    [JsonProperty]
    public bool m_allowDebugLanguages;

    public enum AndroidAppStoreType
    {
        GooglePlay,
        AmazonAppStore
    }

    public BuildProfile()
    {
        SetDefaultData();
    }

    /// <summary>
    /// Resets the name, both bundle IDs and the IAP-bypass and level-unlock switches. The store,
    /// server, logging, local-data, debug-menu and language fields keep their current values.
    /// </summary>
    public void SetDefaultData()
    {
        m_profileName = string.Empty;
        m_bundleId = "com.example.wordfill.ios";
        m_bundleIdAndroid = "com.example.wordfill";
        m_bypassIAPs = false;
        m_unlockAllLevels = false;
    }
}
