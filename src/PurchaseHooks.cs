/*
 * Routes purchases through hooks keyed by an original purchase reference. Each hook supplies a
 * store product name and a completion action. DoHook finds the hook for a reference, resolves its
 * store product, starts the purchase for the requested offer and, on the result, runs the hook's
 * action before the caller's callback. If no hook or store product is found, the error is logged
 * and neither callback runs.
 */
using ZalviZo;
using Spitfire;
using TorroVel;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PurchaseHooks : Singleton<PurchaseHooks>
{
	public class PurchaseHook
	{
		private string m_productOriginalIAP;
		/// <summary>
		/// Invoked with the purchase result, this hook and the store product used.
		/// </summary>
		private Action<IAPOffers.IAPResult, PurchaseHook, CommerceProduct> m_initiatePurchaseAction;
        private Func<string, string> m_magProductAction;

        public PurchaseHook(string originalIAPRef, Action<IAPOffers.IAPResult, PurchaseHook, CommerceProduct> onCompleteAction, Func<string, string> getMagProduct)
		{
			m_productOriginalIAP = originalIAPRef;
			m_initiatePurchaseAction = onCompleteAction;
            m_magProductAction = getMagProduct;
		}

		public bool Matches(string iapRef)
		{
			return m_productOriginalIAP == iapRef;
		}

		public string GetOriginalIAPReference()
		{
			return m_productOriginalIAP;
		}

		public void DoAction(IAPOffers.IAPResult result, CommerceProduct magProduct)
		{
			if(m_initiatePurchaseAction != null)
			{
				m_initiatePurchaseAction(result, this, magProduct);
			}
		}

        public string GetMagProductString()
        {
            // A custom lookup, given the original reference, overrides the offer's MAGProductID.
            if(m_magProductAction != null)
            {
                return m_magProductAction(m_productOriginalIAP);
            }
            else
            {
                var typeInfo = Singleton<IAPOffers>.Instance.OfferForUniqueID( m_productOriginalIAP );
                return typeInfo.MAGProductID;
            }
        }
	}

	private List<PurchaseHook> m_purchaseHooks = new List<PurchaseHook>();

	public void Register(PurchaseHook hook)
	{
        // A duplicate is only logged and is still added; lookups then take the last one added.
        foreach (PurchaseHook existingHook in m_purchaseHooks)
        {
            if (existingHook.GetOriginalIAPReference() == hook.GetOriginalIAPReference())
            {
                DebugLog.LogError("[PurchaseHooks] Trying to register for hook " + hook.GetOriginalIAPReference() + " but it already exists...");
            }
        }

        m_purchaseHooks.Add(hook);
	}

	public void DeRegister(string originalProductId)
	{
		PurchaseHook hookToRemove = null;
		// With no break, the last matching hook is removed, which leaves any earlier duplicate
		// registered.
		foreach(PurchaseHook hook in m_purchaseHooks)
		{
			if(hook.Matches(originalProductId) == true)
			{
				hookToRemove = hook;
			}
		}

		if(hookToRemove != null)
		{
			m_purchaseHooks.Remove(hookToRemove);
		}
	}

	public void DoHook(IAPOfferType iapToPurchase, Action<IAPOffers.IAPResult> onComplete)
	{
		// The offer's own product ID doubles as the hook reference.
		DoHook(iapToPurchase, iapToPurchase.UniqueProductID, onComplete);
	}

	public void DoHook(IAPOfferType offerToPurchase, string hookRef, Action<IAPOffers.IAPResult> onComplete)
	{
		DebugLog.Log("[PurchaseHooks] Starting purchase with AP: " + offerToPurchase.UniqueProductID + " for HOOK: " + hookRef);

		PurchaseHook foundHook = null;
		// The last matching hook wins, as in DeRegister.
		foreach(PurchaseHook hook in m_purchaseHooks)
		{
			if(hook.Matches(hookRef) == true)
			{
				foundHook = hook;
			}
		}

		if(foundHook != null)
		{
            string magProductID = foundHook.GetMagProductString();
            CommerceProduct magProduct = Spitfire.CommerceMethods.GetProductWithName( magProductID );
            if(magProduct != null)
            {
                // Process purchase
                Singleton<IAPOffers>.Instance.PurchaseItem(offerToPurchase,
                (IAPOffers.IAPResult result, IAPOfferType offerPurchased, IAPReceiptData receipt) =>
                {
                    Debug.Log("YEAH HERE I AM IN THE RESULT OF PURCHASE ITEM");
                    // The hook's action runs before the caller's onComplete, and it runs for every
                    // result, not just success.
                    foundHook.DoAction(result, magProduct);
                    if(onComplete != null)
                    {
                        onComplete(result);
                    }
                },
                magProduct);
            }
            else
            {
                DebugLog.LogError("[PurchaseHooks] Trying to purchase, but can't find IAP offer: " + offerToPurchase.UniqueProductID + " HOOK- " + hookRef);
            }
		}
		else
		{
			DebugLog.LogError("[PurchaseHooks] Couldn't find purchase hook for: IAP- " + offerToPurchase.UniqueProductID + " HOOK- " + hookRef);
		}
	}
}
