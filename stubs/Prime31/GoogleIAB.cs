// Stands in for Prime31's Google Play billing plugin: GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using StandIns;
using UnityEngine;

// The store answers a frame later. Its catalogue is GoogleIABPrices.json (sku -> priceAmountMicros, priceCurrencyCode).
// A purchase is not paid unless a test called TestPayNextPurchase first; a paid purchase is held until consumed.
// Billing is supported unless a test called TestBillingNotSupportedNextInit first.
// The plugin's listeners are static and outlive a scene, so a rebuilt scene (a restart of the app) calls TestReset.
public static class GoogleIAB
{
	public static readonly List<string> Told = new List<string>();
	static readonly List<GooglePurchase> s_held = new List<GooglePurchase>();
	static Dictionary<string, GoogleSkuInfo> s_catalogue;
	static bool s_initialised;
	static bool s_payNext;
	static bool s_unsupportedNext;
	static int s_orders;

	public static void TestPayNextPurchase() => s_payNext = true;
	public static void TestBillingNotSupportedNextInit() => s_unsupportedNext = true;

	// Forgets listeners, held purchases and what it was told, as a fresh install would have it.
	public static void TestReset()
	{
		GoogleIABManager.Forget();
		s_held.Clear();
		Told.Clear();
		s_initialised = false;
		s_payNext = false;
		s_unsupportedNext = false;
	}

	static Dictionary<string, GoogleSkuInfo> Catalogue
	{
		get
		{
			if (s_catalogue == null)
			{
				using (StreamReader r = new StreamReader(typeof(GoogleIAB).Assembly.GetManifestResourceStream("Prime31.GoogleIABPrices.json")))
				{
					s_catalogue = JsonConvert.DeserializeObject<Dictionary<string, GoogleSkuInfo>>(r.ReadToEnd());
				}
				foreach (KeyValuePair<string, GoogleSkuInfo> p in s_catalogue)
				{
					p.Value.productId = p.Key;
				}
			}
			return s_catalogue;
		}
	}

	public static void init(string publicKey)
	{
		Tell("init");
		bool unsupported = s_unsupportedNext;
		s_unsupportedNext = false;
		Later.Run(() =>
		{
			if (unsupported)
			{
				Answer("billing not supported", () => GoogleIABManager.BillingNotSupported("Billing unavailable"));
				return;
			}
			s_initialised = true;
			GoogleIABManager.BillingSupported();
		});
	}

	public static void queryInventory(string[] skus)
	{
		Tell("queryInventory " + string.Join(",", skus));
		Later.Run(() =>
		{
			if (!s_initialised)
			{
				Answer("queryInventory failed: billing not initialised", () => GoogleIABManager.QueryInventoryFailed("Billing not initialised"));
				return;
			}
			List<GoogleSkuInfo> found = new List<GoogleSkuInfo>();
			foreach (string sku in skus)
			{
				if (Catalogue.TryGetValue(sku, out GoogleSkuInfo info))
				{
					found.Add(info);
				}
			}
			Answer("queryInventory found " + found.Count + " of " + skus.Length + ", " + s_held.Count + " held",
				() => GoogleIABManager.QueryInventorySucceeded(new List<GooglePurchase>(s_held), found));
		});
	}

	public static void purchaseProduct(string sku, string developerPayload)
	{
		Tell("purchaseProduct " + sku);
		bool paid = s_payNext;
		s_payNext = false;
		Later.Run(() =>
		{
			string refusal = !s_initialised ? "Billing not initialised"
				: !Catalogue.ContainsKey(sku) ? "Item unavailable"
				: s_held.Exists(p => p.productId == sku) ? "Item already owned"
				: !paid ? "User canceled" : null;
			if (refusal != null)
			{
				Answer("purchase " + sku + " failed: " + refusal, () => GoogleIABManager.PurchaseFailed(refusal));
				return;
			}
			GooglePurchase purchase = new GooglePurchase
			{
				productId = sku,
				orderId = "order-" + (++s_orders),
				packageName = AndroidJavaObject.packageName,
				purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
				purchaseState = GooglePurchase.GooglePurchaseState.Purchased,
				developerPayload = developerPayload,
				purchaseToken = Guid.NewGuid().ToString("N"),
				signature = "",
			};
			s_held.Add(purchase);
			Server.Backend.PaidTransaction(purchase.orderId);
			Answer("purchase " + sku + " paid: " + purchase.orderId, () => GoogleIABManager.PurchaseSucceeded(purchase));
		});
	}

	public static void consumeProduct(string sku)
	{
		Tell("consumeProduct " + sku);
		Later.Run(() =>
		{
			GooglePurchase held = s_held.Find(p => p.productId == sku);
			if (held == null)
			{
				Answer("consume " + sku + " failed: not owned", () => GoogleIABManager.ConsumePurchaseFailed("Item not owned"));
				return;
			}
			s_held.Remove(held);
			Answer("consume " + sku + " succeeded: " + held.orderId, () => GoogleIABManager.ConsumePurchaseSucceeded(held));
		});
	}

	static void Answer(string what, Action raise)
	{
		Tell(what);
		raise();
	}

	static void Tell(string what)
	{
		Told.Add(what);
		Debug.Log("[GoogleIAB] " + what);
	}
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void Forget()
	{
		billingSupportedEvent = null;
		billingNotSupportedEvent = null;
		queryInventorySucceededEvent = null;
		queryInventoryFailedEvent = null;
		purchaseSucceededEvent = null;
		purchaseFailedEvent = null;
		consumePurchaseSucceededEvent = null;
		consumePurchaseFailedEvent = null;
	}

	internal static void BillingSupported() => billingSupportedEvent?.Invoke();
	internal static void BillingNotSupported(string error) => billingNotSupportedEvent?.Invoke(error);
	internal static void QueryInventorySucceeded(List<GooglePurchase> held, List<GoogleSkuInfo> found) => queryInventorySucceededEvent?.Invoke(held, found);
	internal static void QueryInventoryFailed(string error) => queryInventoryFailedEvent?.Invoke(error);
	internal static void PurchaseSucceeded(GooglePurchase purchase) => purchaseSucceededEvent?.Invoke(purchase);
	internal static void PurchaseFailed(string error) => purchaseFailedEvent?.Invoke(error);
	internal static void ConsumePurchaseSucceeded(GooglePurchase purchase) => consumePurchaseSucceededEvent?.Invoke(purchase);
	internal static void ConsumePurchaseFailed(string error) => consumePurchaseFailedEvent?.Invoke(error);
}

public class GooglePurchase
{
	public enum GooglePurchaseState { Purchased }

	public string productId;
	public string orderId;
	public string packageName;
	public long purchaseTime;
	public GooglePurchaseState purchaseState;
	public string developerPayload;
	public string purchaseToken;
	public string signature;

	public override string ToString() => $"<GooglePurchase> productId: {productId}, orderId: {orderId}, purchaseState: {purchaseState}";
}

public class GoogleSkuInfo
{
	public string productId;
	public string priceAmountMicros;
	public string priceCurrencyCode;

	public override string ToString() => $"<GoogleSkuInfo> productId: {productId}, price: {priceAmountMicros} micros {priceCurrencyCode}";
}
