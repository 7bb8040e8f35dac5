/*
 * Manages hard-currency purchase packs for the shop. SetUpFromJson takes pack definitions from
 * loaded config and registers a purchase hook for each pack's offer reference. ConvertMagProduct
 * supplies the store product ID when a purchase starts. PurchaseCallback credits coins when a
 * purchase succeeds. Both check the daily-gift shop-coins bonus, so a pack bought during the bonus
 * uses a different product ID and pays out more coins.
 */
using System.Collections.Generic;
using UnityEngine;
using ZalviZo;
using TorroVel;
using Newtonsoft.Json;

public class CurrencyManager : Singleton<CurrencyManager>
{
    [SerializeField]
    private GameObject m_hardCurrencyPopup;
    private List<CurrencyIAP> m_currencyPacks;

    public void ShowHardCurrencyPopup()
    {
        Singleton<UIPopupManager>.Instance.DisplayPopup(m_hardCurrencyPopup);
    }
    /// <summary>
    /// Can be called again when newer config arrives. Hooks for the previous packs are removed
    /// first so that old offer references stop triggering PurchaseCallback.
    /// </summary>
    public void SetUpFromJson(List<CurrencyIAP> newItems)
    {
        if (m_currencyPacks != null)
        {
            foreach (CurrencyIAP packType in m_currencyPacks)
            {
                Singleton<PurchaseHooks>.Instance.DeRegister(packType.IAPOfferTypeReference);
            }
        }
        m_currencyPacks = newItems;

        foreach (CurrencyIAP packType in m_currencyPacks)
        {
            PurchaseHooks.PurchaseHook hook = new PurchaseHooks.PurchaseHook(packType.IAPOfferTypeReference, PurchaseCallback, ConvertMagProduct);
            Singleton<PurchaseHooks>.Instance.Register(hook);
        }
    }
    /// <summary>
    /// Builds the store product ID from the offer's base ID. While the shop-coins bonus is active,
    /// the bonus product ID is appended to it.
    /// </summary>
    private string ConvertMagProduct(string iapReference)
    {
        IAPOfferType baseOffer = Singleton<IAPOffers>.Instance.OfferForUniqueID(iapReference);
        string baseProduct = baseOffer.MAGProductID;
        DailyGiftManager.ActiveOfferDetails offerDetails = Singleton<DailyGiftManager>.Instance.IsShopCoinsBonusActive();
        if(offerDetails != null)
        {
            baseProduct += offerDetails.m_productId;
        }
        return baseProduct;
    }
    /// <summary>
    /// Returns the live list, not a copy. It is null until SetUpFromJson has run.
    /// </summary>
    public List<CurrencyIAP> GetAllCoinPurchases()
    {
        return m_currencyPacks;
    }
    /// <summary>
    /// Only a successful result pays out. The pack is found by the hook's original offer reference,
    /// so a reference that matches no current pack awards nothing.
    /// </summary>
    private void PurchaseCallback(IAPOffers.IAPResult result, PurchaseHooks.PurchaseHook purchaseHook, CommerceProduct product)
    {
        if (result == IAPOffers.IAPResult.Success)
        {
            CurrencyIAP packPurchased = null;
            foreach (CurrencyIAP pack in m_currencyPacks)
            {
                if (pack.IAPOfferTypeReference == purchaseHook.GetOriginalIAPReference())
                {
                    packPurchased = pack;
                    break;
                }
            }

            if (packPurchased != null)
            {
                DailyGiftManager.ActiveOfferDetails offerDetails = Singleton<DailyGiftManager>.Instance.IsShopCoinsBonusActive();
                int coinsToAward = packPurchased.HardCurrencyValue;
                if(offerDetails != null)
                {
                    // Rounds up: 75 coins with a 1.5 multiplier is 112.5, which pays 113.
                    coinsToAward = Mathf.CeilToInt(coinsToAward * offerDetails.m_multiplier);
                }
                // The change is recorded and then saved at once, so the award survives if the app
                // closes right after purchase.
                Singleton<SaveDataManager>.Instance.GetSaveDataModel().PredictLocalHardCurrencyChange(coinsToAward, null);
                Singleton<SaveDataManager>.Instance.Save();
            }
        }
    }

    [System.Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class CurrencyIAP
    {
        [JsonProperty]
        [SerializeField]
        public string IAPOfferTypeReference;

        [JsonProperty]
        [SerializeField]
        public int HardCurrencyValue;
        [JsonProperty]
        [SerializeField]
        public bool showBestValueBanner;
        [JsonProperty]
        [SerializeField]
        public bool showPopularBanner;
        [JsonProperty]
        [SerializeField]
        [NamedText]
        public string OfferText;
        [JsonProperty]
        [SerializeField]
        public string SpriteName;
    }
}
