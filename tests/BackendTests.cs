using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Newtonsoft.Json.Linq;
using Server;
using Spitfire;
using UnityEngine;
using Xunit;
using static TestSteps;

// The backend client (issue 4) as the started game uses it, against the stand-in server on loopback.
public class BackendTests : GameTest
{
	public BackendTests()
	{
		StandInServer.Reset();
	}

	// Starts the game (the billing plugin's listeners go with the last scene).
	private void Build()
	{
		Scene.Build(new HostOptions { DataDir = m_data });
	}

	// Starts the game and waits until it has signed in and loaded its wallet.
	private void Start()
	{
		Build();
		EngineLoop.Frame();
		Until(() => CommerceMethods.CoinWalletAvailable());
	}

	// The backend paths the server was asked for since the given count of requests; analytics events
	// (errors logged by earlier tests' scenes among them) are left out.
	private static List<string> Paths(int from = 0)
	{
		return StandInServer.Received().Skip(from).Select(r => r.Key.Substring("api/".Length)).Where(p => p != "game/common/events").ToList();
	}

	private static JObject FirstSent(string path)
	{
		return JObject.Parse(StandInServer.Received().First(r => r.Key == "api/" + path).Value);
	}

	private static long UserIdLastSent(string path)
	{
		return (long)JObject.Parse(StandInServer.Received().Last(r => r.Key == "api/" + path).Value)["userId"];
	}

	[Fact]
	public void AFirstStartRegistersTheDeviceLogsInAndLoadsCatalogueAndWallet()
	{
		Start();

		Assert.Equal(new[] { "user/device", "user/autoRegister", "user/login", "game/common/settings", "commerce/readDetails", "commerce/getBalance" }, Paths());
		Assert.True(UserMethods.LoggedIn);
		Assert.NotEqual(0, UserMethods.Player.userId);
		Assert.Equal(UserMethods.Player.userId, UserIdLastSent("commerce/getBalance"));
		Assert.Equal(100, CommerceMethods.AvailableCoins);
		Assert.Equal(100, SaveDataManager.Instance.GetSaveDataModel().GetHardCurrency());
		Assert.Equal(10, CommerceMethods.GetProductWithName("hint").prices[0].amount);
	}

	[Fact]
	public void ARestartLogsInTheKeptUserAndAUserTheServerForgotRegistersAgain()
	{
		Start();
		long first = UserMethods.Player.userId;

		int count = StandInServer.Received().Count;
		Start();
		Assert.Equal("user/login", Paths(count)[0]);
		Assert.DoesNotContain("user/autoRegister", Paths(count));
		Assert.Equal(first, UserMethods.Player.userId);

		StandInServer.Reset();
		Start();
		Assert.Equal(new[] { "user/login", "user/device", "user/autoRegister", "user/login" }, Paths().Take(4));
		Assert.True(UserMethods.LoggedIn);
		Assert.NotEqual(first, UserMethods.Player.userId);
		Assert.Equal(UserMethods.Player.userId, UserIdLastSent("commerce/getBalance"));
	}

	// A player kept from another phone (its data restored here) logs in with this phone's device id.
	[Fact]
	public void AKeptPlayerLogsInWithThisPhonesDeviceId()
	{
		Start();
		TorroVel.SessionUser kept = UserMethods.Player;
		kept.deviceId = "another-phone";
		Methods.Persistence.Put("player", kept);

		int count = StandInServer.Received().Count;
		Start();
		JObject login = JObject.Parse(StandInServer.Received().Skip(count).First(r => r.Key == "api/user/login").Value);
		Assert.Equal((string)FirstSent("user/device")["user"]["deviceId"], (string)login["user"]["deviceId"]);
	}

	[Fact]
	public void LevelStartAndCompleteReachTheServer()
	{
		Start();
		Tap("PLAY");
		Tap("Pack");
		Tap("Level");
		Until(() => Paths().Contains("game/genius/levelStarted"));
		// The debug menu's "Complete current level and move on".
		BoardManager.Instance.GetCurrentLoadedBoard().Complete(true);
		// Answered, the persisted requests are dropped.
		Until(() => Paths().Contains("game/genius/levelCompleted") && Directory.GetFiles(Path.Combine(m_data, "spitfire"), "request_*").Length == 0);

		JObject started = FirstSent("game/genius/levelStarted");
		JObject completed = FirstSent("game/genius/levelCompleted");
		Assert.Equal(new object[] { 1, 0, 100 }, new object[] { (int)started["pack"], (int)started["levelInPack"], (int)started["hintsBalance"] });
		Assert.Equal(new object[] { 1, 0, 100 }, new object[] { (int)completed["pack"], (int)completed["levelInPack"], (int)completed["hintsBalance"] });
		Assert.Equal(UserMethods.Player.userId, (long)completed["userId"]);
		// The complete sequence ends (and gives input back).
		EngineLoop.RunUntilIdle();
	}

	[Fact]
	public void APurchaseMadeWhileTheServerIsDownIsSentAfterTheNextLogin()
	{
		Start();
		StandInServer.Down = true;
		Build();
		EngineLoop.RunUntilIdle();
		Assert.False(UserMethods.LoggedIn);
		Assert.False(CommerceMethods.CoinWalletAvailable());

		// The catalogue kept from the last run still names the product; the purchase is settled later.
		bool? paid = null;
		CommerceMethods.PurchaseProduct(CommerceMethods.GetProductWithName("hint"), "1", success => paid = success);
		Assert.True(paid);
		// It is tried, and kept.
		Shell.Wait(1f);

		StandInServer.Down = false;
		int count = StandInServer.Received().Count;
		Assert.DoesNotContain("commerce/purchase", Paths());
		Start();
		List<string> sent = Paths(count);
		Assert.True(sent.IndexOf("user/login") < sent.IndexOf("commerce/purchase"));
		Until(() => CommerceMethods.AvailableCoins == 90);
		Assert.Single(Paths(), "commerce/purchase");
	}

	[Fact]
	public void AServerErrorReachesTheReceiver()
	{
		Start();
		// A theme of 200 coins, more than the wallet holds: the server answers an error.
		bool? paid = null;
		CommerceMethods.PurchaseProduct(CommerceMethods.GetProductWithName("theme_3"), "1", success => paid = success);
		Until(() => paid != null);
		Assert.False(paid);

		paid = null;
		CommerceMethods.PurchaseProduct(CommerceMethods.GetProductWithName("hint"), "1", success => paid = success);
		Until(() => paid != null);
		Assert.True(paid);
		Until(() => CommerceMethods.AvailableCoins == 90);
	}

	[Fact]
	public void AReceiptNoStorePaidIsRefused()
	{
		Start();
		// A receipt in the game's own form (IAPOffers.GetVerificationString) for an order no billing stand-in issued.
		string signedData = new JObject { ["orderId"] = "order-unpaid", ["productId"] = "coins_small" }.ToString();
		string receipt = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(
			new JObject { ["SKPaymentTransactionReceiptSignedData"] = signedData, ["SKPaymentTransactionReceiptSignature"] = "" }.ToString()));
		bool? credited = null;
		CommerceMethods.VerifyCoinsInAppPurchase(CommerceMethods.GetProductWithName("coins_small"), receipt, ok => credited = ok, new Dictionary<string, object>(), "USD");
		Until(() => credited != null);
		Assert.False(credited);
		Assert.Equal(100, CommerceMethods.AvailableCoins);
	}
}
