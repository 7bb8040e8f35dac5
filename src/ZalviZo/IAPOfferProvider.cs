/*
 * Abstract base for store-specific in-app purchase components. The virtual members default to
 * no-ops or empty answers, so a subclass overrides only what its store needs. Subclasses report
 * outcomes through the three protected Handle methods, which raise the matching public event only
 * when the offer is known and otherwise just log. OfferForUniqueID searches whatever
 * GetAllProducts returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZalviZo
{
    public abstract class IAPOfferProvider : MonoBehaviour
    {
        public event Action<IAPOfferType, IAPReceiptData> OnSuccessfulPurchaseMade;
        public event Action<IAPOfferType, Dictionary<string, object>> OnPurchaseFailure;
        public event Action<IAPOfferType, Dictionary<string, object>> OnPurchaseCancelled;

        public virtual void Setup(List<IAPOfferType> withOffers)
        {

        }

        public virtual void DoPurchase(IAPOfferType offer)
        {
            
        }

        public virtual IAPOfferType OfferForProductID(string productId)
        {
            return null;
        }

        public virtual bool HasItems()
        {
            return false;
        }

        public virtual bool IsProcessingPurchase()
        {
            return false;
        }

        public virtual string GetMainCurrencyType()
        {
            // A placeholder code, so a price lookup by main currency, as in FacebookProductData,
            // finds nothing and yields 0.
            return "EDITORNULL";
        }

        public virtual List<IAPOfferType> GetAllProducts()
        {
            // Null, not an empty list; OfferForUniqueID checks for this, and other callers must
            // too.
            return null;
        }

        public virtual bool IsEditorProvider()
        {
            return false;
        }

        public virtual void RestorePurchases()
        {
            DebugLog.LogWarning("[IAPOfferProvider] Restoring InApp Purchases is not currently supported.");
        }

        public virtual bool IsSupportedForCurrentPlatform()
        {
            return false;
        }

        protected void HandlePurchaseSuccess(IAPOfferType offer, IAPReceiptData receiptData)
        {
            // A success for an unknown offer raises no event, so no listener can award it.
            if (offer != null)
            {
                DebugLog.Log("[IAPOffers] Purchase Successful!");

                if (OnSuccessfulPurchaseMade != null)
                {
                    OnSuccessfulPurchaseMade(offer, receiptData);
                }
            }
            else
            {
                DebugLog.LogError("[IAPOfferProvider] A Purchase succeeded for an <UNKNONW> Product! Cannot award Product..");
            }
        }

        protected void HandlePurchaseFailure(IAPOfferType offer, Dictionary<string, object> data)
        {
            // TryGetValue sets this to null when data lacks a reason key, so only a null
            // dictionary keeps the default text.
            object errorReason = "No Reason";

            if (data != null)
            {
                data.TryGetValue("reason", out errorReason);
            }

            if (offer != null)
            {
                DebugLog.Log("[IAPOffers] Purchase Failed! - " + errorReason);

                if (OnPurchaseFailure != null)
                {
                    OnPurchaseFailure(offer, data);
                }
            }
            else
            {
                DebugLog.LogWarning("[IAPOfferProvider] A Purchase failed for an <UNKNOWN> Product(" + errorReason + ")!");
            }
        }

        protected void HandlePurchaseCancelled(IAPOfferType offer, Dictionary<string, object> data)
        {
            // Starts null, so a missing reason adds nothing to the log message.
            object errorReason = null;
            if (data != null)
            {
                data.TryGetValue("reason", out errorReason);
            }

            if (offer != null)
            {
                DebugLog.Log("[IAPOffers] Purchase Cancelled! " + errorReason);

                if (OnPurchaseCancelled != null)
                {
                    OnPurchaseCancelled(offer, data);
                }
            }
            else
            {
                DebugLog.LogWarning("[IAPOfferProvider] A Purchase was canceled for an <UNKNOWN> Product(" + errorReason + ")!");
            }
        }

        /// <summary>
        /// Linear search by UniqueProductID that returns the first match, or null when none matches
        /// or the provider has no product list.
        /// </summary>
        public IAPOfferType OfferForUniqueID(string uniqueId)
        {
            var offers = GetAllProducts();
            if (offers != null)
            {
                // Find Offer with Unique ID
                foreach (var o in offers)
                {
                    if (o.UniqueProductID == uniqueId)
                    {
                        return o;
                    }
                }
            }
            return null;
        }
    }
}
