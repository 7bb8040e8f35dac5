/*
 * Sells offers through Google Play billing on Android builds whose profile targets the Google Play
 * store. On a supported platform, Start subscribes to the billing plugin's events and initialises
 * the plugin with the serialized key. The billing-supported event sets m_initialised; failed
 * initialisation, inventory queries and consumption each retry after m_retryDelay seconds. Setup
 * records the offers that have an Android product ID and queries their SKUs, or schedules a retry
 * if billing is not ready yet. The inventory result fills m_validOffers and the currency and
 * settles purchases already owned. A purchase sets m_purchaseInProgess, which the success, consume
 * and failure events read to report the result and then clear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

// Provides purchasing for Android devices via Google Play
namespace ZalviZo
{
    public class IAPOfferProvider_GooglePlay : IAPOfferProvider
    {
        // Google key
        [SerializeField]
        string m_androidKey;
        
        List<IAPOfferType> m_candidateOffers;
        List<IAPOfferType> m_validOffers;
        
        /// <summary>
        /// Set by DoPurchase and cleared once the purchase is reported. Plugin events are tied to
        /// this offer, not to the product in the event data.
        /// </summary>
        IAPOfferType m_purchaseInProgess;
        
        /// <summary>
        /// Set only by the billing-supported event. While it is false, Setup schedules a retry
        /// instead of calling the plugin.
        /// </summary>
        bool m_initialised;
        
        /// <summary>
        /// Delay in seconds before each retry of init, the inventory query and consumption.
        /// </summary>
        [SerializeField]
        float m_retryDelay = 5.0f;
        
        /// <summary>
        /// Stays "UNKNOWN" until an inventory response matches a SKU, then holds the currency code
        /// of the last matched SKU.
        /// </summary>
        string m_mainCurrencyType = "UNKNOWN";
        
        public override bool IsSupportedForCurrentPlatform()
        {
            // Have a fancy switch on the build for enabling/disabling unity IAPS
            var profile = Singleton<BuildConfig>.Instance.GetCurrentBuildProfile();            
            // Needs both an Android device and a build profile whose Android store is Google Play.
            return (Application.platform == RuntimePlatform.Android && (profile.m_androidAppStore == BuildProfile.AndroidAppStoreType.GooglePlay));
        }
        
        public override bool HasItems()
        {
            return (m_validOffers != null && m_validOffers.Count > 0);
        }
        
        public override bool IsProcessingPurchase()
        {
            return (m_purchaseInProgess != null);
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
            // Cancel any pending query inventory retry and query for the new offers
            StopCoroutine("WaitAndRetryProductQuery");

            // Setup is skipped while a purchase is in progress, so a retry or resume does not
            // replace the offer lists mid-purchase. An empty or null list also leaves the
            // candidates unchanged.
            if(withOffers != null && withOffers.Count > 0 && !IsProcessingPurchase())
            {
                DebugLog.Log("[IAPOfferProvider] Querying Inventory with Items:");
                // build candidate product lists so we can retry setup operations on tmeout
                m_candidateOffers = new List<IAPOfferType>(); 
                // Product IDs sent to the plugin keep the same order as m_candidateOffers.
                var offerIDs = new List<string>();
                foreach(var offer in withOffers)
                {                    
                    if(!string.IsNullOrEmpty(offer.AndroidProductID))
                    {
                        DebugLog.Log("[IAPOfferProvider] " + offer.AndroidProductID);
                        m_candidateOffers.Add(offer);
                        offerIDs.Add(offer.AndroidProductID);
                    }
                }

                // if we initialised call into plugin otherwise wait for callback
                if(m_initialised)
                {
                    GoogleIAB.queryInventory(offerIDs.ToArray());           
                }                
                else
                {
                    // If billing isn't ready, Setup runs again with the stored candidates after
                    // the delay, and keeps doing so until the billing-supported event has fired.
                    this.StartCoroutine("WaitAndRetryProductQuery");
                }
            }
        }
        
        /// Should have items etc
        public override void DoPurchase(IAPOfferType offer)
        {
            DebugLog.Log("[IAPOfferProvider] DoPurchase: " + offer.AndroidProductID);
            
            // Buys only after the inventory has produced valid offers. Otherwise it only logs a
            // warning and raises no failure.
            if(HasItems())
            {
                // we should be able to ref equality since we return from the array above
                m_purchaseInProgess = m_validOffers.Find(delegate(IAPOfferType ot) {
                    return (ot.AndroidProductID == offer.AndroidProductID);
                });                    
                                        
                // An offer missing from the valid list is reported as failed at once, with a
                // reason naming its product ID.
                if(m_purchaseInProgess != null)
                {
                    // call into GP to purchase product via SKU
                    GoogleIAB.purchaseProduct(m_purchaseInProgess.AndroidProductID, "abcdefg"); // need to supply a string to check against the returned receipt
                }
                else
                {
                    var data = new Dictionary<string, object>();
                    data.Add("reason", "No Valid Offer for " + offer.AndroidProductID);
                    HandlePurchaseFailure(offer, data);
                }
            }
            else
            {
                DebugLog.LogWarning("[IAPOfferProvider] No Valid Offers to Purchase!");
            }            
        }
        
        public override IAPOfferType OfferForProductID(string productId)
        {
            if(HasItems())
                return m_validOffers.Find(delegate(IAPOfferType ot) {return (ot.AndroidProductID == productId); });
            return null;
        }
        
        void Start()
        {                          
            // Handlers are attached only on a supported platform, so on other platforms the plugin
            // is never initialised and HasItems stays false.
            if(IsSupportedForCurrentPlatform())
            {
                GoogleIABManager.billingSupportedEvent += () => 
                {
                    DebugLog.Log ("[IAPOfferProvider] Billing Supported!");
                    m_initialised = true;
                };
                
                GoogleIABManager.billingNotSupportedEvent += message =>
                {
                    DebugLog.Log ("[IAPOfferProvider] Billing not supported: " + message + ". Retrying in " + m_retryDelay + " seconds...");
                    // Init is retried after the delay each time the plugin reports billing as
                    // unsupported.
                    this.StartCoroutine(WaitAndRetryInit());
                }; 
                
                GoogleIABManager.purchaseSucceededEvent += purchaseInfo =>
                {                    
                    if(m_purchaseInProgess != null)
                    {
                        // A consumable is not reported here; its success waits for the consume
                        // event, so the award follows consumption. A non-consumable is reported at
                        // once with a receipt built from the purchase info.
                        if(m_purchaseInProgess.isConsumable)
                        {
                            DebugLog.Log("[IAPOfferProvider] Attempting to Consume: " + m_purchaseInProgess.AndroidProductID);
                            GoogleIAB.consumeProduct(m_purchaseInProgess.AndroidProductID);
                        }
                        else
                        {
                            var rd = new IAPReceiptData(purchaseInfo);
                            HandlePurchaseSuccess(m_purchaseInProgess, rd);
                            
                            m_purchaseInProgess = null;
                        }
                    }
                    else
                    {
                        DebugLog.LogError("[IAPOfferProvider] GoogleIABManager.purchaseSucceededEvent - m_purchaseInProgress is null!");
                    }
                };
                
                GoogleIABManager.purchaseFailedEvent += message =>
                {
                    var data = new Dictionary<string, object>();
                    data.Add("reason", message);
                    // The failure is reported even when no purchase is in progress, in which case
                    // the offer passed is null.
                    HandlePurchaseFailure(m_purchaseInProgess, data);

                    // reset product for retry
                    m_purchaseInProgess = null;
                    
                    // A purchase may have completed before the query inventory call, for example, the player pressed the purchase button
                    // before we had a valid SKU response. So if a purchase fails we try and get the latest inventory in order to cancel the purchase.
                    // i.e. set PurchaseInProgress to null
                    this.StartCoroutine("WaitAndRetryProductQuery");
                };
                
                // Completes a consumable purchase started through DoPurchase. Consumes started
                // from the inventory path run while no purchase is in progress, land in the else
                // branch and award nothing here, because that path has already reported success.
                GoogleIABManager.consumePurchaseSucceededEvent += purchaseInfo =>
                {                    
                    if(m_purchaseInProgess != null)
                    {
                        DebugLog.Log("[IAPOfferProvider] Consumed: " + m_purchaseInProgess.AndroidProductID);
                        var rd = new IAPReceiptData(purchaseInfo);
                        HandlePurchaseSuccess(m_purchaseInProgess, rd);
                        
                        m_purchaseInProgess = null;
                    }
                    else
                    {
                        DebugLog.LogError("[IAPOfferProvider] Attempting to consume an <UNKNOWN> Product! Cannot Award Player with Product..");
                    }
                };

                GoogleIABManager.consumePurchaseFailedEvent += reason =>
                {
                    if(m_purchaseInProgess != null)
                    {
                        DebugLog.Log("[IAPOfferProvider] Failed to Consume: " + m_purchaseInProgess.AndroidProductID + "(" + reason + "). Retrying..");
                        
                        // Retries consuming the same product ID after the delay. The purchase
                        // stays in progress until a consume succeeds.
                        this.StartCoroutine(WaitAndRetryConsume(m_purchaseInProgess.AndroidProductID));
                    }
                    else
                    {
                        DebugLog.LogWarning("[IAPOfferProvider] Failed to Consume an <UNKNOWN> Product(" + reason + ")...");

                        // With no purchase to tie the failure to, this refreshes the inventory,
                        // which lists owned purchases again.
                        this.StartCoroutine("WaitAndRetryProductQuery");
                    }
                };
                
                GoogleIABManager.queryInventoryFailedEvent += error =>
                {
                    DebugLog.LogWarning("[IAPOfferProvider] query inventory failed: " + error);

                    this.StartCoroutine("WaitAndRetryProductQuery");         
                };
                
                // take in separate list as we may have retrieved pre-existing product."sandbox" purchases.
                GoogleIABManager.queryInventorySucceededEvent += (List<GooglePurchase> existingPurchases, List<GoogleSkuInfo> validSkuInfo) =>
                {
                    // Handled as a coroutine so existing purchases can be processed one per frame.
                    this.StartCoroutine(OnProductInventoryReceiptSuccess(existingPurchases, validSkuInfo));
                };            

                // Called last, once every handler is attached.
                GoogleIAB.init(m_androidKey);
            }
        }
        
        void OnApplicationPause(bool paused)
        {
            // Called when resumed
            if(!paused && IsSupportedForCurrentPlatform())
            {
                this.StartCoroutine("WaitAndRetryProductQuery");
            }
        }
               
        IEnumerator OnProductInventoryReceiptSuccess(List<GooglePurchase> existingPurchases, List<GoogleSkuInfo> validSkuInfo)
        {
            // The list is rebuilt on every response, so an offer missing from this response drops
            // out of HasItems and lookups.
            m_validOffers = new List<IAPOfferType>();

            // Offers are accepted only when the response has as many SKUs as there are candidates.
            // For example, 5 candidates and 4 SKUs leave m_validOffers empty and schedule another
            // query, while the existing purchases below are still handled.
            if(m_candidateOffers.Count == validSkuInfo.Count)
            {
                // we initialised correctly so add the SKUs
                foreach(var offer in m_candidateOffers)
                {
                    var skuInfo = validSkuInfo.Find(ot => (ot.productId == offer.AndroidProductID));

                    if(skuInfo != null)
                    {
						DebugLog.Log("[IAPOfferProvider] Found Offer:\n" + skuInfo.ToString() + "\nRelatedt to: " + offer.AndroidProductID);
                        m_validOffers.Add(offer);

                        offer.AndroidProductInfo = skuInfo;
                        // Each match overwrites the currency, so the code of the last matched SKU
                        // wins.
                        m_mainCurrencyType = offer.AndroidProductInfo.priceCurrencyCode;
                    }
                    else
                    {
                        Debug.LogWarning("[IAPOfferProvider] - IAPOfferType has no matching SKU: " + offer);
                    }
                }
            }
            else
            {
                this.StartCoroutine("WaitAndRetryProductQuery");
            }
            
            // check for any existing purchases - should only be 3rd party purchases
            if(existingPurchases.Count > 0)
            {
                // if we already have purchases that are not accounted for
                // we need to complete them and let the server validate them. This means the 
                // server has responsibility to validate all purchases (Android below 4.4 should 
                // be checked for CB purchases and protected)
                foreach(GooglePurchase purchaseInfo in existingPurchases)
                { 
                    // Existing purchases are matched against all candidates, not only valid
                    // offers, so they are settled even when the SKU count check failed.
                    var ot = m_candidateOffers.Find(offer => (purchaseInfo.productId == offer.AndroidProductID));
                    
                    if(ot != null)
                    {
                        DebugLog.Log("[IAPOfferProvider] Found Existing Purchase: " + purchaseInfo + ", try and consume...");
                        try
                        {
                            IAPReceiptData receiptData = new IAPReceiptData(purchaseInfo);
                            // Success is reported before consuming; the consume event that follows
                            // finds no purchase in progress and awards nothing. An exception from
                            // either call is logged, and the loop moves on to the next purchase.
                            HandlePurchaseSuccess(ot, receiptData);

                            if(ot.isConsumable)
                            {
                                GoogleIAB.consumeProduct(ot.AndroidProductID);
                            }
                        }
                        catch (Exception e)
                        {
                            DebugLog.LogException(e);
                        }
                    }

                    // Yields once per purchase, so a long backlog is spread across frames.
                    yield return null; // don't do any work here
                }
            }
            else
            {
                DebugLog.Log("[IAPOfferProvider] No Pending Transactions.");
            }
        }
        
        /// <summary>
        /// Runs Setup again with the stored candidates after the delay. If Setup has never stored
        /// any candidates, they are null and Setup returns without querying.
        /// </summary>
        IEnumerator WaitAndRetryProductQuery()
        {
            yield return new WaitForSeconds(m_retryDelay);

            Setup(m_candidateOffers);
        }
        
        /// <summary>
        /// Retries consumption after the delay, and consumes again on each failure while the
        /// purchase is in progress.
        /// </summary>
        IEnumerator WaitAndRetryConsume(string productId)
        {
            yield return new WaitForSeconds(m_retryDelay);

            GoogleIAB.consumeProduct(productId);
        }

        /// <summary>
        /// Initialises again with the same key after the delay.
        /// </summary>
        IEnumerator WaitAndRetryInit()
        {     
            yield return new WaitForSeconds(m_retryDelay);

            GoogleIAB.init(m_androidKey);
        }        
    }
}
