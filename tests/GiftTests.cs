using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using UnityEngine;
using Xunit;
using Prime31;
using ZalviZo;
using Gift = DailyGiftManager.GiftRewardType;
using static TestSteps;

// The daily gift and event sales (issue 11): the gift offered when due, chosen by AppConfig's rules, and what each
// kind gives; a sale's popup shown while its conditions hold, once per its wait. Times are set in the game's save.
public class GiftTests : GameTest
{
	public GiftTests()
	{
		Server.StandInServer.Reset();
	}

	public override void Dispose()
	{
		base.Dispose();
		// The backend forgets the player, whose coins the next test's login would find.
		Server.StandInServer.Reset();
	}

	// A fresh install, once the backend has sent its catalogue and the coin wallet (unless it is down).
	private void Start()
	{
		Scene.Build(new HostOptions { DataDir = m_data });
		EngineLoop.RunUntilIdle();
		if (!Server.StandInServer.Down)
		{
			Until(() => Spitfire.CommerceMethods.GetProductWithName("hint") != null && Spitfire.CommerceMethods.CoinWalletAvailable());
		}
	}

	// Runs the action, then frames until the backend has sent the coin wallet again.
	private static void UntilWalletRefreshed(Action action)
	{
		int refreshed = 0;
		Action<TorroVel.CommerceWallet> count = wallet => refreshed++;
		Spitfire.CommerceMethods.CoinWalletRefreshedEvent += count;
		action();
		Until(() => refreshed > 0);
		Spitfire.CommerceMethods.CoinWalletRefreshedEvent -= count;
	}

	private static string[] Texts => Shell.OpenPopup().GetComponentsInChildren<tk2dTextMesh>().Select(t => t.text).Where(t => t != "").ToArray();
	private static string Label(string item) => Shell.Label(Shell.Reachable().First(i => i.name == item));
	private static bool Bought(string product) => Server.StandInServer.Received().Any(r => r.Key.StartsWith("api/commerce/purchase") && r.Value.Contains("\"name\":\"" + product + "\""));

	private static void SetTime(string field, DateTime utc)
	{
		Save.Set(field, new SerializableDateTime { Date = utc });
	}

	// The player has played for a while: the first hour after the first boot is over.
	private static void OldPlayer() => SetTime("m_firstBootTime", DateTime.UtcNow.AddDays(-2));

	// Back to the menus, as the back buttons and the end of a pack do.
	private static void ToMenus()
	{
		GameState.Instance.GoToLowestSelectable();
		EngineLoop.RunUntilIdle();
	}

	private static Gift Choose() => DailyGiftManager.Instance.GetAndLockGift().m_giftType;

	private static void Claim(Gift expected)
	{
		Assert.Equal(expected, Choose());
		DailyGiftManager.Instance.ClaimGift(DailyGiftManager.Instance.GetAndLockGift(), null);
	}

	[Fact]
	public void TheGiftIsOfferedOnReachingTheMenusOnceDueAndNotInTheFirstHour()
	{
		Start();
		Tap("PLAY");
		Tap("Pack");
		Assert.Null(Popup);

		SetTime("m_firstBootTime", DateTime.UtcNow.AddMinutes(-61));
		ToMenus();
		Assert.Equal("DailyGiftPopup", Popup);
		Tap("ClaimButton");
		Tap("CloseButton");
		Assert.Null(Popup);

		// The next gift comes at the next 08:00 local time.
		DateTime next = DateTime.Today.AddHours(DateTime.Now.Hour < 8 ? 8 : 32).ToUniversalTime();
		Assert.InRange((DailyGiftManager.Instance.GetTimeForNextGift() - next).TotalSeconds, -1, 1);
		ToMenus();
		Assert.Null(Popup);

		SetTime("m_timeLastDailyGiftUsed", DateTime.UtcNow.AddDays(-1.5));
		ToMenus();
		Assert.Equal("DailyGiftPopup", Popup);
	}

