using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Host;
using Newtonsoft.Json;
using Prime31;
using UnityEngine;
using Xunit;
using ZalviZo;
using static TestSteps;

// Sessions (issue 14): interruption popups in order, with their waits and limit; a new session after a
// long pause; local notifications scheduled on pause and cancelled on resume.
public class SessionTests : GameTest
{
	public SessionTests()
	{
		Server.StandInServer.Reset();
	}

	// Starts the game; an old player started more than an hour ago (the daily gift is due); with two
	// levels complete the cross-promotion popup has a game to promote.
	private void Start(bool oldPlayer = false, int levelsComplete = 0)
	{
		Scene.Build(new HostOptions { DataDir = m_data });
		EngineLoop.RunUntilIdle();
		// The coins are the backend wallet's once it has answered.
		for (DateTime end = DateTime.UtcNow.AddSeconds(10); !Spitfire.CommerceMethods.CoinWalletAvailable(); Thread.Sleep(5))
		{
			Assert.True(DateTime.UtcNow < end, "no wallet");
			EngineLoop.Frame();
		}
		if (oldPlayer)
		{
			Scene.AgeSave(2);
		}
		BoardGroup pack = GameData.Instance.GetAllCategoryGroups()[0].BoardGroups[0];
		for (int i = 0; i < levelsComplete; i++)
		{
			Save.MarkLevelComplete(pack, pack.GetBoard(GameState.Instance.GetGameDataLanguageCode(), i));
		}
	}

	// Back to the menus: the category screen, then a pack's levels; each runs the interruptions.
	private static void ToTheMenus()
	{
		Tap("PLAY");
		Tap("Pack");
	}

	private static void Back()
	{
		EngineLoop.PressBack();
		EngineLoop.RunUntilIdle();
	}

	private static string[] Popups => UIPopupManager.Instance.transform.Cast<Transform>().Select(t => t.name.Replace("(Clone)", "")).ToArray();

	private static void Pause(bool paused)
	{
		EngineLoop.Pause(paused);
		EngineLoop.RunUntilIdle();
	}

	[Fact]
	public void InterruptionsShowInTheirOrderOneAtATimeUpToTheLimit()
	{
		// Under 20 coins with a level complete the coin sale shows; the limit is 2 popups a pass.
		Start(oldPlayer: true, levelsComplete: 2);
		Save.PredictLocalHardCurrencyChange(10 - Save.GetHardCurrency(), null);

		ToTheMenus();
		Assert.Equal(new[] { "OfferCoinPackPopup" }, Popups);
		Tap("CloseButton");
		Assert.Equal(new[] { "DailyGiftPopup" }, Popups);
		Tap("ClaimButton");
		Tap("CloseButton");
		Assert.Empty(Popups);
		Assert.Equal(DateTime.MinValue, Save.GetTimeOfEvent("CROSS_PROMOTE"));

		// Back to the categories: the sale and the claimed gift have shown, the next pass reaches the cross-promotion.
		Back();
		Assert.Equal(new[] { "CrossPromoPopup" }, Popups);
		Assert.True(DateTime.UtcNow - Save.GetTimeOfEvent("CROSS_PROMOTE") < TimeSpan.FromMinutes(1));
		Tap("CloseButton");
		Assert.Empty(Popups);
	}

	[Fact]
	public void APopupIsHeldBackUntilItsWaitHasPassed()
	{
		Start(levelsComplete: 2);
		ToTheMenus();
		Assert.Equal(new[] { "CrossPromoPopup" }, Popups);
		Tap("CloseButton");

		// Back to the categories, and a resume: the cross-promotion waits 720 minutes.
		Back();
		Pause(false);
		Assert.Empty(Popups);

		Save.SetTimeOfEvent("CROSS_PROMOTE", DateTime.UtcNow.AddMinutes(-719));
		Pause(false);
		Assert.Empty(Popups);

		Save.SetTimeOfEvent("CROSS_PROMOTE", DateTime.UtcNow.AddMinutes(-721));
		Pause(false);
		Assert.Equal(new[] { "CrossPromoPopup" }, Popups);
	}

	[Fact]
	public void ARestartWithinTheSalesWaitShowsNoSale()
	{
		// Under 20 coins with a level complete the coin sale shows, then waits 240 minutes, a restart between.
		Start(levelsComplete: 1);
		Save.PredictLocalHardCurrencyChange(10 - Save.GetHardCurrency(), null);
		ToTheMenus();
		Assert.Equal(new[] { "OfferCoinPackPopup" }, Popups);

		Start(levelsComplete: 1);
		Save.PredictLocalHardCurrencyChange(10 - Save.GetHardCurrency(), null);
		ToTheMenus();
		Assert.Empty(Popups);
	}

