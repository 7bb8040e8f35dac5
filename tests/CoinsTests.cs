using System;
using System.Collections.Generic;
using System.Linq;
using com.adjust.sdk;
using com.amazon.device.iap.cpt;
using Host;
using UnityEngine;
using Xunit;
using ZalviZo;
using static TestSteps;

// Coins (issue 10): the counter, the coin shop and buying coins through each store.
public class CoinsTests : GameTest
{
	public CoinsTests()
	{
		Server.StandInServer.Reset();
	}

	// A fresh install of the build for the store ("webgl": the web build, whose store is Facebook's), once the
	// backend has sent its catalogue and the coin wallet; the web player logs in to Facebook when asked.
	private void Start(string store, bool online = true, bool facebookLogin = true)
	{
		Scene.Build(new HostOptions { DataDir = m_data, Store = store == "webgl" ? "googleplay" : store, Platform = store == "webgl" ? "webgl" : "android" });
		EngineLoop.RunUntilIdle(1f);
		if (online)
		{
			Until(() => Spitfire.CommerceMethods.GetProductWithName("coins_small") != null && Spitfire.CommerceMethods.CoinWalletAvailable());
		}
		if (store == "webgl" && facebookLogin)
		{
			Shell.Tap("FacebookLogin");
			Until(() => IAPOffers.Instance.HasReceivedItemData() && IAPOffers.Instance.GetMainCurrencyType() == "USD");
		}
	}

	private static bool ShopOpen => UIPopupManager.Instance.IsCurrentlyShowingPopup;
	private static string[] Labels => Shell.Reachable().Select(Shell.Label).ToArray();

	private static void PayNext(string store)
	{
		switch (store)
		{
			case "googleplay": GoogleIAB.TestPayNextPurchase(); break;
			case "amazon": AmazonIapV2Impl.TestPayNextPurchase(); break;
			default: Facebook.Unity.FB.Canvas.NextPayPaid = true; break;
		}
	}

	private static List<string> ReceiptsSent => Server.StandInServer.Received()
		.Where(r => r.Key.StartsWith("api/commerce/purchase") && r.Value.Contains("\"receipt\"")).Select(r => r.Value).ToList();

	[Theory]
	[InlineData("googleplay", "$0.99", "trackEvent pur4se revenue 0.99 USD transaction ")]
	[InlineData("amazon", "US$ 0.99", "trackEvent pur4se revenue 0.99 USD transaction ")]
	[InlineData("webgl", "$0.99", "trackEvent pur4se revenue 0.99 USD")]
	public void PaidPurchaseCreditsSavesVerifiesAttributesAndClosesTheShop(string store, string price, string attribution)
	{
		Start(store);
		Assert.Equal(100, Coins);
		Tap("CoinButton");
		Assert.True(ShopOpen);
		Assert.Equal(new[] { "CloseButton [X]", "Pack [100 COINS | " + price + "]", "Pack [300 COINS | " + price.Replace("0.99", "1.99") + "]",
			"Pack [1000 COINS | " + price.Replace("0.99", "3.99") + "]" }, Labels);

		Adjust.Told.Clear();
		PayNext(store);
		Tap("Pack");
		// The web store's payment is checked by Parse calls that answer on their own threads.
		Until(() => Coins == 200);
		Assert.False(ShopOpen);
		Until(() => ReceiptsSent.Count == 1);
		Assert.Contains("\"name\":\"coins_small\"", ReceiptsSent[0]);
		Assert.Contains(Adjust.Told, t => t.StartsWith("trackEvent fp1st1"));
		Assert.Contains(Adjust.Told, t => t.StartsWith(attribution));

		// The backend credited the store's transaction, once: the same receipt again credits nothing.
		bool? credited = null;
		Spitfire.CommerceMethods.VerifyCoinsInAppPurchase(Spitfire.CommerceMethods.GetProductWithName("coins_small"),
			(string)Newtonsoft.Json.Linq.JObject.Parse(ReceiptsSent[0])["receipt"], ok => credited = ok, new Dictionary<string, object>(), "USD");
		Until(() => credited != null);
		Assert.False(credited);
		// A restart with the backend up loads its wallet.
		Start(store, true, false);
		Assert.Equal(200, Coins);

		// The coins are in the save: a restart with the backend down still has them.
		Server.StandInServer.Down = true;
		Start(store, false, false);
		Assert.False(Spitfire.CommerceMethods.CoinWalletAvailable());
		Assert.Equal(200, Coins);
	}

	[Theory]
	[InlineData("googleplay")]
	[InlineData("amazon")]
	[InlineData("webgl")]
	public void UnpaidPurchaseChangesNothingAndLeavesTheStoreFreeForTheNext(string store)
	{
		Start(store);
		Tap("CoinButton");
		int adjustEvents = Adjust.Told.Count;

		Tap("Pack");
		Assert.Equal(100, Coins);
		Assert.True(ShopOpen);
		Assert.False(IAPOffers.Instance.IsPurchaseInProgress());
		Assert.Null(GameObject.Find("PurchaseInProgress(Clone)"));
		Assert.Equal(adjustEvents, Adjust.Told.Count);
		Assert.Empty(ReceiptsSent);

		PayNext(store);
		Tap("Pack");
		// The web store's payment is checked by Parse calls that answer on their own threads.
		Until(() => Coins == 200);
		Assert.False(ShopOpen);
	}