	[Fact]
	public void TheGiftIsChosenByTheRulesOfAppConfig()
	{
		Start();
		// A new player: coins score 10, the others nothing.
		Claim(Gift.Coins);

		// The last gift's kind loses 20: a draw between the cheaper hint and the coin bonus.
		Assert.Equal(new[] { Gift.CoinBonusFromPurchase, Gift.HintCostLower }, Enumerable.Range(0, 40).Select(_ => Choose()).Distinct().OrderBy(g => g));

		// A player who has used three hints gets cheaper hints.
		for (int i = 0; i < 3; i++)
		{
			Save.AddUsedHint();
		}
		Claim(Gift.HintCostLower);

		// A player who has bought something gets the coin bonus (the cheaper hint, the last gift, loses 20).
		Tap("CoinButton");
		GoogleIAB.TestPayNextPurchase();
		Tap("Pack");
		Claim(Gift.CoinBonusFromPurchase);
	}

	[Fact]
	public void TheCoinGiftRaisesTheCoinsSavesThemAndTellsTheBackend()
	{
		Start();
		OldPlayer();
		Tap("PLAY");
		Tap("Pack");
		Assert.Equal("DailyGiftPopup", Popup);
		Assert.Equal(new[] { "DAILY GIFT", "25 FREE COINS", "CLAIM" }, Texts);

		UntilWalletRefreshed(() => Tap("ClaimButton"));
		Assert.Equal(new[] { "DAILY GIFT", "25 FREE COINS", "+25", "OK" }, Texts);
		Assert.True(Bought("coins_daily_gift"));
		Assert.Equal(125, Spitfire.CommerceMethods.AvailableCoins);
		Tap("CloseButton");
		Assert.Null(Popup);
		Assert.Equal("CoinButton [125]", Label("CoinButton"));

		Server.StandInServer.Down = true;
		Start();
		Assert.Equal(125, Coins);
		Assert.Equal(Gift.Coins, Save.GetDailyGiftClaimedXTimesAgo(0).m_giftType);
	}

	[Fact]
	public void TheCheaperHintGiftLowersTheHintCostUntilItsTimeIsUp()
	{
		Start();
		OldPlayer();
		for (int i = 0; i < 3; i++)
		{
			Save.AddUsedHint();
		}
		Tap("PLAY");
		Tap("Pack");
		Assert.Contains("HINTS -50% FOR 4 HOURS", Texts);
		Tap("ClaimButton");
		Assert.Contains("-50%", Texts);
		Tap("CloseButton");

		Tap("Level");
		Assert.Matches(@"^HintButton \[HINT \| 10 \| 5 \| -50% \| 3h:59m\]$", Label("HintButton"));
		Select(Board.GetLoadedTemplate().GetWords()[0]);
		UntilWalletRefreshed(() => Tap("HintButton"));
		Assert.True(Bought("hint_offer"));
		Assert.False(Bought("hint"));
		Assert.Equal(95, Coins);

		SetTime("m_timeLastDailyGiftUsed", DateTime.UtcNow.AddHours(-4));
		EngineLoop.RunUntilIdle();
		Assert.Equal("HintButton [HINT | 10]", Label("HintButton"));
	}

	[Fact]
	public void TheCoinBonusGiftAddsItsShareToCoinPurchasesForItsTime()
	{
		Start();
		OldPlayer();
		Save.IncreaseSpentDollars(0.99f);
		Tap("PLAY");
		Tap("Pack");
		Assert.Contains("+25% COINS ON PURCHASES FOR 4 HOURS", Texts);
		Tap("ClaimButton");
		Assert.Contains("+25%", Texts);
		Tap("CloseButton");

		Assert.Matches(@"^CoinButton \[100 \| \+25% \| 3h:59m\]$", Label("CoinButton"));
		Tap("CoinButton");
		Assert.Contains("Pack [125 COINS | $0.99]", Shell.Reachable().Select(Shell.Label));
		GoogleIAB.TestPayNextPurchase();
		UntilWalletRefreshed(() => Tap("Pack"));
		Assert.Contains("purchaseProduct coins_small", GoogleIAB.Told);
		Assert.True(Bought("coins_small_bonus"));
		Assert.Equal(225, Coins);

		SetTime("m_timeLastDailyGiftUsed", DateTime.UtcNow.AddHours(-4));
		EngineLoop.RunUntilIdle();
		Assert.Equal("CoinButton [225]", Label("CoinButton"));
	}

