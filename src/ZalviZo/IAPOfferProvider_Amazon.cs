#if UNITY_ANDROID
using System;
using System.Collections.Generic;
using UnityEngine;
using com.amazon.device.iap.cpt;

namespace ZalviZo
{
    public class IAPOfferProvider_Amazon : IAPOfferProvider
    {

        private IAmazonIapV2 m_iapService;

        private List<PurchaseReceipt> m_pendingTransactions;
        private List<IAPOfferType> m_candidateOffers;
        private List<IAPOfferType> m_validOffers;

        private IAPOfferType m_currentlyPurchasing;

        private string m_userId;
        private string m_marketplace;

        // AmazonAppStore only supports USD/EUR/GBP/JPY

        public override bool IsSupportedForCurrentPlatform()
        {
            return Application.platform == RuntimePlatform.Android && 
                Singleton<BuildConfig>.Instance.GetCurrentBuildProfile().m_androidAppStore == BuildProfile.AndroidAppStoreType.AmazonAppStore;
        }

        public override List<IAPOfferType> GetAllProducts()
        {
            return m_validOffers;
        }

        public override IAPOfferType OfferForProductID(string productId)
        {
            return m_validOffers.Find(ot => ot.AmazonProductID == productId);
        }

        public override bool HasItems()
        {
            return m_validOffers != null && m_validOffers.Count > 0 && !string.IsNullOrEmpty(m_userId) && !string.IsNullOrEmpty(m_marketplace);
        }

        public override bool IsProcessingPurchase()
        {
            return m_currentlyPurchasing != null;
        }

        public override string GetMainCurrencyType()
        {
            return m_marketplace;
        }

        public override void DoPurchase(IAPOfferType offer)
        {
            // We can't already be purchasing and we need to be ready..
            if (m_currentlyPurchasing == null && IsReady())
            {
                m_currentlyPurchasing = OfferForProductID(offer.AmazonProductID);
                if (m_currentlyPurchasing != null)
                {
                    SkuInput skuInput = new SkuInput();
                    skuInput.Sku = m_currentlyPurchasing.AmazonProductID;
                    m_iapService.Purchase(skuInput);
                }
                else
                {
                    Dictionary<string, object> failureData = new Dictionary<string, object>();
                    failureData.Add("reason", "No Valid Offer for " + offer.AmazonProductID);
                    HandlePurchaseFailure(offer, failureData);
                }
            }
        }

        public override void Setup(List<IAPOfferType> withOffers)
        {
            DebugLog.Log("[IAPOfferProvider] Called Setup");

            if (withOffers != null && withOffers.Count > 0)
            {
                // List offers we support + collect our product IDs
                DebugLog.Log("[IAPOfferProvider] Listing Candidate Offers:");
                m_candidateOffers = new List<IAPOfferType>();
                List<string> productIDs = new List<string>();
                foreach (var offer in withOffers)
                {
                    if (!string.IsNullOrEmpty(offer.AmazonProductID))
                    {
                        DebugLog.Log("[IAPOfferProvider] " + offer.AmazonProductID);
                        m_candidateOffers.Add(offer);
                        productIDs.Add(offer.AmazonProductID);
                    }
                }

                // Validate which of these items are valid
                SkusInput skus = new SkusInput();
                skus.Skus = productIDs;
                RequestOutput output = m_iapService.GetProductData(skus);
                DebugLog.Log("[IAPOfferProvider] Making GetProductData Request. Id: " + output.RequestId);
            }
        }

        private bool IsReady()
        {
            return !string.IsNullOrEmpty(m_userId) && !string.IsNullOrEmpty(m_marketplace);
        }

        void Awake()
        {
            if (IsSupportedForCurrentPlatform())
            {
                DebugLog.Log("[IAPOfferProvider] Registered Callbacks + Fetching User Data...");
                m_iapService = AmazonIapV2Impl.Instance;
                m_iapService.AddGetPurchaseUpdatesResponseListener(OnGotPurchaseUpdateResponse);
                m_iapService.AddGetUserDataResponseListener(OnGotUserData);
                m_iapService.AddPurchaseResponseListener(OnGotPurchaseResponse);
                m_iapService.AddGetProductDataResponseListener(OnGotProductData);

                m_iapService.GetUserData();
            }
        }

        void OnApplicationPause(bool paused)
        {
            // If we are un-pausing, let's make sure we are up to date
            if (!paused && IsSupportedForCurrentPlatform())
            {
                m_iapService.GetUserData();
                ResetInput input = new ResetInput();
                input.Reset = false;
                m_iapService.GetPurchaseUpdates(input);

                // Check Skus
                Setup(m_candidateOffers);
            }
        }

        private void OnGotProductData(GetProductDataResponse gpdr)
        {
            DebugLog.Log("[IAPOfferProvider] GotProductDataResponse: " + gpdr.Status);

            DebugLog.Log(gpdr.ToJson());

            m_validOffers = new List<IAPOfferType>();
            foreach (var offer in m_candidateOffers)
            {
                ProductData productData;
                if (gpdr.ProductDataMap.TryGetValue(offer.AmazonProductID, out productData))
                {
                    DebugLog.Log("[IAPOfferProvider] Found Valid Product with SKU: " + offer.AmazonProductID);
                    offer.AmazonProductData = productData;
                    m_validOffers.Add(offer);
                }
                else
                {
                    DebugLog.Log("[IAPOfferProvider] Could not find Valid Product for SKU: " + offer.AmazonProductID);
                }
            }
        }

