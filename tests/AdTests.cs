using System;
using System.Globalization;
using System.Linq;
using Host;
using Newtonsoft.Json.Linq;
using ObvoTec;
using UnityEngine;
using Xunit;
using ZalviZo;
using static TestSteps;

// Ads (issue 6): the interstitial asked for and shown after a completed level as AppConfig says, its interval
// counters, and the rewarded-video offer when the coin shop closes.
public class AdTests : GameTest
{
	private const string AdUnit = "android-interstitial-level-complete";
	private const string IntervalKey = "adinterval_level_complete_interval";

	private void Start()
	{
		Scene.Build(new HostOptions { DataDir = m_data });
		EngineLoop.RunUntilIdle();
	}

	private void OpenFirstLevel()
	{
		Start();
		Tap("PLAY");
		Tap("Pack");
		Tap("Level");
	}

	// What the debug menu's "Complete current level and move on" does: the board fills itself in and the game
	// finds it solved.
	private static void CompleteLevel()
	{
		BoardManager.Instance.GetCurrentLoadedBoard().Complete(true);
		EngineLoop.RunUntilIdle();
	}

	private static string[] MoPubSince(int from) => MoPub.Told.Skip(from).ToArray();

	private static JObject Counters(string key) => JObject.Parse(PlayerPrefs.GetString(key));

	[Fact]
	public void ACompletedLevelAsksForTheConfiguredInterstitialShowsItAndCountsIt()
	{
		OpenFirstLevel();
		// An ad already loaded in an earlier test's run is not asked for again.
		string[] load = AdSupport.Interstitial.IsPlacementReady("level_complete") ? new string[0]
			: new[] { "requestInterstitialAd " + AdUnit, "interstitial loaded " + AdUnit };
		int told = MoPub.Told.Count;
		int events = Amplitude.Told.Count;

		CompleteLevel();

		Assert.Equal(load.Concat(new[] { "showInterstitialAd " + AdUnit, "interstitial shown " + AdUnit, "interstitial dismissed " + AdUnit }), MoPubSince(told));
		string[] logged = Amplitude.Told.Skip(events).Select(e => e.Split(' ')[1]).ToArray();
		Assert.Contains("OnShowInterstitial", logged);
		Assert.Contains("OnInterstitial", logged);
		Assert.NotNull(SaveDataManager.Instance.GetSaveDataModel().InterstitialLastShownAt);
		JObject counters = Counters(IntervalKey);
		Assert.Equal(0u, (uint)counters["tickCount"]);
		Assert.True((uint)counters["todayImpressionCount"] >= 1);
		Assert.False(AdSupport.Interstitial.IsPlacementReady("level_complete"));
	}

	// AppConfig's own rule: an interstitial once 120 seconds have passed since the last; until then the loaded one waits.
	[Fact]
	public void LevelsWithinTwoMinutesOfAnInterstitialShowNoOther()
	{
		OpenFirstLevel();
		int told = MoPub.Told.Count;
		CompleteLevel();
		uint impressions = (uint)Counters(IntervalKey)["todayImpressionCount"];
		CompleteLevel();
		CompleteLevel();
		Assert.Single(MoPubSince(told), t => t == "showInterstitialAd " + AdUnit);
		Assert.Equal(impressions, (uint)Counters(IntervalKey)["todayImpressionCount"]);
		Assert.True(AdSupport.Interstitial.IsPlacementReady("level_complete"));

		SaveDataManager.Instance.GetSaveDataModel().InterstitialLastShownAt = DateTime.UtcNow.AddSeconds(-121);
		CompleteLevel();
		Assert.Equal(2, MoPubSince(told).Count(t => t == "showInterstitialAd " + AdUnit));
	}

	// A placement of another ad unit keeps its own state while the level-complete unit loads, shows and is dismissed.
	[Fact]
	public void APlacementHearsOnlyItsOwnAdUnit()
	{
		InterstitialPlacement other = new InterstitialPlacement { name = "other", adUnitId = "android-interstitial-other" };
		other.SetupEventListeners();
		try
		{
			other.IsReady = true;
			OpenFirstLevel();
			CompleteLevel();
			Assert.True(other.IsReady);
			other.IsReady = false;
			int told = MoPub.Told.Count;
			CompleteLevel();
			Assert.Contains("interstitial loaded " + AdUnit, MoPubSince(told));
			Assert.False(other.IsReady);
		}
		finally
		{
			other.RemoveEventListeners();
		}
	}

	private static string CloseCoinShop()
	{
		Tap("CoinButton");
		Assert.Equal("HardCurrencyPopup(Clone)", Shell.OpenPopup().name);
		Tap("CloseButton");
		return Shell.OpenPopup()?.name;
	}

	[Fact]
	public void ClosingTheCoinShopOffersAVideoOnlyWhileOneIsAvailable()
	{
		Start();
		Assert.Equal("VideoOfferPopup(Clone)", CloseCoinShop());

		// A build whose AdColony names no zones has no video to offer.
		Scene.Build(new HostOptions { DataDir = m_data });
		((AdColonyManager)UnityEngine.Object.FindObjectOfType(typeof(AdColonyManager))).Set("m_adColonyConfigKey_adZones_android", "");
		EngineLoop.RunUntilIdle();
		Assert.Null(CloseCoinShop());
	}

	[Fact]
	public void AnIntervalCountsTicksAndImpressionsAcrossSessionsAndDays()
	{
		Start();
		AdInterval interval = AdInterval.Create("test");
		interval.Tick();
		interval.Tick();
		interval.Shown();
		interval.Tick();
		Assert.Equal((1u, 3u, 3u, 1u), (interval.TickCount, interval.SessionTickCount, interval.TotalTickCount, interval.TodayImpressionCount));
		Assert.Equal(DateTime.Now.Date, interval.LastImpressionDate.Date);

		// The next launch loads the saved counters; only the session's ticks start again.
		interval = AdInterval.Create("test");
		Assert.Equal((1u, 0u, 3u, 1u), (interval.TickCount, interval.SessionTickCount, interval.TotalTickCount, interval.TodayImpressionCount));

		// Today's impressions start again on the first launch of another day.
		JObject saved = Counters("adinterval_test");
		saved["todayImpressionCountDateString"] = DateTime.Now.AddDays(-1).ToString();
		PlayerPrefs.SetString("adinterval_test", saved.ToString());
		interval = AdInterval.Create("test");
		Assert.Equal((1u, 3u, 0u), (interval.TickCount, interval.TotalTickCount, interval.TodayImpressionCount));
		interval.Shown();
		Assert.Equal(1u, interval.TodayImpressionCount);

		// Counters saved before the phone's region changed load after it.
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			interval = AdInterval.Create("test");
			Assert.Equal((0u, 3u, 1u), (interval.TickCount, interval.TotalTickCount, interval.TodayImpressionCount));
			Assert.Equal(DateTime.Now.Date, interval.LastImpressionDate.Date);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}
}