	[Fact]
	public void PausingSchedulesTheGiftReminder()
	{
		Start();
		OldPlayer();
		Tap("PLAY");
		Tap("Pack");
		Tap("ClaimButton");
		Tap("CloseButton");
		EtceteraAndroid.Scheduled.Clear();

		EngineLoop.Pause(true);

		DateTime due = DailyGiftManager.Instance.GetTimeForNextGift().AddMinutes(2);
		Assert.Contains(EtceteraAndroid.Scheduled.Values, n => n.title == "Your daily gift is ready!" && Math.Abs(n.secondsFromNow - (long)(due - DateTime.UtcNow).TotalSeconds) <= 2);
	}

	[Fact]
	public void TheCoinSaleShowsOnlyWhileItsConditionsHold()
	{
		Start();
		Tap("PLAY");
		BoardGroup pack = GameData.Instance.GetAllCategoryGroups()[0].BoardGroups[0];

		// Fewer than 20 coins but no level completed: no sale.
		Save.PredictLocalHardCurrencyChange(-85, null);
		Tap("Pack");
		Assert.Null(Popup);

		// A level completed but 20 coins or more: no sale.
		Save.MarkLevelComplete(pack, pack.GetBoard(GameState.Instance.GetGameDataLanguageCode(), 0));
		Save.PredictLocalHardCurrencyChange(85, null);
		ToMenus();
		Assert.Null(Popup);

		// Both: the sale of the 300 coin pack, its old and new price and the time left.
		Save.PredictLocalHardCurrencyChange(-85, null);
		ToMenus();
		Assert.Equal("OfferCoinPackPopup", Popup);
		Assert.Equal("COIN SALE|300 COINS|$1.99|$0.99", string.Join("|", Texts.Take(4)));
		Assert.Matches(@"^(\d+d:\d+h|\d+h:\d+min|\d+min(:\d+sec)?)$", Texts[4]);
	}

	[Fact]
	public void TheSaleCountdownRunsToLocalMidnightOfItsLastDayInAZoneOffUtc()
	{
		// Twelve hours west of UTC, as the phone's zone.
		string zone = Environment.GetEnvironmentVariable("TZ");
		Environment.SetEnvironmentVariable("TZ", "Etc/GMT+12");
		TimeZoneInfo.ClearCachedData();
		try
		{
			Start();
			Save.PredictLocalHardCurrencyChange(-85, null);
			Tap("CoinButton");

			// The coin sale runs to the midnight ending Sunday, local time; the shop's pack shows what is left ("6d:4h", "9h:12min").
			TimeSpan left = DateTime.Today.AddDays(1 + (7 - (int)DateTime.Today.DayOfWeek) % 7) - DateTime.Now;
			double minutes = Regex.Matches(string.Join(" ", Texts), @"(\d+)(d|h|min|sec)\b").Sum(m => int.Parse(m.Groups[1].Value) * new Dictionary<string, double> { ["d"] = 1440, ["h"] = 60, ["min"] = 1, ["sec"] = 1 / 60.0 }[m.Groups[2].Value]);
			Assert.InRange(left.TotalMinutes - minutes, -1, 60);
		}
		finally
		{
			Environment.SetEnvironmentVariable("TZ", zone);
			TimeZoneInfo.ClearCachedData();
		}
	}

	[Fact]
	public void TheSaleShowsOncePerItsWaitAndBuysTheSaleProduct()
	{
		Start();
		Tap("PLAY");
		BoardGroup pack = GameData.Instance.GetAllCategoryGroups()[0].BoardGroups[0];
		Save.MarkLevelComplete(pack, pack.GetBoard(GameState.Instance.GetGameDataLanguageCode(), 0));
		Save.PredictLocalHardCurrencyChange(-85, null);
		Tap("Pack");
		Assert.Equal("OfferCoinPackPopup", Popup);
		Tap("CloseButton");

		// Not again within EVENT_SALE_MIN_MINUTES_BETWEEN (240).
		ToMenus();
		Assert.Null(Popup);
		Save.SetTimeOfEvent("EVENT_SALE", DateTime.UtcNow.AddMinutes(-241));
		ToMenus();
		Assert.Equal("OfferCoinPackPopup", Popup);

		// Bought through the store: the sale's product, for the pack's coins.
		GoogleIAB.TestPayNextPurchase();
		UntilWalletRefreshed(() => Tap("BuyButton"));
		Assert.Contains("purchaseProduct coins_medium_sale", GoogleIAB.Told);
		Assert.Null(Popup);
		Assert.Equal(400, Coins);
	}
}
