/*
 * Keeps sound-effect muting in line with the saved setting. Awake registers it with SystemLoader,
 * and GetDependencies names SaveDataManager because UpdateState reads the mute flag from its save
 * model. StartLoad applies that flag before reporting itself loaded.
 */
using UnityEngine;
using ZalviZo;

public class AudioMuteController : Singleton<AudioMuteController>, LoadableSystem
{
    private bool m_loaded = false;

    public bool IsLoaded()
    {
        return m_loaded;
    }

    public void StartLoad()
    {
        UpdateState();
        m_loaded = true;
    }

    public LoadableSystem[] GetDependencies()
    {
        return new LoadableSystem[] { SaveDataManager.Instance };
    }

    void Awake()
    {
        SystemLoader.Instance.RegisterLoadable(this, "AudioMute");
    }

    /// <summary>
    /// Call again after MuteSoundEffects changes; each call posts exactly one audio event.
    /// </summary>
    public void UpdateState()
    {
        bool mute = SaveDataManager.Instance.GetSaveDataModel().MuteSoundEffects;
        if (mute)
        {
            WingroveAudio.WingroveRoot.Instance.PostEvent("MuteSFX");
        }
        else
        {
            WingroveAudio.WingroveRoot.Instance.PostEvent("UnmuteSFX");
        }
    }
}
