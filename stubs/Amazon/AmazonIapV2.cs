// Stands in for Amazon's In-App Purchasing plugin (com.amazon.device.iap.cpt): requests, responses, receipts, user data.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using StandIns;
using UnityEngine;

namespace com.amazon.device.iap.cpt
{
	public delegate void GetUserDataResponseDelegate(GetUserDataResponse response);
	public delegate void GetPurchaseUpdatesResponseDelegate(GetPurchaseUpdatesResponse response);
	public delegate void GetProductDataResponseDelegate(GetProductDataResponse response);
	public delegate void PurchaseResponseDelegate(PurchaseResponse response);

	public interface IAmazonIapV2
	{
		RequestOutput GetUserData();
		RequestOutput GetPurchaseUpdates(ResetInput resetInput);
		RequestOutput GetProductData(SkusInput skusInput);
		RequestOutput Purchase(SkuInput skuInput);
		void NotifyFulfillment(NotifyFulfillmentInput notifyFulfillmentInput);
		void AddGetUserDataResponseListener(GetUserDataResponseDelegate listener);
		void AddGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate listener);
		void AddGetProductDataResponseListener(GetProductDataResponseDelegate listener);
		void AddPurchaseResponseListener(PurchaseResponseDelegate listener);
	}

	// The store answers a frame later, for the account and catalogue in AmazonIapPrices.json (userId, marketplace,
	// products: sku -> Price, ProductType). A purchase fails unless a test called TestPayNextPurchase first;
	// a paid receipt stays in the purchase updates until it is fulfilled.
	public sealed class AmazonIapV2Impl : IAmazonIapV2
	{
		public static readonly List<string> Told = new List<string>();
		public static IAmazonIapV2 Instance { get; private set; } = new AmazonIapV2Impl();
		static bool s_payNext;

		class Catalogue
		{
			public string userId { get; set; }
			public string marketplace { get; set; }
			public Dictionary<string, ProductData> products { get; set; }
		}

		readonly List<PurchaseReceipt> m_unfulfilled = new List<PurchaseReceipt>();
		Catalogue m_catalogue;
		GetUserDataResponseDelegate m_userData;
		GetPurchaseUpdatesResponseDelegate m_purchaseUpdates;
		GetProductDataResponseDelegate m_productData;
		PurchaseResponseDelegate m_purchase;

		public static void TestPayNextPurchase() => s_payNext = true;

		// A fresh plugin with no listeners and no receipts, for a rebuilt scene (a restart of the app).
		public static void TestReset()
		{
			Instance = new AmazonIapV2Impl();
			Told.Clear();
			s_payNext = false;
		}

		Catalogue Store
		{
			get
			{
				if (m_catalogue == null)
				{
					using (StreamReader r = new StreamReader(typeof(AmazonIapV2Impl).Assembly.GetManifestResourceStream("Amazon.AmazonIapPrices.json")))
					{
						m_catalogue = JsonConvert.DeserializeObject<Catalogue>(r.ReadToEnd());
					}
				}
				return m_catalogue;
			}
		}

		AmazonUserData User => new AmazonUserData { UserId = Store.userId, Marketplace = Store.marketplace };

		public void AddGetUserDataResponseListener(GetUserDataResponseDelegate listener) => m_userData += listener;
		public void AddGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate listener) => m_purchaseUpdates += listener;
		public void AddGetProductDataResponseListener(GetProductDataResponseDelegate listener) => m_productData += listener;
		public void AddPurchaseResponseListener(PurchaseResponseDelegate listener) => m_purchase += listener;

		public RequestOutput GetUserData()
		{
			return Request("GetUserData", () =>
			{
				Tell("user " + Store.userId + " in " + Store.marketplace);
				m_userData?.Invoke(new GetUserDataResponse { Status = "SUCCESSFUL", AmazonUserData = User });
			});
		}

		public RequestOutput GetPurchaseUpdates(ResetInput resetInput)
		{
			// The Reset flag only goes into the log line. Each answer here lists every receipt not
			// yet fulfilled, whereas the real plugin with Reset false returns only the updates
			// since its previous call.
			return Request("GetPurchaseUpdates reset=" + resetInput.Reset, () =>
			{
				Tell("purchase updates: " + m_unfulfilled.Count + " unfulfilled");
				m_purchaseUpdates?.Invoke(new GetPurchaseUpdatesResponse { Status = "SUCCESSFUL", AmazonUserData = User, Receipts = new List<PurchaseReceipt>(m_unfulfilled) });
			});
		}

		public RequestOutput GetProductData(SkusInput skusInput)
		{
			return Request("GetProductData " + string.Join(",", skusInput.Skus), () =>
			{
				// SKUs missing from the bundled catalogue are simply left out of the map. The real
				// response also names them in a list of unavailable SKUs, which this response
				// class lacks.
				Dictionary<string, ProductData> found = new Dictionary<string, ProductData>();
				foreach (string sku in skusInput.Skus)
				{
					if (Store.products.TryGetValue(sku, out ProductData data))
					{
						found[sku] = data;
					}
				}
				Tell("product data found " + found.Count + " of " + skusInput.Skus.Count);
				m_productData?.Invoke(new GetProductDataResponse { Status = "SUCCESSFUL", ProductDataMap = found });
			});
		}

		public RequestOutput Purchase(SkuInput skuInput)
		{
			string sku = skuInput.Sku;
			bool paid = s_payNext;
			s_payNext = false;
			return Request("Purchase " + sku, () =>
			{
				PurchaseResponse response = new PurchaseResponse { AmazonUserData = User };
				// No purchase dialog appears. A SKU missing from the catalogue gives INVALID_SKU,
				// and without TestPayNextPurchase the answer is FAILED, whereas the real plugin
				// lets the player buy or cancel on the device.
				if (!Store.products.TryGetValue(sku, out ProductData data))
				{
					response.Status = "INVALID_SKU";
				}
				else if (!paid)
				{
					response.Status = "FAILED";
				}
				else
				{
					response.Status = "SUCCESSFUL";
					response.PurchaseReceipt = new PurchaseReceipt { ReceiptId = Guid.NewGuid().ToString("N"), Sku = sku, ProductType = data.ProductType };
					m_unfulfilled.Add(response.PurchaseReceipt);
					Server.Backend.PaidTransaction(response.PurchaseReceipt.ReceiptId);
				}
				Tell("purchase " + sku + ": " + response.Status);
				m_purchase?.Invoke(response);
			});
		}

		public void NotifyFulfillment(NotifyFulfillmentInput notifyFulfillmentInput)
		{
			Tell("NotifyFulfillment " + notifyFulfillmentInput.ReceiptId + " " + notifyFulfillmentInput.FulfillmentResult);
			m_unfulfilled.RemoveAll(r => r.ReceiptId == notifyFulfillmentInput.ReceiptId);
		}

		static RequestOutput Request(string what, Action answer)
		{
			RequestOutput output = new RequestOutput { RequestId = Guid.NewGuid().ToString() };
			Tell(what + " (request " + output.RequestId + ")");
			Later.Run(answer);
			return output;
		}

		static void Tell(string what)
		{
			Told.Add(what);
			Debug.Log("[AmazonIap] " + what);
		}
	}

	public class RequestOutput { public string RequestId { get; set; } }
	public class ResetInput { public bool Reset { get; set; } }
	public class SkuInput { public string Sku { get; set; } }
	public class SkusInput { public List<string> Skus { get; set; } }
	public class NotifyFulfillmentInput
	{
		public string ReceiptId { get; set; }
		public string FulfillmentResult { get; set; }
	}

	public class AmazonUserData
	{
		public string UserId { get; set; }
		public string Marketplace { get; set; }
	}

	public class ProductData
	{
		public string Price { get; set; }
		public string ProductType { get; set; }
	}

	public class PurchaseReceipt
	{
		public string ReceiptId { get; set; }
		public string Sku { get; set; }
		public string ProductType { get; set; }

		public Dictionary<string, object> GetObjectDictionary() => new Dictionary<string, object> { { "receiptId", ReceiptId }, { "sku", Sku }, { "productType", ProductType } };
	}

	public class GetUserDataResponse
	{
		public string Status { get; set; }
		public AmazonUserData AmazonUserData { get; set; }
	}

	public class GetPurchaseUpdatesResponse
	{
		public string Status { get; set; }
		public AmazonUserData AmazonUserData { get; set; }
		public List<PurchaseReceipt> Receipts { get; set; }
	}

	public class GetProductDataResponse
	{
		public string Status { get; set; }
		public Dictionary<string, ProductData> ProductDataMap { get; set; }

		public string ToJson() => JsonConvert.SerializeObject(this);
	}

	public class PurchaseResponse
	{
		public string Status { get; set; }
		public AmazonUserData AmazonUserData { get; set; }
		public PurchaseReceipt PurchaseReceipt { get; set; }

		public string ToJson() => JsonConvert.SerializeObject(this);
	}
}
