/*
 * Holds the build profile chosen in the inspector for the whole run, plus the list of profiles
 * available to pick from. Awake turns DebugLog off when the profile asks for no logging and keeps
 * the object across scene loads. Other systems read the profile through GetCurrentBuildProfile.
 */
using UnityEngine;
using System.Collections.Generic;
using ZalviZo;

public class BuildConfig : Singleton<BuildConfig>
{
    [SerializeField]
    private BuildProfile m_selectedBuildProfile;

    [SerializeField]
    private List<BuildProfile> m_allAvailableBuildProfiles = new List<BuildProfile>();

    void Awake()
    {
        if (m_selectedBuildProfile.m_noLogging)
        {
            DebugLog.SetLogging(false);
        }

        DontDestroyOnLoad(this);
    }

    public BuildProfile GetCurrentBuildProfile()
    {
        return m_selectedBuildProfile;
    }

    /// <summary>
    /// Only swaps the reference; the logging switch made in Awake is not applied again.
    /// </summary>
    public void SetCurrentBuildProfile(BuildProfile buildProfile)
    {
        m_selectedBuildProfile = buildProfile;
    }

    public List<BuildProfile> GetAllAvailableBuildProfiles()
    {
        return m_allAvailableBuildProfiles;
    }

    public bool GetUseLocalFilesOnly()
    {
        return m_selectedBuildProfile.m_localDataOnly;
    }
}
