using System;
using System.Collections.Generic;
using System.Linq;
using com.adjust.sdk;
using Facebook.Unity;
using Host;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using ZalviZo;
using static TestSteps;

// Analytics, attribution, cross-promotion and content updates (issue 15), through the booted game.
public class AnalyticsTests : GameTest
{
	public override void Dispose()
	{
		base.Dispose();
		Parse.ParseServer.ResetAssets();
	}

	/// <summary>
	/// Builds with this test's data folder and runs the loop until idle, so boot work is done
	/// before the first tap; calling it again inside a test relaunches the same install, as the
	/// Adjust and withdrawn-bundle tests do.
	/// </summary>
	private void Start()
	{
		Scene.Build(new HostOptions { DataDir = m_data });
		EngineLoop.RunUntilIdle();
	}

	/// <summary>
	/// Read from GameData on each use, so a count taken after a session reflects categories added
	/// or removed by downloads.
	/// </summary>
	private static List<CategoryGroup> Categories => GameData.Instance.GetAllCategoryGroups();

	// Solves the loaded board as a player would: each word selected by its first square and typed with
	// the letters the board checks its squares against.
	private static void SolveBoard()
	{
		// ToList takes the unsolved words before any typing, so the loop does not re-evaluate
		// IsWordCorrect while words are being solved.
		foreach (BoardTemplate.Word word in Board.GetLoadedTemplate().GetWords().Where(w => !Board.IsWordCorrect(w)).ToList())
		{
			// The start square is tapped at most three times until the board's m_selectedWord is
			// this word; if it still is not after three taps, Solve goes to whatever word is
			// selected.
			for (int i = 0; i < 3 && Fields.Get<BoardTemplate.Word>(Board, "m_selectedWord") != word; i++)
			{
				Shell.Tap(word.m_startLocation.m_x + "," + word.m_startLocation.m_y);
			}
			// Running until idle after each word lets the board's checks, and on the last word the
			// completion, finish before the next tap.
			Shell.Solve();
			EngineLoop.RunUntilIdle();
		}
	}

	private static JObject Amplitude(string eventName, int from)
	{
		// Takes the last matching entry recorded after from and parses the JSON after the prefix,
		// so "logEvent OnLevelComplete {...}" gives the object; with no such entry Last throws
		// InvalidOperationException.
		string told = global::Amplitude.Told.Skip(from).Last(t => t.StartsWith("logEvent " + eventName + " "));
		return JObject.Parse(told.Substring(("logEvent " + eventName + " ").Length));
	}

	// The request bodies the stand-in backend received on that path.
	private static List<JObject> Backend(string path)
	{
		// A path given without its prefix is matched against the received key, so
		// Backend("game/common/events") picks the bodies sent to "api/game/common/events".
		return Server.StandInServer.Received().Where(r => r.Key == "api/" + path).Select(r => JObject.Parse(r.Value)).ToList();
	}

	// The app goes to the background for longer than a session's gap, and comes back.
	private static void NewSession()
	{
		EngineLoop.Pause(true);
		// The end time, in UTC ticks, is written between pausing and resuming, so the resume reads
		// a session that ended two minutes ago.
		PlayerPrefsWrapper.SetString("LastSessionEnded", DateTime.UtcNow.AddMinutes(-2).Ticks.ToString());
		EngineLoop.Pause(false);
	}

	/// <summary>
	/// Assert.Null on this means the catalogue holds no asset under that id.
	/// </summary>
	private static DownloadableAsset Cached(string id) => AssetVersionCatalogue.Instance.GetAssetFromName(id);

