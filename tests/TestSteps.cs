/*
 * Test steps that drive the host scene: each tap or click runs the engine loop until idle, so
 * later assertions see settled state. Until advances frames with short sleeps and fails after ten
 * seconds. The properties read screen, popup, save, coin, language and board state afresh on each
 * access.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Host;
using UnityEngine;
using Xunit;
using ZalviZo;

// Steps the tests take through the host's scene.
internal static class TestSteps
{
	// Frames until the condition holds, in step with real time, since backend answers come over HTTP.
	public static void Until(Func<bool> done)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "timed out");
			EngineLoop.Frame();
			Thread.Sleep(5);
		}
		// Once the condition holds, pending work is let to settle.
		EngineLoop.RunUntilIdle();
	}

	public static void Tap(string name)
	{
		Shell.Tap(name);
		EngineLoop.RunUntilIdle();
	}

	public static string ActiveScreen => UIScreenManager.Instance.ActiveScreen.name;
	/// <summary>
	/// Null when no popup is open; the suffix is stripped so the name matches the prefab's.
	/// </summary>
	public static string Popup => Shell.OpenPopup()?.name.Replace("(Clone)", "");
	public static SaveDataModel Save => SaveDataManager.Instance.GetSaveDataModel();
	public static int Coins => Save.GetHardCurrency();
	public static string Language => GameState.Instance.GetGameDataLanguageCode();

	public static LoadedBoard Board => BoardManager.Instance.GetLoadedBoard();
	public static BoardTemplate.Word Selected => Fields.Get<BoardTemplate.Word>(Board, "m_selectedWord");

	public static List<BoardTile> Tiles(BoardTemplate.Word word)
	{
		List<BoardTile> tiles = new List<BoardTile>();
		Board.ForEachLetterInWord(word, tile => { tiles.Add(tile); return true; });
		return tiles;
	}

	// Taps the word's first square until the board selects that word.
	public static void Select(BoardTemplate.Word word)
	{
		// At most three taps; if the word is still unselected the assertion fails.
		for (int i = 0; i < 3 && Selected != word; i++)
		{
			Tap(word.m_startLocation.m_x + "," + word.m_startLocation.m_y);
		}
		Assert.Same(word, Selected);
	}

	public static void TapKey(char letter)
	{
		// First reachable Key whose first text mesh shows the letter; throws if none matches.
		Shell.Reachable().First(i => i.name == "Key" && i.GetComponentsInChildren<tk2dTextMesh>()[0].text == letter.ToString()).SimulateClick();
		EngineLoop.RunUntilIdle();
	}
}
