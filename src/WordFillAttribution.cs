/*
 * Posts one-off attribution events for first launch and for the first and tenth completed levels,
 * each through AttributionManager.PostUniqueEvent with a reference set in the inspector.
 */
using UnityEngine;
using System.Collections;
using ZalviZo;

public class WordFillAttribution : Singleton<WordFillAttribution>
{
    [SerializeField, AdjustEventReference] private string m_onFirstLaunchReference;
    [SerializeField, AdjustEventReference] private string m_onFirstLevelCompleteReference;
    [SerializeField, AdjustEventReference] private string m_onTenthLevelCompleteReference;

    /// <summary>
    /// Reads the completed-level count as it stands, so it must run after the save data has counted
    /// the new completion. Any count other than 1 or 10 posts nothing.
    /// </summary>
    public void OnLevelComplete()
    {
        SaveDataModel saveData = SaveDataManager.Instance.GetSaveDataModel();

        if (saveData.GetNumberOfLevelsCompleted() == 1)
        {
            AttributionManager.Instance.PostUniqueEvent(m_onFirstLevelCompleteReference);
        }
        else if (saveData.GetNumberOfLevelsCompleted() == 10)
        {
            AttributionManager.Instance.PostUniqueEvent(m_onTenthLevelCompleteReference);
        }
    }

    /// <summary>
    /// Unity runs this Start as a coroutine. It checks once per frame until SystemLoader reports it
    /// is initialised, then posts the launch event.
    /// </summary>
    private IEnumerator Start()
    {
        while (!SystemLoader.Instance.IsInitialised())
        {
            yield return null;
        }

        AttributionManager.Instance.PostUniqueEvent(m_onFirstLaunchReference);
    }


}
