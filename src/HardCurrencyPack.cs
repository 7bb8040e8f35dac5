/*
 * Displays one hard-currency pack in the shop and starts its in-app purchase when tapped. Setup
 * stores the CurrencyIAP and hooks the click, then Refresh runs again every frame from Update,
 * looking up the IAP offer and any event sale that replaces it, and updating the countdown, price,
 * banners and description. When a daily-gift shop bonus is active, a second hierarchy shows the
 * bonus-scaled amount instead of the default text. PurchasePack buys the sale offer if one
 * resolves, otherwise the base offer, and ClosePopupOnSuccess dismisses the current popup after a
 * successful result.
 */
using ZalviZo;
using UnityEngine;

public class HardCurrencyPack : MonoBehaviour
{
    [SerializeField]
    private tk2dUIItem m_uiItem;
    [SerializeField]
    private tk2dSprite m_sprite;
    [SerializeField]
    private tk2dTextMesh[] m_defaultDescriptionText;
    [SerializeField]
    private tk2dTextMesh m_dailyGiftDescriptionText;
    [SerializeField]
    private GameObject m_defaultHierarchy;
    [SerializeField]
    private GameObject m_dailyGiftHierarchy;
    [SerializeField]
    private GameObject m_bannerHierarchyValue;
    [SerializeField]
    private GameObject m_bannerHierarchyPopular;
    [SerializeField]
    private ShowOfferPrice m_offerPriceDisplay;
    [SerializeField]
    private CountdownTimerDisplay m_offerCountdownDisplay;

    private CurrencyManager.CurrencyIAP m_currencyOfferToBuy;

    /// <summary>
    /// Must be called before the first Update, because Refresh reads the stored offer.
    /// </summary>
    public void Setup(CurrencyManager.CurrencyIAP currencyOffer, HardCurrencyPopup popup)
    {
        m_currencyOfferToBuy = currencyOffer;
        m_uiItem.OnClick += PurchasePack;

        Refresh();
    }

    private void Refresh()
    {
        IAPOfferType iapOfferForCurrencyPack = Singleton<IAPOffers>.Instance.OfferForUniqueID(m_currencyOfferToBuy.IAPOfferTypeReference);
        // The sale is found by the base offer's unique product ID; a matching sale supplies a
        // replacement offer and possibly an expiry time.
        EventSaleData.EventSale eventSale = Singleton<EventSaleManager>.Instance.GetEventSaleFor(iapOfferForCurrencyPack.UniqueProductID);
        IAPOfferType newIapOfferType = null;

        if (eventSale != null)
        {
            newIapOfferType = Singleton<IAPOffers>.Instance.OfferForUniqueID(eventSale.GetNewIAPReference());

            System.DateTime? saleEndTime = eventSale.GetExpiryTime();
            if (saleEndTime != null)
            {
                // Remaining time is the expiry minus the current UTC time, recomputed on every
                // Refresh so the countdown ticks down frame by frame.
                m_offerCountdownDisplay.SetTimerText(saleEndTime.Value - System.DateTime.UtcNow);
            }
            else
            {
                m_offerCountdownDisplay.SetTimerDisabled();
            }
        }
        else
        {
            m_offerCountdownDisplay.SetTimerDisabled();
        }

        m_sprite.SetSprite(m_currencyOfferToBuy.SpriteName);

        // Without a sale the second argument is null, so only the base offer is passed for
        // display.
        m_offerPriceDisplay.SetUp(iapOfferForCurrencyPack, newIapOfferType);

        m_bannerHierarchyValue.SetActive(m_currencyOfferToBuy.showBestValueBanner);
        m_bannerHierarchyPopular.SetActive(m_currencyOfferToBuy.showPopularBanner);

        int howMuchHardCurrencyForOffer = m_currencyOfferToBuy.HardCurrencyValue;

        string offerTextRef = m_currencyOfferToBuy.OfferText;
        // The localized offer text is a format string whose placeholder receives the pack's
        // currency amount; every default description mesh gets the same upper-cased result.
        string offerDescription = string.Format(ZalviZo.Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(offerTextRef), howMuchHardCurrencyForOffer);
        foreach (tk2dTextMesh descriptionText in m_defaultDescriptionText)
        {
            descriptionText.text = offerDescription.ToUpper();
        }

        DailyGiftManager.ActiveOfferDetails dailyGiftDetails = ZalviZo.Singleton<DailyGiftManager>.Instance.IsShopCoinsBonusActive();
        if(dailyGiftDetails != null)
        {
            // The bonus amount is rounded up: 150 with a multiplier of 1.5 gives 225, while 99
            // with 1.25 gives 123.75, shown as 124.
            int howMuchHardCurrencyForDailyGift = Mathf.CeilToInt(howMuchHardCurrencyForOffer * dailyGiftDetails.m_multiplier);
            string dailyGiftDescription = string.Format(ZalviZo.Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(offerTextRef), howMuchHardCurrencyForDailyGift);
            m_dailyGiftDescriptionText.text = dailyGiftDescription.ToUpper();
            // Exactly one of the default and daily-gift hierarchies is active after each Refresh.
            m_defaultHierarchy.SetActive(false);
            m_dailyGiftHierarchy.SetActive(true);
        }
        else
        {
            m_defaultHierarchy.SetActive(true);
            m_dailyGiftHierarchy.SetActive(false);
        }
    }
    
    /// <summary>
    /// Refreshing every frame keeps the countdown, sale price and daily-gift state current while
    /// the pack is shown.
    /// </summary>
    void Update()
    {
        Refresh();
    }

    void PurchasePack()
    {
        IAPOfferType offerToPurchase = Singleton<IAPOffers>.Instance.OfferForUniqueID(m_currencyOfferToBuy.IAPOfferTypeReference);

        EventSaleData.EventSale eventSale = Singleton<EventSaleManager>.Instance.GetEventSaleFor(m_currencyOfferToBuy.IAPOfferTypeReference);

        IAPOfferType newOfferToPurchase = null;

        if (eventSale != null)
        {
            newOfferToPurchase = Singleton<IAPOffers>.Instance.OfferForUniqueID(eventSale.GetNewIAPReference());
        }

        // With a sale offer the base product ID is passed along with it; otherwise the base offer
        // is bought directly. Both paths report back to ClosePopupOnSuccess.
        if (newOfferToPurchase != null)
        {
            Singleton<PurchaseHooks>.Instance.DoHook(newOfferToPurchase, offerToPurchase.UniqueProductID, ClosePopupOnSuccess);
        }
        else
        {
            Singleton<PurchaseHooks>.Instance.DoHook(offerToPurchase, ClosePopupOnSuccess);
        }
    }

    private void ClosePopupOnSuccess(IAPOffers.IAPResult result)
    {
        // Any result other than Success leaves the popup open; on success the current popup is
        // dismissed only if one is showing.
        if (result == IAPOffers.IAPResult.Success)
        {
            if (Singleton<UIPopupManager>.Instance.IsCurrentlyShowingPopup)
            {
                Singleton<UIPopupManager>.Instance.DismissCurrentPopup();
            }
        }
    }
}