	[Fact]
	public void ACompletedLevelReportsItsDetailsToAmplitudeTheBackendAndFacebook()
	{
		Start();
		Tap("PLAY");
		Tap("Pack");
		Tap("Level");
		BoardTemplate template = Board.GetLoadedTemplate();
		BoardGroup pack = GameState.Instance.GetCurrentlySelectedBoardGroup();
		// Both counts are taken after the level opens, so only events from solving it are read
		// below.
		int amplitude = global::Amplitude.Told.Count;
		int facebook = FB.LoggedEvents.Count;

		SolveBoard();

		JObject details = Amplitude("OnLevelComplete", amplitude);
		BoardTemplateProgress progress = Save.GetLevelProgress(pack, template);
		Assert.Equal("CategoryAnimals", (string)details["categoryGroup"]);
		Assert.Equal(1, (int)details["packIndex"]);
		Assert.Equal(pack.GetSaveGameString(), (string)details["levelGroup"]);
		Assert.Equal(0, (int)details["levelIndex"]);
		Assert.Equal(template.GetSaveDataIdentifier(), (string)details["levelName"]);
		Assert.True((bool)details["isComplete"]);
		Assert.True((bool)details["inGame"]);
		Assert.Equal(progress.TimeSpent, (int)details["timeSpent"]);
		Assert.True(progress.TimeSpent > 0);
		Assert.Equal("AppConfig_v_1LanguageData_v_1LanguageData_fr_v_1", (string)details["AssetCatalogue"]);
		// Each solved word is reported under its index.
		List<BoardTemplate.Word> words = template.GetWords();
		Assert.All(Enumerable.Range(0, words.Count), i => Assert.Equal(words[i].GetWord(), (string)details["wordIndex_" + i]));

		// Facebook: the level achieved, after the app activation every such event carries.
		List<AppEvent> appEvents = FB.LoggedEvents.Skip(facebook).ToList();
		// The event just before AchievedLevel must be ActivatedApp, which is why
		// appEvents[achieved - 1] is checked.
		int achieved = appEvents.FindIndex(e => e.Name == AppEventName.AchievedLevel);
		Assert.Equal(template.name, appEvents[achieved].Parameters[AppEventParameterName.Level]);
		Assert.Equal(AppEventName.ActivatedApp, appEvents[achieved - 1].Name);

		// The backend, once signed in, gets the completed level with its duration in milliseconds.
		Until(() => Backend("game/genius/levelCompleted").Count > 0);
		JObject completed = Backend("game/genius/levelCompleted").Last();
		Assert.Equal(1, (int)completed["pack"]);
		Assert.Equal(0, (int)completed["levelInPack"]);
		// The backend gets milliseconds where progress keeps seconds, so a TimeSpent of 12 must
		// arrive as 12000.
		Assert.Equal(progress.TimeSpent * 1000, (int)completed["duration"]);
	}

	[Fact]
	public void QuittingALevelReportsItToTheBackendEventLogWithTheWordsSolvedSoFar()
	{
		Start();
		Tap("PLAY");
		Tap("Pack");
		Tap("Level");
		List<BoardTemplate.Word> words = Board.GetLoadedTemplate().GetWords();
		BoardTemplate.Word word = words.First(w => !Board.IsWordCorrect(w));
		Tap(word.m_startLocation.m_x + "," + word.m_startLocation.m_y);
		Shell.Solve();
		EngineLoop.RunUntilIdle();
		int amplitude = global::Amplitude.Told.Count;

		EngineLoop.PressBack();
		EngineLoop.RunUntilIdle();

		Assert.Equal("LevelSelectScreen", ActiveScreen);
		JObject details = Amplitude("OnLevelQuit", amplitude);
		Assert.False((bool)details["isComplete"]);
		// Only the solved word has a value; every other index is missing from the details, and
		// reading a missing key casts to null.
		Assert.All(Enumerable.Range(0, words.Count), i => Assert.Equal(words[i] == word ? word.GetWord() : null, (string)details["wordIndex_" + i]));
		Until(() => Backend("game/common/events").Any(e => (string)e["header"] == "OnLevelQuit"));
		JObject logged = Backend("game/common/events").Last(e => (string)e["header"] == "OnLevelQuit");
		// The event log's trackVars must equal the Amplitude details as the same JSON text.
		Assert.Equal(details.ToString(), logged["trackVars"].ToString());
	}

