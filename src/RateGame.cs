/*
 * Shows the rate-game popup on level completion according to a fixed schedule, until the player
 * has reviewed: first after a set number of levels, then at every further interval.
 */
using UnityEngine;
using ZalviZo;

public class RateGame : Singleton<RateGame> {

  [SerializeField]
  private GameObject m_rateGamePopup;

  [SerializeField]
  private int m_firstShowAfterLevel;
  [SerializeField]
  private int m_showAfterNumberOfLevels;

  public void OnLevelComplete() {
    var saveData = SaveDataManager.Instance.GetSaveDataModel();
    if (!saveData.PlayerDidReview) {
      var levels = saveData.GetNumberOfLevelsCompleted();
      if (levels == m_firstShowAfterLevel) {
        UIPopupManager.Instance.DisplayPopup(m_rateGamePopup);
      } else if (levels > m_firstShowAfterLevel) {
        // With the first show at 5 and an interval of 3, the popup appears at 5, 8, 11 and so on.
        if ((levels - m_firstShowAfterLevel) % m_showAfterNumberOfLevels == 0) {
          UIPopupManager.Instance.DisplayPopup(m_rateGamePopup);
        }
      }
    }
  }
}