	[Theory]
	[InlineData("googleplay")]
	[InlineData("amazon")]
	public void AnOfferTheStoreDoesNotSellFailsAndLeavesTheStoreFreeForTheNext(string store)
	{
		Start(store);
		IAPOffers.IAPResult? result = null;
		IAPOfferType unsold = new IAPOfferType { UniqueProductID = "coins_unsold", AndroidProductID = "coins_unsold", AmazonProductID = "coins_unsold", isConsumable = true };
		IAPOffers.Instance.PurchaseItem(unsold, (r, o, rd) => result = r, Spitfire.CommerceMethods.GetProductWithName("coins_small"));
		Assert.Equal(IAPOffers.IAPResult.Failure, result);
		Assert.False(IAPOffers.Instance.IsPurchaseInProgress());
	}

	// A paid purchase the game did not finish (the app stopped before it was consumed or fulfilled) is held by the
	// store; the next resume awards it once and tells the store, so the pack can be bought again.
	[Theory]
	[InlineData("googleplay")]
	[InlineData("amazon")]
	public void AHeldPurchaseIsAwardedOnceOnResumeAndConfirmedToTheStore(string store)
	{
		Start(store);
		List<string> awarded = new List<string>();
		IAPOffers.Instance.OnSuccessfulPurchaseMade += (offer, receipt) => awarded.Add(receipt.TransactionIdentifier);
		PayNext(store);
		if (store == "googleplay")
		{
			GoogleIAB.purchaseProduct("coins_small", "");
		}
		else
		{
			AmazonIapV2Impl.Instance.Purchase(new SkuInput { Sku = "coins_small" });
		}
		EngineLoop.RunUntilIdle(1f);
		for (int i = 0; i < 2; i++)
		{
			EngineLoop.Pause(true);
			EngineLoop.Pause(false);
			EngineLoop.RunFor(6f);
		}
		Assert.Single(awarded);
		Assert.Contains(store == "googleplay" ? GoogleIAB.Told : AmazonIapV2Impl.Told, t => t.StartsWith("consume coins_small succeeded") || t.EndsWith(" FULFILLED"));

		int coins = Coins;
		Tap("CoinButton");
		PayNext(store);
		Tap("Pack");
		Until(() => Coins == coins + 100);
	}

	[Fact]
	public void BillingNotSupportedAtFirstIsRetriedUntilTheShopHasItsProducts()
	{
		Scene.Build(new HostOptions { DataDir = m_data });
		GoogleIAB.TestBillingNotSupportedNextInit();
		EngineLoop.RunFor(12f);
		Assert.Contains("billing not supported", GoogleIAB.Told);
		Assert.True(IAPOffers.Instance.HasReceivedItemData());
	}

	[Fact]
	public void ATileOnSaleShowsBothPricesAndBuysTheSaleProductForThePacksCoins()
	{
		// AppConfig's sale of the 300 pack runs while the player has fewer than 20 coins.
		Start("googleplay");
		SaveDataManager.Instance.GetSaveDataModel().PredictLocalHardCurrencyChange(-90, null);
		Tap("CoinButton");
		Assert.Equal(new[] { "CloseButton [X]", "Pack [100 COINS | $0.99]", "Pack [300 COINS | $1.99 | $0.99]", "Pack [1000 COINS | $3.99]" }, Labels);

		GoogleIAB.TestPayNextPurchase();
		Tap("3");
		Assert.Contains("purchaseProduct coins_medium_sale", GoogleIAB.Told);
		// The 90 coins were taken locally only: the backend's wallet, refreshed after the receipt, has its 100 plus 300.
		Until(() => Coins == 400);
	}

	[Fact]
	public void ShopWithoutStoreDataShowsTheConnectionBannerInstead()
	{
		// The web build's store answers only once the player is logged in to Facebook.
		Start("webgl", facebookLogin: false);
		Assert.False(IAPOffers.Instance.HasReceivedItemData());
		GameObject banner = Fields.Get<GameObject>(ConnectionErrorMessageBanner.Instance, "m_messageHierarchy");
		Assert.False(banner.activeSelf);

		Shell.Tap("CoinButton");
		EngineLoop.Frame();
		Assert.False(ShopOpen);
		Assert.True(banner.activeSelf);
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<HardCurrencyPack>());
	}

	[Fact]
	public void ARestartWithTheBackendDownShowsTheSavedCoinsOnTheCounter()
	{
		Start("googleplay");
		SaveDataManager.Instance.GetSaveDataModel().PredictLocalHardCurrencyChange(-10, null);
		SaveDataManager.Instance.Save();
		Server.StandInServer.Down = true;
		Start("googleplay", false);
		Assert.Equal("90", GameObject.Find("CoinButton").GetComponentInChildren<tk2dTextMesh>().text);
	}

	[Fact]
	public void CounterShowsTheCoinsAndRampsToANewCount()
	{
		Start("googleplay");
		tk2dTextMesh counter = GameObject.Find("CoinButton").GetComponentInChildren<tk2dTextMesh>();
		Assert.Equal("100", counter.text);

		SaveDataManager.Instance.GetSaveDataModel().PredictLocalHardCurrencyChange(200, null);
		List<int> shown = new List<int>();
		for (int i = 0; i < 60; i++)
		{
			EngineLoop.Frame();
			shown.Add(int.Parse(counter.text));
		}
		Assert.Equal(300, shown.Last());
		Assert.Contains(shown, n => n > 100 && n < 300);
		Assert.Equal(shown.OrderBy(n => n), shown);
	}
}
