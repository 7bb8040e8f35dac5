using System;
using System.Collections.Generic;
using TorroVel;

namespace Spitfire
{
	// The product catalogue (cached between runs) and the coin wallet of the logged-in user.
	public class CommerceMethods : Methods
	{
		private const string CoinCurrency = "1";

		private static CommerceDetails details;
		private static CommerceWallet wallet;
		private static long predictedCoinChange;

		public static event Action<CommerceWallet> CoinWalletRefreshedEvent;

		// The wallet is known only once this run's login has fetched it.
		public static void Init()
		{
			details = new Cache(Persistence).GetCacheEntry<CommerceDetails>(new CommerceDetails().CacheIdentifier);
			wallet = null;
			predictedCoinChange = 0;
		}

		public static void InitOnLogin()
		{
			QueueExecutor.QueueRequest(new RequestCommerceDetails() { currency = CoinCurrency },
			                           new RequestReceiver<CommerceDetails>((fetched, error) => {
				if (fetched != null)
				{
					details = fetched;
				}
			}));
			RefreshWallet();
		}

		public static CommerceProduct GetProductWithName(string name)
		{
			if (details == null || details.products == null)
			{
				return null;
			}
			return details.products.Find(product => product.name == name);
		}

		public static bool CoinWalletAvailable()
		{
			return wallet != null;
		}

		// The fetched balance plus the changes predicted locally since.
		public static long AvailableCoins
		{
			get { return wallet != null ? wallet.amount + predictedCoinChange : 0; }
		}

		public static void LocalPredictCoinChange(int delta)
		{
			predictedCoinChange += delta;
		}

		// With the wallet the server settles the purchase; without it the local balance has already paid,
		// the persisted request reaches the server once logged in, and the wallet is fetched again after it.
		public static void PurchaseProduct(CommerceProduct product, string currency, Action<bool> callback)
		{
			if (product == null)
			{
				callback(false);
				return;
			}
			RequestPurchase request = new RequestPurchase() { product = product, currency = currency };
			if (!CoinWalletAvailable())
			{
				QueueExecutor.QueueRequest(request, new RequestReceiver<User>((user, error) => {
					if (error == null)
					{
						RefreshWallet();
					}
				}));
				callback(true);
				return;
			}
			QueueExecutor.QueueRequest(request, new RequestReceiver<User>((user, error) => {
				callback(error == null);
				if (error == null)
				{
					RefreshWallet();
				}
			}));
		}

		// Sends the store receipt so the server credits the product's coins to the wallet.
		public static void VerifyCoinsInAppPurchase(CommerceProduct product, string receipt, Action<bool> callback, Dictionary<string, object> context, string purchaseCurrency)
		{
			RequestPurchase request = new RequestPurchase() { product = product, currency = CoinCurrency, receipt = receipt, purchaseCurrency = purchaseCurrency };
			request.AddTrackVarsFromDictionary(context);
			QueueExecutor.QueueRequest(request, new RequestReceiver<User>((user, error) => {
				callback(error == null);
				if (error == null)
				{
					RefreshWallet();
				}
			}));
		}

		private static void RefreshWallet()
		{
			QueueExecutor.QueueRequest(new RequestGetBalance() { currency = CoinCurrency },
			                           new RequestReceiver<CommerceWallet>((fetched, error) => {
				if (error == null)
				{
					wallet = fetched;
					predictedCoinChange = 0;
					if (CoinWalletRefreshedEvent != null)
					{
						CoinWalletRefreshedEvent(wallet);
					}
				}
			}));
		}
	}
}
