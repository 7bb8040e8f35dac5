using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Host;
using UnityEngine;
using Xunit;
using ZalviZo;
using static TestSteps;

// Hints (issue 9): the hint button buys a hint from the backend for its coin cost and fills a square of the selected word.
public class HintTests : GameTest
{
	public HintTests()
	{
		Server.StandInServer.Reset();
	}

	public override void Dispose()
	{
		base.Dispose();
		// The backend forgets the player, whose coins the next test's login would find.
		Server.StandInServer.Reset();
	}

	// The first level, once the backend has sent its catalogue and the coin wallet (offline: once the catalogue kept from the last run is read).
	private void OpenFirstLevel(bool online = true)
	{
		Scene.Build(new HostOptions { DataDir = m_data });
		EngineLoop.RunUntilIdle();
		Until(() => Spitfire.CommerceMethods.GetProductWithName("hint") != null && (Spitfire.CommerceMethods.CoinWalletAvailable() || !online));
		Tap("PLAY");
		Tap("Pack");
		Tap("Level");
	}

	private static string HintLabel => Shell.Label(GameObject.Find("HintButton").GetComponent<tk2dUIItem>());
	private static int HintsBought => Server.StandInServer.Received().Count(r => r.Key.StartsWith("api/commerce/purchase") && r.Value.Contains("\"name\":\"hint\""));

	private static List<BoardTile> Open(BoardTemplate.Word word) => Tiles(word).Where(t => t.GetState() == BoardTile.BoardTileState.Unfilled).ToList();

	// Taps the hint button and waits for the backend's answer to the hint purchase and the wallet it sends after it.
	private static void Hint(int coinsAfter)
	{
		int bought = HintsBought;
		int refreshed = 0;
		Action<TorroVel.CommerceWallet> count = wallet => refreshed++;
		Spitfire.CommerceMethods.CoinWalletRefreshedEvent += count;
		Tap("HintButton");
		Until(() => refreshed == 1);
		Spitfire.CommerceMethods.CoinWalletRefreshedEvent -= count;
		Assert.Equal(bought + 1, HintsBought);
		Assert.Equal(coinsAfter, Spitfire.CommerceMethods.AvailableCoins);
	}

	[Fact]
	public void AHintBuysTheHintAndFillsTheFirstEmptyOrWrongSquareOfTheSelectedWord()
	{
		OpenFirstLevel();
		Assert.Equal("HintButton [HINT | 10]", HintLabel);
		BoardTemplate.Word word = Board.GetLoadedTemplate().GetWords().First(w => Open(w).Count >= 3);

		// No word selected: nothing to fill, nothing bought.
		Tap("HintButton");
		Thread.Sleep(300);
		EngineLoop.RunUntilIdle();
		Assert.Equal(0, HintsBought);
		Assert.Equal(100, Coins);

		Select(word);
		List<BoardTile> open = Open(word);
		Hint(90);
		Assert.Equal(BoardTile.BoardTileState.FilledLocked, open[0].GetState());
		Assert.Equal(BoardTile.LockType.Hint, open[0].GetLockType());
		Assert.Equal(open[0].GetLetter(), open[0].GetFilledLetter());
		Assert.All(open.Skip(1), t => Assert.Equal(BoardTile.BoardTileState.Unfilled, t.GetState()));
		Assert.Equal(90, Coins);
		Assert.Equal("90", GameObject.Find("CoinButton").GetComponentInChildren<tk2dTextMesh>().text);
		Assert.Equal(1, Save.GetNumberHintsUsed());
		Assert.Same(word, Selected);

		// A wrong letter in the next square: the hint puts the right one there and gives the wrong key back.
		char wrong = UnityEngine.Object.FindObjectsOfType<InputLetter>().Where(k => k.IsActivated()).Select(k => k.GetCharacter()).First(c => c != open[1].GetLetter());
		TapKey(wrong);
		Assert.Equal(wrong, open[1].GetFilledLetter());
		Hint(80);
		Assert.Equal(open[1].GetLetter(), open[1].GetFilledLetter());
		Assert.Equal(BoardTile.LockType.Hint, open[1].GetLockType());
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<InputLetter>(), k => k.IsActivated() && k.GetCharacter() == wrong);
		Assert.Equal(BoardTile.BoardTileState.Unfilled, open[2].GetState());
		Assert.Equal(80, Coins);
		Assert.Equal(2, Save.GetNumberHintsUsed());
	}

	[Fact]
	public void WithTheBackendDownTheCounterShowsTheCoinsLeftAfterAHint()
	{
		OpenFirstLevel();
		Server.StandInServer.Down = true;
		OpenFirstLevel(false);
		Select(Board.GetLoadedTemplate().GetWords().First(w => Open(w).Count >= 1));

		Tap("HintButton");
		Assert.False(Spitfire.CommerceMethods.CoinWalletAvailable());
		Assert.Equal(90, Coins);
		Assert.Equal("90", GameObject.Find("CoinButton").GetComponentInChildren<tk2dTextMesh>().text);
	}

	[Fact]
	public void WithTooFewCoinsTheHintOpensTheCoinShopInstead()
	{
		OpenFirstLevel();
		BoardTemplate.Word word = Board.GetLoadedTemplate().GetWords().First(w => Open(w).Count >= 1);
		Select(word);
		Save.PredictLocalHardCurrencyChange(-95, null);

		Tap("HintButton");

		Assert.Equal("HardCurrencyPopup", Shell.OpenPopup().name.Replace("(Clone)", ""));
		Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<HardCurrencyPack>());
		Assert.Equal(0, HintsBought);
		Assert.Equal(5, Coins);
		Assert.All(Open(word), t => Assert.Equal(BoardTile.BoardTileState.Unfilled, t.GetState()));
		Assert.Equal(0, Save.GetNumberHintsUsed());
	}

	[Fact]
	public void AHintThatFillsTheLastSquareCompletesTheLevel()
	{
		OpenFirstLevel();
		BoardGroup pack = GameState.Instance.GetCurrentlySelectedBoardGroup();
		BoardTemplate template = Board.GetLoadedTemplate();
		List<BoardTemplate.Word> words = template.GetWords().Where(w => !Board.IsWordCorrect(w)).ToList();
		foreach (BoardTemplate.Word word in words.Take(words.Count - 1))
		{
			Select(word);
			Shell.Solve();
			EngineLoop.RunUntilIdle();
		}
		// The last word typed right but for its last open square.
		BoardTemplate.Word last = words.Last();
		Select(last);
		List<BoardTile> open = Open(last);
		foreach (BoardTile tile in open.Take(open.Count - 1))
		{
			TapKey(tile.GetLetter());
		}
		Assert.False(Save.GetLevelProgress(pack, template).IsCompleteFast());

		Hint(90);

		Assert.True(Save.GetLevelProgress(pack, template).IsCompleteFast());
		Assert.Equal(90, Coins);
		Assert.Equal(1, Save.GetNumberHintsUsed());
		// The level complete sequence moved on to the pack's next board.
		Assert.Same(pack.GetBoard(GameState.Instance.GetGameDataLanguageCode(), 1), Board.GetLoadedTemplate());
	}
}
