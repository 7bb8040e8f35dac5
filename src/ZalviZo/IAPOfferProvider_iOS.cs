/*
 * Offers purchases through the App Store on iPhone builds. HasItems, GetAllProducts and
 * OfferForProductID read m_validOffers, and lookups match on the iOS product ID.
 * IsProcessingPurchase reports whether m_currentPurchase is set, and the currency type starts as
 * "UNKNOWN".
 */
using UnityEngine;
using System.Collections.Generic;

// Provides purchasing for iOS devices via their App Store
namespace ZalviZo
{
    public class IAPOfferProvider_iOS : IAPOfferProvider
    {
        List<IAPOfferType> m_candidateOffers;
        List<IAPOfferType> m_validOffers;
        
        IAPOfferType m_currentPurchase;
        
        [SerializeField]
        float m_retryDelay = 5.0f;
        
        string m_mainCurrencyType = "UNKNOWN";
        
        public override bool IsSupportedForCurrentPlatform()
        {
            return Application.platform == RuntimePlatform.IPhonePlayer;
        }
        
        public override bool HasItems()
        {
            return (m_validOffers != null && m_validOffers.Count > 0);
        }

        public override bool IsProcessingPurchase()
        {
            return (m_currentPurchase != null);
        }

        public override string GetMainCurrencyType()
        {
            return m_mainCurrencyType;
        }
        
        public override List<IAPOfferType> GetAllProducts()
        {        
            return m_validOffers;
        }
        
        public override void Setup(List<IAPOfferType> withOffers)        
        {                 
        }
        
        public override void DoPurchase(IAPOfferType offer)
        {
        }
        
        public override IAPOfferType OfferForProductID(string productId)
        {
            // Returns null whenever m_validOffers is null or empty.
            if(HasItems())
                return m_validOffers.Find(delegate(IAPOfferType ot) {return (ot.iOSProductID == productId); });
            return null;
        }  
    }
}
