/*
 * Shows a badge with a countdown and multiplier text while the daily-gift offer chosen in the
 * inspector is active, and hides it otherwise. Update asks DailyGiftManager for that offer's
 * details every frame. SetUpDisplay treats a null result as inactive, and GetTimeRemainingText
 * turns the span until expiry into a short label.
 */
using UnityEngine;
using ZalviZo;
using System;

public class DailyGiftBadge : MonoBehaviour {

    [SerializeField]
    private GameObject m_activeHierarchy;

    [SerializeField]
    private tk2dTextMesh m_timerText;

    [SerializeField]
    private tk2dTextMesh m_coinMultiplierText;

    [SerializeField]
    private tk2dTextMesh m_giftDescriptionText;

    [SerializeField]
    private bool m_showFullTimeRemaining;

    private DateTime m_expireTime;

    [SerializeField]
    private DailyGiftManager.GiftRewardType m_giftType;

    void Start()
    {
        // Starts hidden, so the first Update with an active offer is what shows it.
        m_activeHierarchy.SetActive(false);
    }


    // Update is called once per frame
    void Update () {
        // Gift types outside these three cases never call SetUpDisplay, so the badge stays hidden
        // from Start.
        switch (m_giftType)
        {
            case DailyGiftManager.GiftRewardType.HintCostLower:
                SetUpDisplay(DailyGiftManager.Instance.IsHintCoinLowerActive());
                break;

            case DailyGiftManager.GiftRewardType.CoinBonusFromPurchase:
                SetUpDisplay(DailyGiftManager.Instance.IsShopCoinsBonusActive());
                break;

            case DailyGiftManager.GiftRewardType.ThemeCostLower:
                SetUpDisplay(DailyGiftManager.Instance.IsThemePriceReducedActive());
                break;
        }
	}

    private void SetUpDisplay(DailyGiftManager.ActiveOfferDetails aod)
    {
        if(aod != null)
        {
            // Checks the active state first so the hierarchy is activated only when it is not
            // already showing, not on every frame.
            if(!m_activeHierarchy.activeInHierarchy)
            {
                m_activeHierarchy.CustomActivate(true);
            }
            if(m_timerText != null)
            {
                // Expiry is subtracted from UtcNow, so the offer's expiry time is treated as UTC.
                TimeSpan timeRemaining = aod.m_expiryTime - System.DateTime.UtcNow;
                m_timerText.text = GetTimeRemainingText(timeRemaining, m_showFullTimeRemaining);
            }
            if(m_coinMultiplierText != null)
            {
                m_coinMultiplierText.text = aod.m_multiplierPercentageString;
            }
            if(m_giftDescriptionText != null)
            {

            }
        }
        else
        {
            if(m_activeHierarchy.activeInHierarchy)
            {
                m_activeHierarchy.SetActive(false);
            }
        }
    }

    private string GetTimeRemainingText(TimeSpan timeRemaining, bool showFullTimeRemaining)
    {
        // Hours are total hours, so 1 day 2 hours shows "26h:0m".
        string text = timeRemaining.ToString();
        // Full mode always shows hours, minutes and seconds. Otherwise precision drops as the time
        // grows: 45s gives "45s", 1m30s gives "1m:30s", 15m20s gives "15m" and 26h5m gives
        // "26h:5m".
        if(showFullTimeRemaining)
        {
            text = string.Format("{0}h:{1}m:{2}s", (int)timeRemaining.TotalHours, timeRemaining.Minutes, timeRemaining.Seconds);
        }
        else if(timeRemaining.TotalHours < 1)
        {
            // Seconds appear only in the last two minutes.
            if(timeRemaining.Minutes < 2)
            {
                if(timeRemaining.Minutes < 1)
                {
                    text = string.Format("{0}s", timeRemaining.Seconds);
                }
                else
                {
                    text = string.Format("{0}m:{1}s", timeRemaining.Minutes, timeRemaining.Seconds);
                }
            }
            else
            {
                text = string.Format("{0}m", timeRemaining.Minutes);
            }
        }
        else
        {
            text = string.Format("{0}h:{1}m", (int)timeRemaining.TotalHours, timeRemaining.Minutes);
        }
        return text;
    }
}