	[Fact]
	public void InstallMilestonesGoToAdjustOncePerInstall()
	{
		int adjust = Adjust.Told.Count;
		Start();
		// The first start posts exactly these two entries, in this order.
		Assert.Equal(new[] { "start wordfill-adjust Production", "trackEvent fl1st0" }, Adjust.Told.Skip(adjust));

		Tap("PLAY");
		Tap("Pack");
		Tap("Level");
		SolveBoard();
		Assert.Equal("trackEvent lv1cm0", Adjust.Told.Last());
		Assert.Contains(FB.LoggedEvents, e => e.Name == Scene.FirstLevelCompleteEvent);

		// Eight boards of other packs done: the pack's second board, now open, is the tenth.
		foreach (BoardGroup pack in Categories.SelectMany(c => c.BoardGroups).Skip(1))
		{
			// The count is read once per pack: after the first level it is 1, so the first other
			// pack gives up to 8 boards; a pack with only 5 leaves the count at 6 and the next
			// gives 3, and later packs give none.
			foreach (BoardTemplate board in pack.GetBoardTemplates(Language).Take(9 - Save.GetNumberOfLevelsCompleted()))
			{
				Save.MarkLevelComplete(pack, board);
			}
		}
		Assert.Equal(9, Save.GetNumberOfLevelsCompleted());
		adjust = Adjust.Told.Count;
		SolveBoard();
		Assert.Equal(new[] { "trackEvent lv10c0" }, Adjust.Told.Skip(adjust));

		// The same install starting again posts no milestone again.
		adjust = Adjust.Told.Count;
		Start();
		Assert.True(SystemLoader.Instance.IsInitialised());
		// The relaunch posts only the start entry, with no trackEvent.
		Assert.Equal(new[] { "start wordfill-adjust Production" }, Adjust.Told.Skip(adjust));
	}

	[Fact]
	public void AfterTwoLevelsThePromotedGamesPopupShowsAndItsButtonAndTheStartTileOpenItsStorePage()
	{
		Start();
		List<string> urls = new List<string>();
		// URLs opened by the game arrive as "OpenURL ..." notices and are collected here.
		EngineLoop.Notice += what => urls.Add(what);
		Assert.Contains("MoreGames [MORE GAMES]", Shell.Reachable().Select(Shell.Label));
		Tap("MoreGames");
		Assert.Equal("OpenURL market://details?id=example.tilegarden", urls.Last());

		Tap("PLAY");
		Tap("Pack");
		Tap("Level");
		// No popup shows when the first level opens; the count of completed levels reaches 2 only
		// after both solves.
		Assert.Null(Popup);
		SolveBoard();
		SolveBoard();
		Assert.Equal(2, Save.GetNumberOfLevelsCompleted());
		Assert.Equal("CrossPromoPopup", Popup);
		Tap("GetIt");
		Assert.Equal("OpenURL market://details?id=example.tilegarden", urls.Last());
		Tap("CloseButton");
		Assert.Null(Popup);
		// It waits its delay before showing again.
		EngineLoop.PressBack();
		EngineLoop.RunUntilIdle();
		// Going back and opening a level again right after closing the popup must not show it.
		Tap("Level");
		Assert.Null(Popup);
	}

