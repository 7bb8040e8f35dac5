/*
 * Turns each successful purchase from IAPOffers into Adjust attribution events named by two
 * serialized references. Start subscribes, and OnDestroy unsubscribes if IAPOffers still exists.
 * On each purchase, the first-purchase event goes through AttributionManager.PostUniqueEvent, so
 * it posts once per install. The purchase event is tracked directly every time, with the price and
 * currency, plus the transaction id and receipt when a receipt is present.
 */
using UnityEngine;
using com.adjust.sdk;

namespace ZalviZo
{
	public class IAPAttribution : MonoBehaviour
	{

		[SerializeField] [AdjustEventReference] string m_onFirstPurchaseReference;
	
		[SerializeField] [AdjustEventReference] string m_onPurchaseReference;
		
		void Start()
		{
			// call Attribution Manager event handlers
			Singleton<IAPOffers>.Instance.OnSuccessfulPurchaseMade += OnPurchase;
		}

		void OnDestroy()
		{
			if (Singleton<IAPOffers>.Instance != null)
			{
				Singleton<IAPOffers>.Instance.OnSuccessfulPurchaseMade -= OnPurchase;
			}
		}

		void OnPurchase(IAPOfferType ot, IAPReceiptData rd)
		{
			AttributionEvent firstPurchaseEvent = Singleton<AttributionManager>.Instance.EventForName(m_onFirstPurchaseReference);
			if(firstPurchaseEvent != null)
			{
				Singleton<AttributionManager>.Instance.PostUniqueEvent(firstPurchaseEvent);
			}
			
			AttributionEvent purchaseEvent = Singleton<AttributionManager>.Instance.EventForName(m_onPurchaseReference);
			if(purchaseEvent != null)
			{
				// send revenue event
				var iapEvent = purchaseEvent.GetEvent();
				iapEvent.setRevenue(ot.GetPrice(), Singleton<IAPOffers>.Instance.GetMainCurrencyType());
				if (rd != null)
				{
					iapEvent.setTransactionId(rd.TransactionIdentifier);
					iapEvent.setReceipt(rd.ReceiptInfo, rd.TransactionIdentifier);
				}				
				Adjust.trackEvent(iapEvent);
			}
		}
	}
}
