/*
 * Toggles the saved sound-effects mute flag and shows the matching muted or unmuted hierarchy.
 * Start waits for SystemLoader to initialise before reading save data and hooking the click, so
 * taps do nothing until then.
 */
using System.Collections;
using ZalviZo;
using UnityEngine;

public class MuteSoundEffectsButton : MonoBehaviour 
{
    [SerializeField]
    private tk2dUIItem m_uiItem;
    [SerializeField]
    private GameObject m_unmutedHierarchy;
    [SerializeField]
    private GameObject m_mutedHierarchy;

    private IEnumerator Start()
    {
        while (!Singleton<SystemLoader>.Instance.IsInitialised())
        {
            yield return null;
        }

        UpdateState();

        m_uiItem.OnClick += ToggleMute;
    }

    private void ToggleMute()
    {
        SaveDataModel saveDataModel = Singleton<SaveDataManager>.Instance.GetSaveDataModel();
        // The flag is flipped and saved right away, then UpdateState applies it.
        saveDataModel.MuteSoundEffects = !saveDataModel.MuteSoundEffects;
        Singleton<SaveDataManager>.Instance.Save();

        UpdateState();
    }

    private void UpdateState()
    {
        SaveDataModel saveDataModel = Singleton<SaveDataManager>.Instance.GetSaveDataModel();

        m_unmutedHierarchy.SetActive(!saveDataModel.MuteSoundEffects);
        m_mutedHierarchy.SetActive(saveDataModel.MuteSoundEffects);

        // The audio event is posted on every UpdateState, including the first one at start, so the
        // audio state follows the saved setting.
        if (saveDataModel.MuteSoundEffects)
        {
            WingroveAudio.WingroveRoot.Instance.PostEvent("MuteSFX");
        }
        else
        {
            WingroveAudio.WingroveRoot.Instance.PostEvent("UnmuteSFX");
        }
    }
}
