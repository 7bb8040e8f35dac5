/*
 * Shows the unlock-all-themes offer, checking every frame and on enable. The offer stays hidden
 * once everything is unlocked, or when the base IAP offer or its commerce product is missing. An
 * active event sale supplies a replacement offer used for the price display, a countdown and the
 * purchase. A buy click prefers that sale offer, and completion refreshes the display and closes
 * the popup.
 */
using UnityEngine;
using ZalviZo;

public class UnlockAllThemesDisplay : MonoBehaviour 
{
	[SerializeField]
	GameObject m_unlockAllThemesHierarchy;

	[SerializeField]
	UIPopUp m_popup;

	[SerializeField]
	private tk2dUIItem m_buttonItem;

	[SerializeField]
	private ThemeListDisplay m_themeListDisplay;

	[SerializeField]
	private ShowOfferPrice m_offerPriceDisplay;

	[SerializeField]
	private CountdownTimerDisplay m_countdownTimerDisplay;

	[SerializeField]
	private string m_originalIAPReference = "word_all_wallpapers";
	
	void Refresh()
	{
		var show = false;
		
		if(!SaveDataManager.Instance.GetSaveDataModel().AreAllThemesUnlocked())
		{
			// Check for IAP that will toggle it off.
			var iapOffer = IAPOffers.Instance.OfferForUniqueID(m_originalIAPReference);
			// Non-null sale data means an event sale holds a replacement IAP reference for this
			// offer.
			var salesData = EventSaleManager.Instance.GetEventSaleFor(m_originalIAPReference);

			IAPOfferType magIapData = null;

			if(salesData != null)
			{
				magIapData = IAPOffers.Instance.OfferForUniqueID(salesData.GetNewIAPReference());
			}

			if(iapOffer != null)
			{
				var magitem = Spitfire.CommerceMethods.GetProductWithName(iapOffer.MAGProductID);

				if(m_offerPriceDisplay != null)
				{
					// The price display is set up whenever the base offer exists, even if the
					// product lookup below fails.
					m_offerPriceDisplay.SetUp(iapOffer, magIapData);
				}
				if(magitem != null)
				{
					show = true;

					if(salesData != null)
					{
						if(m_countdownTimerDisplay != null)
						{
							var expiry = salesData.GetExpiryTime();
							if(expiry != null)
							{
								// The countdown is expiry minus the current UTC time; an expiry
								// two hours ahead shows two hours.
								var timeLeft = expiry.Value - System.DateTime.UtcNow;
								m_countdownTimerDisplay.SetTimerText(timeLeft);
							}
							else
							{
								m_countdownTimerDisplay.SetTimerDisabled();
							}
						}
					}
					else
					{
						if(m_countdownTimerDisplay != null)
						{
							m_countdownTimerDisplay.SetTimerDisabled();
						}
					}
				}
			}
		}
		
		m_unlockAllThemesHierarchy.SetActive(show);
	}
	
	void Update()
	{
		// Refreshing every frame keeps the countdown and visibility current.
		Refresh();
	}
	
	void OnEnable()
	{
		Refresh();
	}

	void Awake()
	{
		m_buttonItem.OnClick += ClickBuyButton;
	}

	void OnComplete(IAPOffers.IAPResult result)
	{
		if(result == IAPOffers.IAPResult.Success)
		{
			Refresh();
		}

		if(m_popup != null)
		{
			m_popup.DismissPopup();

			// Analytics is sent only when a popup is present, whatever the result.
			AnalyticsInterface.Instance.OnIAPDiscountOfferClicked(EventSaleManager.Instance.CurrentPrioritySale, result);
		}
	}

	void ClickBuyButton()
	{
		var iapOffer = IAPOffers.Instance.OfferForUniqueID(m_originalIAPReference);

		var salesData = EventSaleManager.Instance.GetEventSaleFor(m_originalIAPReference);

		bool triggered = false;

		if(salesData != null)
		{
			var magIapData = IAPOffers.Instance.OfferForUniqueID(salesData.GetNewIAPReference());
			if(magIapData != null)
			{
				// The sale path passes the original reference as well, and the triggered flag
				// stops the base offer from also being bought.
				PurchaseHooks.Instance.DoHook(magIapData, m_originalIAPReference, OnComplete);
				triggered = true;
			}
		}

		if(!triggered)
		{
			if(iapOffer != null)
			{
				PurchaseHooks.Instance.DoHook(iapOffer, OnComplete);
			}
		}
	}
}