        private void OnGotPurchaseResponse(PurchaseResponse pr)
        {
            DebugLog.Log("[IAPOfferProvider] Got a Purchase Response (" + (m_currentlyPurchasing != null ? m_currentlyPurchasing.AmazonProductID : "<UNKNOWN>") + ")!");

            // Some debugging logging
            DebugLog.Log("pr.Status: " + pr.Status);
            DebugLog.Log("pr.AmazonUserData: " + pr.AmazonUserData);
            DebugLog.Log("pr.PurchaseReceipt: " + pr.PurchaseReceipt);
            if (pr.PurchaseReceipt != null)
            {
                DebugLog.Log("pr.PurchaseReceipt.ReceiptId: " + pr.PurchaseReceipt.ReceiptId);
                DebugLog.Log("pr.PurchaseReceipt.Sku: " + pr.PurchaseReceipt.Sku);
                DebugLog.Log("pr.PurchaseReceipt.ProductType: " + pr.PurchaseReceipt.ProductType);
            }

            // We have a current purchase
            if (m_currentlyPurchasing != null)
            {
                UpdateUserData(pr.AmazonUserData);

                // Tell Amazon we awarded the item
                NotifyFulfillmentInput notifyFulfillment = new NotifyFulfillmentInput();
                notifyFulfillment.ReceiptId = pr.PurchaseReceipt != null ? pr.PurchaseReceipt.ReceiptId : null;
                if (pr.Status == "SUCCESSFUL" && pr.PurchaseReceipt != null)
                {
                    IAPReceiptData receiptData = new IAPReceiptData(pr);
                    HandlePurchaseSuccess(m_currentlyPurchasing, receiptData);
                    notifyFulfillment.FulfillmentResult = "FULFILLED";
                }
                else
                {
                    // Declined/Bad Receipt - Can't deliver...
                    Dictionary<string, object> failureData = new Dictionary<string, object>();
                    failureData.Add("reason", pr.ToJson());

                    HandlePurchaseFailure(m_currentlyPurchasing, failureData);
                    notifyFulfillment.FulfillmentResult = "UNAVAILABLE";
                }

                // Notify Amazon
                m_iapService.NotifyFulfillment(notifyFulfillment);

                // Let's not be currently purchasing the item anymore...either way we are done with it.
                m_currentlyPurchasing = null;
            }
            else
            {
                DebugLog.LogError("[IAPOfferProvider] Got a Purchase response with <UNKNOWN> current Purchase.");
            }
        }

        private void OnGotUserData(GetUserDataResponse gudr)
        {
            DebugLog.Log("[IAPOfferProvider] GotUserData: " + gudr.Status);
            UpdateUserData(gudr.AmazonUserData);
        }

        private void OnGotPurchaseUpdateResponse(GetPurchaseUpdatesResponse gpur)
        {
            DebugLog.Log("[IAPOfferProvider] Got Purchase Update: " + gpur.Status);
            UpdateUserData(gpur.AmazonUserData);

            if (gpur.Receipts != null)
            {
                foreach (var receipt in gpur.Receipts)
                {
                    DebugLog.Log("[IAPOfferProvider] Found Purchase Receipt for SKU: " + receipt.Sku + " - Product Type: " + receipt.ProductType);

                    // Award the item and tell Amazon, as a purchase response would
                    IAPOfferType offer = HasItems() ? OfferForProductID(receipt.Sku) : null;
                    if (offer != null)
                    {
                        PurchaseResponse pr = new PurchaseResponse();
                        pr.Status = "SUCCESSFUL";
                        pr.AmazonUserData = gpur.AmazonUserData;
                        pr.PurchaseReceipt = receipt;
                        HandlePurchaseSuccess(offer, new IAPReceiptData(pr));

                        NotifyFulfillmentInput notifyFulfillment = new NotifyFulfillmentInput();
                        notifyFulfillment.ReceiptId = receipt.ReceiptId;
                        notifyFulfillment.FulfillmentResult = "FULFILLED";
                        m_iapService.NotifyFulfillment(notifyFulfillment);
                    }
                }
            }
        }

        private void UpdateUserData(AmazonUserData userData)
        {
            if (userData != null)
            {
                m_userId = userData.UserId;

                /*
                    Valid values: US, GB, DE, ES, FR, IT, JP
                 */
                switch (userData.Marketplace)
                {
                    case "US":
                        m_marketplace = "USD";  // United States - United States Dollar
                        break;

                    case "GB":
                        m_marketplace = "GBP"; // United Kingdom - Pound sterling
                        break;

                    case "DE":
                        m_marketplace = "EUR";     // Germany - Euro
                        break;

                    case "ES":
                        m_marketplace = "EUR";     // Spain - Euro
                        break;

                    case "FR":
                        m_marketplace = "EUR";      // France - Euro
                        break;

                    case "IT":
                        m_marketplace = "EUR";      // Italy - Euro
                        break;

                    case "JP":
                        m_marketplace = "JPY";      // Japan - Japanese Yen
                        break;

                    default:
                        m_marketplace = "UNKNOWN";
                        break;
                }
            }
            else
            {
                m_userId = null;
                m_marketplace = null;
            }

            DebugLog.Log("[IAPOfferProvider] UpdateUserData");
            DebugLog.Log("[IAPOfferProvider] UserId: " + (!string.IsNullOrEmpty(m_userId) ? m_userId : "None"));
            DebugLog.Log("[IAPOfferProvider] Marketplace: " + (!string.IsNullOrEmpty(m_marketplace) ? m_marketplace : "None"));
        }
    }
}
#endif