	[Fact]
	public void AResumeAfterMoreThanTheMinimumGapStartsANewSessionAndOnALaterDayANewDay()
	{
		Start();
		int sessions = 0, days = 0;
		NewSessionDetector.Instance.OnNewSessionStart += () => sessions++;
		NewSessionDetector.Instance.OnNewDaySessionStart += () => days++;

		Pause(true);
		Pause(false);
		Assert.Equal(0, sessions);
		Assert.Equal(0, days);

		// The pause lasted 59 s, then 61 s; the minimum gap is 60 s.
		Pause(true);
		PlayerPrefs.SetString("LastSessionEnded", DateTime.UtcNow.AddSeconds(-59).Ticks.ToString());
		Pause(false);
		Assert.Equal(0, sessions);

		Pause(true);
		PlayerPrefs.SetString("LastSessionEnded", DateTime.UtcNow.AddSeconds(-61).Ticks.ToString());
		List<string> logged = new List<string>();
		Application.LogCallback log = (text, trace, type) => logged.Add(text);
		Application.logMessageReceivedThreaded += log;
		Pause(false);
		Application.logMessageReceivedThreaded -= log;
		Assert.Equal(1, sessions);
		// The asset catalogue checks for new content again.
		Assert.Contains("[AssetVersionCatalogue] Game ready - checking for new versions", logged);

		Pause(true);
		PlayerPrefs.SetString("LastSessionEnded", DateTime.UtcNow.AddDays(-1).Ticks.ToString());
		Pause(false);
		Assert.Equal(1, days);
	}

	private static List<int> Pending => JsonConvert.DeserializeObject<List<int>>(PlayerPrefs.GetString("AndroidPendingNotifications"));

	// The game's notifications (the daily gift's reminder has its own title) since the pause.
	private static List<AndroidNotificationConfiguration> Scheduled(List<int> ids) =>
		ids.Select(id => EtceteraAndroid.Scheduled[id]).Where(n => n.title == "Word puzzles").ToList();

	[Fact]
	public void PausingSchedulesTheRulesThatHoldAndResumingCancelsThem()
	{
		Start();
		Pause(true);
		List<int> ids = Pending;
		List<AndroidNotificationConfiguration> scheduled = Scheduled(ids);

		// The coin rule holds with 100 coins and takes the word rule's place (same exclusivity bit).
		Assert.Equal(new[] { "You have 100 coins to spend on hints!", "New puzzles are waiting for you." }, scheduled.Select(n => n.subtitle));
		// In 1 and 3 days, moved on to 08:00 if that falls in the quiet hours (22:00 to 08:00).
		int[] minutes = { 1440, 4320 };
		for (int i = 0; i < 2; i++)
		{
			Assert.InRange(scheduled[i].secondsFromNow, minutes[i] * 60, minutes[i] * 60 + 10 * 3600 + 1);
			Assert.InRange(DateTime.Now.AddSeconds(scheduled[i].secondsFromNow).TimeOfDay, TimeSpan.FromHours(8), TimeSpan.FromHours(22));
		}

		Pause(false);
		Assert.Empty(Pending);
		Assert.DoesNotContain(ids, id => EtceteraAndroid.Scheduled.ContainsKey(id));
	}

	[Fact]
	public void WithFewerCoinsTheWordRuleNamesAWordOfTheCurrentLevel()
	{
		Start(levelsComplete: 1);
		Save.PredictLocalHardCurrencyChange(50 - Save.GetHardCurrency(), null);
		Pause(true);

		BoardGroup pack = GameData.Instance.GetAllCategoryGroups()[0].BoardGroups[0];
		string word = pack.GetBoard(GameState.Instance.GetGameDataLanguageCode(), 1).GetWords()[0].GetWord().ToUpper();
		Assert.Equal(new[] { "Can you find the word " + word + "?", "New puzzles are waiting for you." }, Scheduled(Pending).Select(n => n.subtitle));
	}

	[Fact]
	public void ATimeInTheQuietHoursMovesToTheirEnd()
	{
		Start();
		DateTime tomorrow = DateTime.Now.Date.AddDays(1);
		// Local times: 23:30 moves to 08:00 the next day, 03:00 to 08:00 the same day, 12:00 stays.
		(DateTime at, DateTime expected)[] cases =
		{
			(tomorrow.AddHours(23.5), tomorrow.AddDays(1).AddHours(8)),
			(tomorrow.AddHours(3), tomorrow.AddHours(8)),
			(tomorrow.AddHours(12), tomorrow.AddHours(12)),
		};
		foreach ((DateTime at, DateTime expected) in cases)
		{
			LocalNotificationScheduler.Instance.ScheduleNotification(DateTime.UtcNow + (at - DateTime.Now), "title", "body");
			long seconds = EtceteraAndroid.Scheduled[Pending.Last()].secondsFromNow;
			Assert.InRange(seconds, (expected - DateTime.Now).TotalSeconds - 2, (expected - DateTime.Now).TotalSeconds + 2);
		}
	}
}