	[Fact]
	public void APublishedUpdateArrivesAtTheNextSessionWithNewerConfigAndANewCategory()
	{
		Start();
		Tap("PLAY");
		Until(() => Spitfire.UserMethods.LoggedIn);
		Parse.ParseServer.PublishAssets();
		// A newer bundle for a later app version is not taken.
		Parse.ParseServer.SetAsset("AssetSpaceLevels2", "{\"fileIdentifier\":\"SpaceLevels\",\"fileVersion\":2,\"minVersion\":2.0,\"maxVersion\":2.999,"
			+ "\"isAssetBundle\":true,\"fileANDROIDS3\":\"http://content.gameserver.example/android/SpaceLevels_1.bundle\"}");
		// Publishing alone leaves the running game at three categories; the update arrives only
		// with the next session.
		Assert.Equal(3, Categories.Count);

		NewSession();
		Until(() => Popup == "NewLevelsPopup");

		// After the session AppConfig and LanguageData are at version 2, while the French data and
		// SpaceLevels stay at version 1.
		Assert.Equal(2, Cached("AppConfig").FileVersion);
		Assert.Equal(2, Cached("LanguageData").FileVersion);
		Assert.Equal(1, Cached("LanguageData_fr").FileVersion);
		Assert.Equal(1, Cached("SpaceLevels").FileVersion);
		Assert.Equal(2, Fields.Get<int>(GameData.Instance, "m_appDataVersion"));
		Assert.Equal("CategorySelectScreen", ActiveScreen);
		Assert.Equal(4, Categories.Count);
		Assert.Equal("CategorySpace", Categories[3].CategoryID);
		Assert.Contains("  SPACE", Shell.Show().Split('\n'));
		Tap("OK");
		Assert.Null(Popup);

		// Once the categories before it are done, the new one opens and its first level plays.
		foreach (BoardGroup pack in Categories.Take(3).SelectMany(c => c.BoardGroups))
		{
			foreach (BoardTemplate board in pack.GetBoardTemplates(Language))
			{
				Save.MarkLevelComplete(pack, board);
			}
		}
		EngineLoop.PressBack();
		EngineLoop.RunUntilIdle();
		Tap("CloseButton");
		Tap("PLAY");
		List<string> labels = Shell.Reachable().Select(Shell.Label).ToList();
		// The number tapped is the index of the last "PACK 1" label plus one; the next line checks
		// that it selected the first pack of the fourth category.
		Tap((labels.FindLastIndex(l => l.StartsWith("Pack [PACK 1")) + 1).ToString());
		Assert.Same(Categories[3].BoardGroups[0], GameState.Instance.GetCurrentlySelectedBoardGroup());
		Tap("Level");
		Assert.Equal("InGame", ActiveScreen);
		Assert.Same(Categories[3].BoardGroups[0].GetBoard(Language, 0), Board.GetLoadedTemplate());
	}

	[Fact]
	public void ADownloadThatCannotConnectIsRetriedAndOneTheGameRejectsIsNotFetchedAgain()
	{
		Start();
		Until(() => Spitfire.UserMethods.LoggedIn);
		Parse.ParseServer.PublishAssets();
		// The handler returns false, so the game rejects every SpaceLevels download it is given.
		AssetVersionCatalogue.Instance.RegisterForAsset("SpaceLevels", asset => false);
		// Counts the requests for the bundle's content path, so a repeated fetch shows as a higher
		// count.
		Func<int> bundleFetches = () => Server.StandInServer.Received().Count(r => r.Key == "content/android/SpaceLevels_1.bundle");
		int fetched = bundleFetches();

		// The device is offline when the session's downloads start, and online again a moment later.
		Server.StandInServer.Stop();
		NewSession();
		EngineLoop.RunUntilIdle();
		Server.StandInServer.Start();
		Until(() => Cached("AppConfig").FileVersion == 2 && bundleFetches() > fetched);
		EngineLoop.RunUntilIdle();

		Assert.Equal(2, Cached("LanguageData").FileVersion);
		// Exactly one more bundle fetch: the rejected bundle is not fetched again once the loop
		// has gone idle.
		Assert.Equal(fetched + 1, bundleFetches());
		Assert.Null(Cached("SpaceLevels"));
		Assert.Equal(3, Categories.Count);
	}

	[Fact]
	public void AWithdrawnBundleIsDroppedAtTheNextCheckAndItsCategoryGoes()
	{
		Start();
		Until(() => Spitfire.UserMethods.LoggedIn);
		Parse.ParseServer.PublishAssets();
		NewSession();
		Until(() => Cached("SpaceLevels") != null);
		Assert.Equal(4, Categories.Count);

		// Replacing the asset's entry with an invalidated one withdraws the bundle at the next
		// session's check.
		Parse.ParseServer.SetAsset("AssetSpaceLevels1", "{\"invalidated\":true}");
		NewSession();
		Until(() => Cached("SpaceLevels") == null);

		Assert.Equal(3, Categories.Count);
		Assert.Equal(2, Cached("AppConfig").FileVersion);
		// A relaunch keeps the bundle gone and the categories at three.
		Start();
		Assert.Null(Cached("SpaceLevels"));
		Assert.Equal(3, Categories.Count);
	}
}
