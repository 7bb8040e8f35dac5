/*
 * Popup advertising a discounted coin pack for the sale EventSaleManager last chose as its
 * priority. On enable it shows the time left until the sale's earliest expiry and the coin amount
 * of the pack matching the sale's original reference, and it dismisses itself if no pack matches.
 * Buying goes through PurchaseHooks, and any purchase result dismisses the popup and is reported
 * to analytics.
 */
using UnityEngine;
using System;
using ZalviZo;
using System.Collections.Generic;

public class OfferCoinPackPopup : MonoBehaviour 
{
	[SerializeField] private UIPopUp m_popup;
	[SerializeField] private tk2dUIItem m_uiItem;
	[SerializeField] private tk2dTextMesh m_coinTextMesh;
    [SerializeField] private CountdownTimerDisplay m_timer;

    [SerializeField] [NamedText] string m_namedTextString;

	private EventSaleData.EventSale m_prioritySale;

    private void Start()
	{
		m_uiItem.OnClick += HandleBuy;
	}
	
	private void OnEnable()
	{
		// GetPrioritySale must have run before the popup is enabled, since the sale is read from
		// CurrentPrioritySale.
		m_prioritySale = Singleton<EventSaleManager>.Instance.CurrentPrioritySale;

		DateTime? expiry = m_prioritySale.GetExpiryTime();

		if ( expiry.HasValue){
			// The expiry is compared with UTC now, so an expiry already passed gives a negative
			// span.
			TimeSpan timeLeft = expiry.Value - System.DateTime.UtcNow;
			m_timer.SetTimerText(timeLeft);

		}else{
			m_timer.SetTimerDisabled();
		}

		CurrencyManager.CurrencyIAP coinPack = null;
		List<CurrencyManager.CurrencyIAP> allCoins = Singleton<CurrencyManager>.Instance.GetAllCoinPurchases();
		foreach(CurrencyManager.CurrencyIAP coins in allCoins)
		{
			if(coins.IAPOfferTypeReference == m_prioritySale.GetOriginalIAPReference())
			{
				coinPack = coins;
				break;
			}
		}

		if(coinPack != null)
		{
			m_coinTextMesh.text = string.Format(Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_namedTextString), coinPack.HardCurrencyValue);
		}
		else
		{
			m_popup.DismissPopup();
		}
	}
	
	private void HandleBuy()
	{
		string productID = m_prioritySale.GetOriginalIAPReference();
		var typeInfo = Singleton<IAPOffers>.Instance.OfferForUniqueID( productID );

        string newProductID = m_prioritySale.GetNewIAPReference();
        var newTypeInfo = Singleton<IAPOffers>.Instance.OfferForUniqueID(newProductID);
        // When the discounted offer exists, it is bought under the hook registered for the
        // original product ID; otherwise the original offer is bought with its own ID as the hook.
        if (newTypeInfo != null)
        {
            Singleton<PurchaseHooks>.Instance.DoHook(newTypeInfo, productID,
                (IAPOffers.IAPResult result) =>
                {
                    this.OnComplete(result);
                });
        }
        else
        {
            Singleton<PurchaseHooks>.Instance.DoHook(typeInfo,
                (IAPOffers.IAPResult result) =>
                {
                    this.OnComplete(result);
		        });
        }
	}
	
	private void OnComplete(IAPOffers.IAPResult result)
	{
		m_popup.DismissPopup();

        Singleton<AnalyticsInterface>.Instance.OnIAPDiscountOfferClicked(m_prioritySale, result);
    }
}
