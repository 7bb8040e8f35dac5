/*
 * Simulates purchases in the editor, or in builds whose profile bypasses IAPs. Setup keeps the
 * given list as is. DoPurchase records the offer, and two seconds later
 * DelayedPurchaseHandlerEditor reports failure if F is held and success otherwise, with no receipt
 * data, then clears the purchase.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ZalviZo
{
	public class IAPOfferProvider_UnityEditor : IAPOfferProvider
	{
		IAPOfferType	m_currentlyPurchasing;
		
		List<IAPOfferType> m_offers = new List<IAPOfferType>();

		public override bool HasItems()
		{
			return (m_offers != null && m_offers.Count > 0);
		}
		

		public override bool IsProcessingPurchase()
		{
			return (m_currentlyPurchasing != null);
		}

		public override string GetMainCurrencyType()
		{
			return "EDITOR";
		}

		public override bool IsEditorProvider()
		{
			return true;
		}
		
		public override List<IAPOfferType> GetAllProducts()
		{        
			return m_offers;
		}
		
		public override bool IsSupportedForCurrentPlatform()
		{
			return ((Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
			        || Singleton<BuildConfig>.Instance.GetCurrentBuildProfile().m_bypassIAPs); // Editor or IAP bypass
		}
		
		public override void Setup(List<IAPOfferType> withOffers)
		{
			// Stores the caller's list itself, so a null list makes HasItems false.
			m_offers = withOffers;
		}
		
		public override void DoPurchase(IAPOfferType offer)
		{
			// The handler reads m_currentlyPurchasing, which is set on the next line, before the
			// two-second delay ends.
			Invoke("DelayedPurchaseHandlerEditor", 2.0f);
			m_currentlyPurchasing = offer;
		}
		
		public override IAPOfferType OfferForProductID(string productId)
		{
			foreach(IAPOfferType ot in m_offers)
			{
				// Matches on the Android product ID, even in the editor.
				bool match = (ot.AndroidProductID == productId);
				if(match)
				{
					return ot;
				}
			}
			
			return null;
		}
		
		void DelayedPurchaseHandlerEditor()
		{				
			if(Input.GetKey(KeyCode.F)) // fail
				HandlePurchaseFailure(m_currentlyPurchasing, null);
			else // success
				HandlePurchaseSuccess(m_currentlyPurchasing, null); 

			m_currentlyPurchasing = null;
		}
	}
}
