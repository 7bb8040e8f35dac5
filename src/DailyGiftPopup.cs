/*
 * Drives the daily gift popup from prompt to reveal. On Awake it resets to the prompt state, wires
 * the claim and close buttons, and asks the manager for a locked gift whose tokenised description
 * it shows. Claiming hands that same gift back to the manager once and then reveals the panel for
 * its reward type. Closing dismisses the popup through the popup manager.
 */
using UnityEngine;
using ZalviZo;


public class DailyGiftPopup : MonoBehaviour
{
    [SerializeField]tk2dUIItem m_claimButton;
    [SerializeField]tk2dUIItem m_closeButton;

    [SerializeField]GameObject m_closeButtonHierarchy;

    [SerializeField]GameObject m_claimPromptHierarchy;
    [SerializeField]GameObject m_claimRevealHierarchy;

    [SerializeField]GameObject m_coinsHierarchy;
    [SerializeField]tk2dTextMesh m_coinsAmountText;

    [SerializeField]GameObject m_extraCoinsBuyHierarchy;
    [SerializeField]tk2dTextMesh m_extraCoinsMultiplierText;

    [SerializeField]GameObject m_reducedHintCost;
    [SerializeField]tk2dTextMesh m_reducedHintCostMultiplierText;

    [SerializeField]tk2dTextMesh m_descriptionText;

    /// <summary>
    /// Chosen in SetUp and used unchanged for claiming, so the gift that is described is the gift
    /// that is paid.
    /// </summary>
    DailyGiftManager.LockedInGift m_gift;

    bool m_giftClaimed = false;

    void Awake()
    {
        m_giftClaimed = false;

        m_claimRevealHierarchy.SetActive(false);
        m_closeButtonHierarchy.SetActive(false);


        m_claimPromptHierarchy.CustomActivate(true);

        m_claimButton.OnClick += ClaimGift;
        m_closeButton.OnClick += Close;

        m_coinsHierarchy.CustomActivate(false);
        m_reducedHintCost.CustomActivate(false);
        m_extraCoinsBuyHierarchy.CustomActivate(false);

        // SetUp runs after the hierarchies are reset, so each popup instance draws and locks its
        // own gift.
        SetUp();
    }

    void SetUp()
    {
        m_gift = DailyGiftManager.Instance.GetAndLockGift();
        m_descriptionText.text = m_gift.m_rewardInfo.Tokenise(m_gift.GetNamedText(), m_gift.m_giftType).ToUpper();
    }

    /// <summary>
    /// The flag stops repeated taps from claiming twice. ThemeCostLower and FreeTheme have no
    /// reward panel here, so for them only the description remains on screen.
    /// </summary>
    void ClaimGift()
    {
        if (!m_giftClaimed)
        {
            DailyGiftManager.Instance.ClaimGift(m_gift, m_claimButton.transform);

            m_giftClaimed = true;
            WingroveAudio.WingroveRoot.Instance.PostEvent("DailyGiftReveal");

            switch (m_gift.m_giftType)
            {
                case DailyGiftManager.GiftRewardType.Coins:
                {
                    m_coinsAmountText.text = "+" + m_gift.m_rewardInfo.m_coinValue.ToString();
                    m_coinsHierarchy.CustomActivate(true);
                    break;
                }
                case DailyGiftManager.GiftRewardType.HintCostLower:
                {
                    m_reducedHintCostMultiplierText.text = m_gift.GetMultiplierAsPercentageString();
                    m_reducedHintCost.CustomActivate(true);;
                    break;
                }
                case DailyGiftManager.GiftRewardType.CoinBonusFromPurchase:
                {
                    m_extraCoinsMultiplierText.text = m_gift.GetMultiplierAsPercentageString();
                    m_extraCoinsBuyHierarchy.CustomActivate(true);
                    break;
                }
                default:
                    break;
            }

            m_claimPromptHierarchy.CustomActivate(false);
            m_claimRevealHierarchy.CustomActivate(true);
            m_closeButtonHierarchy.CustomActivate(true);
        }
    }

    void Close()
    {
        m_closeButtonHierarchy.CustomActivate(false);

        UIPopupManager.Instance.DismissCurrentPopup();
    }

  
  

}
