/*
 * Drives the settings flows through the shared test shell. Each Start builds the scene on the
 * test's data directory with a chosen phone language and runs the engine loop until idle; tests
 * then tap labelled controls or press back and check the save, the active screen, the open popup
 * and the reachable labels. Host notices such as "OpenURL ..." and "Quit" are gathered in m_told
 * from the constructor until Dispose. A second Start on the same directory shows what a restart
 * keeps, and deleting the directory makes the next start a first one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using ZalviZo;
using static TestSteps;

// Settings (issue 13): language, sound, support e-mail, rating prompt, quitting and back navigation.
public class SettingsTests : GameTest
{
	/// <summary>
	/// Every notice text the host raises during this test, in order; tests search it with Single,
	/// Contains or a prefix.
	/// </summary>
	private readonly List<string> m_told = new List<string>();

	public SettingsTests()
	{
		// EngineLoop.Notice is reached through the type, so this subscription outlives the test
		// object unless Dispose removes it.
		EngineLoop.Notice += m_told.Add;
	}

	public override void Dispose()
	{
		// A method group on the same target and method compares equal to the one added, so this
		// removes that exact handler; without it, later tests would keep appending to this
		// instance's list.
		EngineLoop.Notice -= m_told.Add;
		base.Dispose();
	}

	/// <summary>
	/// Each call rebuilds the scene on the same m_data, so saved choices carry over between calls
	/// in one test.
	/// </summary>
	private void Start(SystemLanguage phone = SystemLanguage.English)
	{
		Scene.Build(new HostOptions { DataDir = m_data, Language = phone });
		EngineLoop.RunUntilIdle();
	}

	private static void Back()
	{
		EngineLoop.PressBack();
		EngineLoop.RunUntilIdle();
	}

	/// <summary>
	/// Each reachable control as its shell label, in shell order, for example "Language [English |
	/// SELECTED]".
	/// </summary>
	private static string[] Labels => Shell.Reachable().Select(Shell.Label).ToArray();
	/// <summary>
	/// Reads a localised text by key from whichever language is loaded right now.
	/// </summary>
	private static string Text(string key) => LanguageProvider.Instance.GetNamedTextImmediate(key);

	[Fact]
	public void FirstStartTakesThePhonesLanguageOrTheDefault()
	{
		Start(SystemLanguage.French);
		Assert.Equal("fr", Save.GetLanguageSelection());
		Assert.Equal("fr", GameState.Instance.GetGameDataLanguageCode());
		Tap("PLAY");
		Assert.Contains("ANIMAUX", Shell.Show());

		// A phone language the game has no texts for gets the default language.
		Directory.Delete(m_data, true);
		// With the data directory gone this counts as a first start again; the saved selection
		// code ("us") and the game data code ("en") are different values for the same default.
		Start(SystemLanguage.German);
		Assert.Equal("us", Save.GetLanguageSelection());
		Assert.Equal("en", GameState.Instance.GetGameDataLanguageCode());
		Assert.Equal("Quit game?", Text("quit_title"));
	}

	[Fact]
	public void AChosenLanguageReloadsTheTextsReturnsToTheStartScreenAndIsKept()
	{
		Start();
		Tap("PLAY");
		Tap("Pack");
		// Entering a pack and backing out twice leaves a category selected on the start screen, so
		// the later null check shows that the language change clears it.
		Back();
		Back();
		Tap("LanguageButton");
		Assert.Equal("LanguagePopup", Popup);
		Assert.Equal(new[] { "Language [English | SELECTED]", "Language [Français]", "CloseButton [X]" }, Labels);

		Tap("Français");
		Assert.Null(Popup);
		Assert.Equal("StartScreen", ActiveScreen);
		Assert.Null(GameState.Instance.GetCurrentlySelectedCategoryGroup());
		Assert.Equal("Quitter le jeu ?", Text("quit_title"));
		Tap("PLAY");
		Assert.Contains("ANIMAUX", Shell.Show());

		// The saved choice wins over the phone's language on the next start.
		Start(SystemLanguage.English);
		Assert.Equal("fr", GameState.Instance.GetGameDataLanguageCode());
		Assert.Equal("Quitter le jeu ?", Text("quit_title"));
		Tap("LanguageButton");
		Assert.Contains("Language [Français | SELECTED]", Labels);
	}

	[Fact]
	public void MutedSoundEffectsStayMutedAfterARestartUntilUnmuted()
	{
		Start();
		Tap("SoundButton");
		Assert.True(Save.MuteSoundEffects);

		Start();
		Assert.Contains("SoundButton [SOUND OFF]", Labels);
		// Clears the recorded audio events so only those sent by the next taps are checked;
		// "BoardPackSelect" is the event the pack tap sends when sound is on.
		WingroveAudio.WingroveRoot.Told.Clear();
		Tap("PLAY");
		Tap("Pack");
		Assert.DoesNotContain("BoardPackSelect", WingroveAudio.WingroveRoot.Told);

		Back();
		Back();
		Tap("SoundButton");
		Assert.False(Save.MuteSoundEffects);
		Assert.Contains("SoundButton [SOUND ON]", Labels);
		Tap("PLAY");
		Tap("Pack");
		Assert.Contains("BoardPackSelect", WingroveAudio.WingroveRoot.Told);
	}

	[Fact]
	public void TheRatingPopupShowsAtTheFirstSetLevelThenEveryIntervalUntilReviewed()
	{
		Start();
		// Both counts are read from RateGame's private fields, so the test follows whatever is
		// configured: with 3 and 5, eight levels are completed and the popup appears after levels
		// 3 and 8.
		int first = Fields.Get<int>(RateGame.Instance, "m_firstShowAfterLevel");
		int every = Fields.Get<int>(RateGame.Instance, "m_showAfterNumberOfLevels");
		var boards = Boards(first + every);
		// Fails early if the game data has fewer boards than the two showings need.
		Assert.Equal(first + every, boards.Count);
		List<int> shownAt = new List<int>();
		foreach (var level in boards)
		{
			CompleteLevel(level.pack, level.board);
			if (Popup == "RateGamePopup")
			{
				shownAt.Add(Save.GetNumberOfLevelsCompleted());
				Tap("CloseButton");
			}
		}
		Assert.Equal(new[] { first, first + every }, shownAt);
		Assert.Null(Popup);

		// Once the player has reviewed, a further completion shows nothing.
		Save.PlayerDidReview = true;
		RateGame.Instance.OnLevelComplete();
		EngineLoop.RunUntilIdle();
		Assert.Null(Popup);
	}

	// The first count boards of the language, pack by pack.
	private static List<(BoardGroup pack, BoardTemplate board)> Boards(int count)
	{
		// Takes boards 0 to 2 of each pack in category order, assuming three boards a pack: a
		// count of 5 gives pack 1's boards 0, 1 and 2, then pack 2's boards 0 and 1.
		string language = GameState.Instance.GetGameDataLanguageCode();
		return GameData.Instance.GetAllCategoryGroups().SelectMany(c => c.BoardGroups)
			.SelectMany(g => Enumerable.Range(0, 3).Select(i => (g, g.GetBoard(language, i)))).Take(count).ToList();
	}

	// A level completed as the end of the level-complete sequence reports it.
	private static void CompleteLevel(BoardGroup pack, BoardTemplate board)
	{
		// Marks the level in the save and then reports it to RateGame directly, without playing
		// the board.
		Save.MarkLevelComplete(pack, board);
		RateGame.Instance.OnLevelComplete();
		EngineLoop.RunUntilIdle();
	}

	[Fact]
	public void SupportMailCarriesUserCoinsVersionAndDevice()
	{
		Start();
		// Waits for the backend login so the user id in the mail body is set.
		Until(() => Spitfire.UserMethods.LoggedIn);
		Tap("SupportButton");

		string url = m_told.Single(t => t.StartsWith("OpenURL "));
		Assert.StartsWith("OpenURL mailto:" + Scene.SupportAddress + "?subject=Word%20puzzle%20support&body=", url);
		// Six is the length of "&body="; the rest is percent-encoded and decoded here.
		string body = Uri.UnescapeDataString(url.Substring(url.IndexOf("&body=") + 6));
		Assert.StartsWith("U: " + SpitfireGameObject.Instance.GetUserId() + " | C: " + Save.GetHardCurrency() + "\n V: 1.000\n D: StandIn Phone | OS: ", body);
		Assert.EndsWith("Please tell us about your problem:", body);
	}

	[Fact]
	public void BackActsAsTheScreensBackAndOnTheStartScreenAsksBeforeQuitting()
	{
		Start();
		Tap("PLAY");
		Back();
		Assert.Equal("StartScreen", ActiveScreen);
		Assert.Null(Popup);

		Back();
		Assert.Equal("QuitPopup", Popup);
		Assert.Equal(new[] { "PositiveButton [QUIT]", "NegativeButton [CANCEL]" }, Labels);
		// Cancelling closes the popup without sending the Quit notice.
		Tap("CANCEL");
		Assert.Null(Popup);
		Assert.DoesNotContain("Quit", m_told);

		Back();
		Tap("QUIT");
		Assert.Contains("Quit", m_told);
	}

	[Fact]
	public void BackWithAPopupOpenActsOnThatPopupAlone()
	{
		Start();
		Back();
		Assert.Equal("QuitPopup", Popup);
		Back();
		Assert.Null(Popup);

		Tap("LANGUAGE");
		// Back with the language popup open closes nothing else and raises no quit popup, so the
		// manager still holds one child.
		Back();
		Assert.Equal("LanguagePopup", Popup);
		Assert.Equal(1, UIPopupManager.Instance.transform.childCount);
		Tap("X");

		Tap("PLAY");
		Tap("Pack");
		Tap("Level");
		// Completes just enough levels, from inside a level, to reach the first rating prompt.
		foreach (var level in Boards(Fields.Get<int>(RateGame.Instance, "m_firstShowAfterLevel")))
		{
			CompleteLevel(level.pack, level.board);
		}
		Assert.Equal("RateGamePopup", Popup);
		// Back only acts on the popup's own handling: the in-game screen and the prompt both stay,
		// and its support button still opens the mail.
		Back();
		Assert.Equal("InGame", ActiveScreen);
		Assert.Equal("RateGamePopup", Popup);
		Tap("SUPPORT");
		Assert.Contains(m_told, t => t.StartsWith("OpenURL mailto:" + Scene.SupportAddress));
	}
}
