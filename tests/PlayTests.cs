/*
 * Tests play levels through the host: a scene is built on the test's data folder, buttons and
 * squares are tapped by name, words are selected, typed key by key or solved through Shell, and
 * then tile states, keyboard keys, saved progress and the level complete sequence are checked.
 * Much of the game state under test is private, so it is read by field name through Fields.Get.
 * Start must run before anything else in a test, and most steps run EngineLoop until idle so their
 * effects settle before the asserts. Progress is written under the data folder, so a second Start
 * in the same test acts as a restart that reloads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using ZalviZo;
using static TestSteps;

// Playing a level (issue 8): select words, type, take back, complete, next board, pack reward, progress kept.
// The right letters come from the game itself: the letter each square is checked against (BoardTile.GetLetter).
public class PlayTests : GameTest
{
	/// <summary>
	/// Builds the scene on the same data folder each time, so a later call keeps the saved
	/// progress.
	/// </summary>
	private void Start()
	{
		Scene.Build(new HostOptions { DataDir = m_data });
		EngineLoop.RunUntilIdle();
		// The cross-promotion popup (the analytics issue) waits its delay from now, so it stays out of these boards.
		Save.SetTimeOfEvent("CROSS_PROMOTE", System.DateTime.UtcNow);
	}

	/// <summary>
	/// Read fresh on each use, because completing a level loads another board into the same
	/// BoardManager.
	/// </summary>
	private static BoardTemplate Template => Board.GetLoadedTemplate();
	/// <summary>
	/// Indexes the category list, so an index past its end throws.
	/// </summary>
	private static CategoryGroup Category(int i) => GameData.Instance.GetAllCategoryGroups()[i];

	/// <summary>
	/// Cast flattens the private 2D tile grid; grid cells with no tile are null and dropped, so the
	/// count equals the number of filled squares.
	/// </summary>
	private static List<BoardTile> AllTiles => Fields.Get<BoardTile[,]>(Board, "m_gridTiles").Cast<BoardTile>().Where(t => t != null).ToList();

	/// <summary>
	/// A used key is deactivated, so this count drops by one per typed letter and rises again when
	/// a letter is taken back.
	/// </summary>
	private static InputLetter[] ActiveKeys => UnityEngine.Object.FindObjectsOfType<InputLetter>().Where(k => k.IsActivated()).ToArray();

	/// <summary>
	/// The field name is used as it stands in the keyboard class.
	/// </summary>
	private static bool KeyboardShown => Fields.Get<GameObject>(BoardManager.Instance.GetKeyboard(), "m_activeHieararchy").activeInHierarchy;

	// Types the word's open squares right but for one: there it types a key the word has to spare.
	// Returns that square.
	private static BoardTile TypeWithOneWrong(BoardTemplate.Word word)
	{
		// Open squares in board order; need holds the letter each one is checked against, in the
		// same order.
		List<BoardTile> open = Tiles(word).Where(t => t.GetState() == BoardTile.BoardTileState.Unfilled).ToList();
		List<char> need = open.Select(t => t.GetLetter()).ToList();
		// A key is spare when more active keys carry its letter than the open squares need: with
		// keys A, B, C, A and needed letters A, B, the letter A is spare. First throws when no
		// letter is spare.
		char wrong = ActiveKeys.Select(k => k.GetCharacter()).First(c => ActiveKeys.Count(k => k.GetCharacter() == c) > need.Count(n => n == c));
		// The first square whose own letter differs from the spare one gets it, so that square is
		// really wrong while every other square still has a key for its right letter.
		int at = need.FindIndex(n => n != wrong);
		for (int i = 0; i < need.Count; i++)
		{
			TapKey(i == at ? wrong : need[i]);
		}
		return open[at];
	}

	/// <summary>
	/// Gives the "x,y" name that a square is tapped by.
	/// </summary>
	private static string At(BoardTile tile) => tile.GetGridReference().m_x + "," + tile.GetGridReference().m_y;

	/// <summary>
	/// Reads a private field of the level complete sequence singleton.
	/// </summary>
	private static T Part<T>(string field) => Fields.Get<T>(LevelCompleteSequenceController.Instance, field);

	// A word of the board with at least two squares to type.
	private static BoardTemplate.Word OpenWord()
	{
		// Throws when no word has two open squares left.
		return Template.GetWords().First(w => Tiles(w).Count(t => t.GetState() == BoardTile.BoardTileState.Unfilled) >= 2);
	}

	private static void SolveWord(BoardTemplate.Word word)
	{
		Select(word);
		// Running until idle lets the lock, word-complete and any level-complete steps finish
		// before the next word.
		Shell.Solve();
		EngineLoop.RunUntilIdle();
	}

	private static void SolveBoard()
	{
		// ToList fixes the unsolved words before solving starts; solving the last one completes
		// the level and loads the next board, which changes Template.
		foreach (BoardTemplate.Word word in Template.GetWords().Where(w => !Board.IsWordCorrect(w)).ToList())
		{
			SolveWord(word);
		}
	}

	private void OpenFirstLevel()
	{
		Start();
		Tap("PLAY");
		Tap("Pack");
		Tap("Level");
	}

	// Marks boards complete in the save, as playing them would.
	private static void Complete(BoardGroup pack, params int[] boards)
	{
		foreach (int i in boards)
		{
			// Language picks the board set; i is the board's index in the pack.
			Save.MarkLevelComplete(pack, pack.GetBoard(Language, i));
		}
	}

	private static void LoadLevel(CategoryGroup category, BoardGroup pack, int board)
	{
		// Category and pack are selected first, so the completion sequence picks the next board
		// from them.
		GameState.Instance.SelectCategoryGroup(category);
		GameState.Instance.SelectBoardGroup(pack);
		GameState.Instance.LoadLevel(pack.GetBoard(Language, board));
		EngineLoop.RunUntilIdle();
	}

	[Fact]
	public void OpeningALevelShowsItsBoardWithTheStartingLettersLocked()
	{
		OpenFirstLevel();

		Assert.Equal("InGame", ActiveScreen);
		Assert.True(Board.gameObject.activeInHierarchy);
		BoardTemplate.GridSquare[,] grid = Template.GetGridRepresentation();
		// Every filled grid square has one tile.
		Assert.Equal(grid.Cast<BoardTemplate.GridSquare>().Count(g => g.m_filled), AllTiles.Count);
		List<BoardTile> locked = AllTiles.Where(t => t.GetState() == BoardTile.BoardTileState.FilledLocked).ToList();
		// One shown letter is taken away (NUM_LETTERS_REMOVE), the rest are locked starting letters.
		Assert.Equal(grid.Cast<BoardTemplate.GridSquare>().Count(g => g.m_filled && g.m_isShown) - 1, locked.Count);
		Assert.All(locked, t => Assert.Equal(BoardTile.LockType.StartingLetter, t.GetLockType()));
		Assert.All(locked, t => Assert.Equal(t.GetLetter(), t.GetFilledLetter()));
		Assert.All(AllTiles.Except(locked), t => Assert.Equal(BoardTile.BoardTileState.Unfilled, t.GetState()));
		Assert.False(KeyboardShown);
	}

	[Fact]
	public void TappingASquareSelectsItsWordAndSetsUpTheKeyboard()
	{
		OpenFirstLevel();
		BoardTemplate.Word word = OpenWord();

		// The word's first square, named by its start coordinates.
		Tap(word.m_startLocation.m_x + "," + word.m_startLocation.m_y);

		Assert.Same(word, Selected);
		Assert.All(Tiles(word), t => Assert.True(Fields.Get<bool>(t, "m_isHighlighted")));
		Assert.True(KeyboardShown);
		int length = word.GetWord().Length;
		// The keyboard has as many keys as the letter settings give for this word length, not just
		// one per square.
		Assert.Equal(GameData.Instance.GetLetterSettings().GetNumberOfLetters(length), UnityEngine.Object.FindObjectsOfType<InputLetter>().Length);
		// Every square to type has its key; the locked squares' letters are greyed keys.
		List<char> keys = ActiveKeys.Select(k => k.GetCharacter()).ToList();
		foreach (BoardTile tile in Tiles(word).Where(t => t.GetState() == BoardTile.BoardTileState.Unfilled))
		{
			// Remove fails once no key is left for a letter, so a letter needed twice needs two
			// keys.
			Assert.True(keys.Remove(tile.GetLetter()));
		}
		// Locked squares show their letters as deactivated keys, one per locked square.
		Assert.Equal(Tiles(word).Count(t => t.GetState() == BoardTile.BoardTileState.FilledLocked),
			UnityEngine.Object.FindObjectsOfType<InputLetter>().Count(k => !k.IsActivated()));
		Assert.Contains("1 WORD, " + length + " LETTERS", Shell.Show());
	}

	[Fact]
	public void TappingATypedSquareGivesItsLetterBackToTheKeyboard()
	{
		OpenFirstLevel();
		BoardTemplate.Word word = OpenWord();
		Select(word);
		int keys = ActiveKeys.Length;
		BoardTile first = Tiles(word).First(t => t.GetState() == BoardTile.BoardTileState.Unfilled);
		// Any active key works here; whether the letter is right does not matter.
		char letter = ActiveKeys[0].GetCharacter();

		TapKey(letter);
		Assert.Equal(BoardTile.BoardTileState.FilledNormal, first.GetState());
		Assert.Equal(letter, first.GetFilledLetter());
		Assert.Equal(keys - 1, ActiveKeys.Length);

		// Tapping a typed square clears it and reactivates its key.
		Tap(At(first));
		Assert.Equal(BoardTile.BoardTileState.Unfilled, first.GetState());
		Assert.Equal(keys, ActiveKeys.Length);
		Assert.Same(word, Selected);
	}

	[Fact]
	public void TheRightWordLocksAndHidesTheKeyboardAWrongOneStaysOpen()
	{
		OpenFirstLevel();
		BoardTemplate.Word word = OpenWord();
		Select(word);
		List<BoardTile> open = Tiles(word).Where(t => t.GetState() == BoardTile.BoardTileState.Unfilled).ToList();
		// Every open square is now typed, but one holds a wrong letter, so the word stays unsolved
		// and selected.
		BoardTile wrong = TypeWithOneWrong(word);

		Assert.All(open, t => Assert.Equal(BoardTile.BoardTileState.FilledNormal, t.GetState()));
		Assert.Same(word, Selected);
		Assert.True(KeyboardShown);
		Assert.False(Board.IsWordCorrect(word));

		// Clearing the wrong square first leaves Solve only empty squares to fill.
		Tap(At(wrong));
		Shell.Solve();
		EngineLoop.RunUntilIdle();
		Assert.All(Tiles(word), t => Assert.Equal(BoardTile.BoardTileState.FilledLocked, t.GetState()));
		Assert.All(open, t => Assert.Equal(BoardTile.LockType.WordComplete, t.GetLockType()));
		Assert.Null(Selected);
		Assert.False(KeyboardShown);
	}

	[Fact]
	public void SolvingEveryWordSavesTheLevelAndLoadsTheNextBoardWithPooledTilesWhole()
	{
		OpenFirstLevel();
		BoardGroup pack = GameState.Instance.GetCurrentlySelectedBoardGroup();
		BoardTemplate first = Template;
		// Kept so that the next board's tiles can be matched against the first board's.
		List<BoardTile> used = AllTiles;

		SolveBoard();

		Assert.True(Save.GetLevelProgress(pack, first).IsCompleteFast());
		Assert.Equal("InGame", ActiveScreen);
		// Board index 1 is the one after the first.
		Assert.Same(pack.GetBoard(Language, 1), Template);
		Assert.True(Board.gameObject.activeInHierarchy);
		Assert.NotEmpty(Shell.Reachable());
		// The sequence showed the pack: its title, number and a dot per board and the reward's.
		PackProgressAnimationController progress = Part<PackProgressAnimationController>("m_packProgressAnimatior");
		Assert.Equal("Animals", Fields.Get<tk2dTextMesh>(progress, "m_packCategoryTextMesh").text);
		Assert.Equal("PACK 1", Fields.Get<tk2dTextMesh>(progress, "m_packNumberTextMesh").text);
		// The pack has three boards, as the "1 / 3" label below shows, so 3 board dots plus 1
		// reward dot make 4.
		Assert.Equal(4, Fields.Get<FixedLayout>(progress, "m_dotFixedLayout").transform.childCount);
		// The first board's tiles came back from the pool, as empty squares unless the new board shows them.
		Assert.NotEmpty(AllTiles.Intersect(used));
		foreach (BoardTile tile in AllTiles.Where(t => t.GetState() == BoardTile.BoardTileState.Unfilled))
		{
			// Of the five background and marker objects, only the empty background may be active.
			Assert.Equal(new[] { "m_backgroundEmpty" }, new[] { "m_backgroundEmpty", "m_backgroundEmptySelected", "m_backgroundFull", "m_backgroundFullSelected", "m_nextToEnterHierarchy" }
				.Where(n => Fields.Get<GameObject>(tile, n).activeSelf));
			Assert.Equal("", Fields.Get<tk2dTextMesh>(tile, "m_textMesh").text);
		}

		// The saved progress is on disk: a restart shows the first level solved.
		Start();
		Tap("PLAY");
		Assert.Contains("Pack [PACK 1 | 1 / 3]", Shell.Reachable().Select(Shell.Label));
	}

	[Fact]
	public void APacksLastBoardGivesItsCoinRewardAndTheNextPackLoads()
	{
		Start();
		CategoryGroup animals = Category(0);
		// With boards 0 and 1 done, the Level button opens board 2, the pack's last.
		Complete(animals.BoardGroups[0], 0, 1);
		Tap("PLAY");
		Tap("Pack");
		Tap("Level");
		Assert.Same(animals.BoardGroups[0].GetBoard(Language, 2), Template);
		// The backend has signed the player in and sent its catalogue, with the reward product.
		Until(() => Spitfire.CommerceMethods.GetProductWithName("coins_pack_reward") != null && Spitfire.CommerceMethods.CoinWalletAvailable());
		// Read only after the wallet arrives, since the wallet's coins replace the local count.
		int coins = Save.GetHardCurrency();

		SolveBoard();

		Assert.Equal(coins + 50, Save.GetHardCurrency());
		Assert.Equal("+50 COINS", Fields.Get<tk2dTextMesh>(Part<PackCompleteRewardController>("m_packRewardController"), "m_rewardTextMesh").text);
		Assert.Same(animals.BoardGroups[1], GameState.Instance.GetCurrentlySelectedBoardGroup());
		Assert.Same(animals.BoardGroups[1].GetBoard(Language, 0), Template);
		Assert.True(Save.GetBoardGroupProgress(animals.BoardGroups[0]).HasReceivedReward);
		// The server credits the reward product, so the wallet keeps the coins once it is fetched again.
		for (int i = 0; i < 20 && !Server.StandInServer.Received().Any(r => r.Key.EndsWith("commerce/purchase") && r.Value.Contains("coins_pack_reward")); i++)
		{
			Shell.Wait(0.5f);
		}
		Shell.Wait(1f);
		Assert.Contains(Server.StandInServer.Received(), r => r.Key.EndsWith("commerce/purchase") && r.Value.Contains("coins_pack_reward"));
		Assert.Equal(coins + 50, Save.GetHardCurrency());
	}

	[Fact]
	public void BackKeepsTheBoardAndARestartRestoresIt()
	{
		OpenFirstLevel();
		// An index is kept rather than the word, because reopening loads the board again.
		int index = Template.GetWords().IndexOf(OpenWord());
		SolveWord(Template.GetWords()[index]);
		// Coordinates are compared rather than tiles, because reloading can give the squares
		// different tile objects.
		List<(int, int)> locked = AllTiles.Where(t => t.GetState() == BoardTile.BoardTileState.FilledLocked)
			.Select(t => (t.GetGridReference().m_x, t.GetGridReference().m_y)).ToList();

		EngineLoop.PressBack();
		EngineLoop.RunUntilIdle();
		Assert.Equal("LevelSelectScreen", ActiveScreen);
		Tap("Level");
		Assert.Equal("InGame", ActiveScreen);
		Assert.True(Board.IsWordCorrect(Template.GetWords()[index]));
		Assert.Equal(locked, AllTiles.Where(t => t.GetState() == BoardTile.BoardTileState.FilledLocked).Select(t => (t.GetGridReference().m_x, t.GetGridReference().m_y)));

		// The restart reads the level's progress from the save.
		OpenFirstLevel();
		BoardTemplate.Word word = Template.GetWords()[index];
		Assert.True(Board.IsWordCorrect(word));
		Assert.All(Tiles(word).Where(t => t.GetLockType() != BoardTile.LockType.StartingLetter), t => Assert.Equal(BoardTile.LockType.WordComplete, t.GetLockType()));
		Assert.Equal(locked, AllTiles.Where(t => t.GetState() == BoardTile.BoardTileState.FilledLocked).Select(t => (t.GetGridReference().m_x, t.GetGridReference().m_y)));
	}

	[Fact]
	public void ASquareWhereWordsCrossSelectsTheWordStartingThereThenTheOther()
	{
		OpenFirstLevel();
		List<BoardTemplate.Word> words = Template.GetWords();
		// A square two unsolved words share, where the second of them starts.
		(BoardTemplate.Word across, BoardTemplate.Word down) = words.SelectMany(a => words.Where(d => d != a && a.m_along && !d.m_along && Tiles(a).Intersect(Tiles(d)).Any()), (a, d) => (a, d))
			.First(p => Tiles(p.a).Intersect(Tiles(p.d)).Contains(Tiles(p.d)[0]) || Tiles(p.a).Intersect(Tiles(p.d)).Contains(Tiles(p.a)[0]));
		BoardTile shared = Tiles(across).Intersect(Tiles(down)).First();
		// The word whose first square is the shared one is chosen by the first tap.
		BoardTemplate.Word starting = Tiles(down)[0] == shared ? down : across;
		BoardTemplate.Word other = starting == down ? across : down;
		string at = At(shared);

		Tap(at);
		Assert.Same(starting, Selected);
		Tap(at);
		Assert.Same(other, Selected);
		Assert.All(Tiles(starting).Except(Tiles(other)), t => Assert.False(Fields.Get<bool>(t, "m_isHighlighted")));
		// Typed letters of a word left for another are cleared.
		BoardTile typed = Tiles(other).First(t => t.GetState() == BoardTile.BoardTileState.Unfilled);
		// A letter other than the square's own, so the square only counts as typed.
		TapKey(ActiveKeys.First(k => k.GetCharacter() != typed.GetLetter()).GetCharacter());
		Assert.Equal(BoardTile.BoardTileState.FilledNormal, typed.GetState());
		// Selecting the other word clears what was typed in this one.
		Tap(At(Tiles(starting).Last()));
		Assert.DoesNotContain(Tiles(other), t => t.GetState() == BoardTile.BoardTileState.FilledNormal);

		// Tapping the selected word's locked square again deselects it; a solved word is not selected.
		SolveWord(starting);
		Tap(at);
		Assert.Same(other, Selected);
		Tap(at);
		Assert.Null(Selected);
		Assert.False(KeyboardShown);
	}

	[Fact]
	public void TheLevelCompletesOnlyWhenEverySquareIsRight()
	{
		OpenFirstLevel();
		List<BoardTemplate.Word> words = Template.GetWords().Where(w => !Board.IsWordCorrect(w)).ToList();
		// Every word but the last is solved, leaving a single word to decide completion.
		words.Take(words.Count - 1).ToList().ForEach(SolveWord);
		BoardTemplate.Word last = words.Last();
		Select(last);
		BoardTile wrong = TypeWithOneWrong(last);

		Assert.False(Board.AllSolutionsCorrect());
		Assert.True(GameState.Instance.IsRoundRunning);
		Assert.False(Save.GetLevelProgress(GameState.Instance.GetCurrentlySelectedBoardGroup(), Template).IsCompleteFast());

		// Clearing the wrong square and typing its own letter makes every square right, which
		// completes the level and loads board 1.
		Tap(At(wrong));
		TapKey(wrong.GetLetter());
		Assert.Same(GameState.Instance.GetCurrentlySelectedBoardGroup().GetBoard(Language, 1), Template);
	}

	[Fact]
	public void AfterABoardTheNextIsChosenInThePackThenTheNextCategoryThenTheGameEnds()
	{
		Start();
		List<CategoryGroup> categories = GameData.Instance.GetAllCategoryGroups();
		// The pack's next board is already solved: the sequence stops and the pack's levels show.
		Complete(categories[0].BoardGroups[0], 1);
		LoadLevel(categories[0], categories[0].BoardGroups[0], 0);
		SolveBoard();
		Assert.Null(BoardManager.Instance.GetLoadedBoard());
		Assert.Equal("LevelSelectScreen", ActiveScreen);

		// A category's last board leads to the next category's first open board.
		Complete(categories[0].BoardGroups[0], 2);
		// Pack 1 is left with only board 2, which is then loaded.
		Complete(categories[0].BoardGroups[1], 0, 1);
		LoadLevel(categories[0], categories[0].BoardGroups[1], 2);
		SolveBoard();
		Assert.Same(categories[1], GameState.Instance.GetCurrentlySelectedCategoryGroup());
		// Category 1's first pack has nothing complete, so its board 0 is the first open board.
		Assert.Same(categories[1].BoardGroups[0].GetBoard(Language, 0), Template);

		// The last category's last board ends the game.
		EngineLoop.PressBack();
		EngineLoop.RunUntilIdle();
		// Every board of every pack is marked complete.
		foreach (BoardGroup pack in categories.SelectMany(c => c.BoardGroups))
		{
			Complete(pack, 0, 1, 2);
		}
		CategoryGroup lastCategory = categories.Last();
		BoardGroup lastPack = lastCategory.BoardGroups.Last();
		// Unmarks the last pack's last board so that it is the only board left to play.
		Save.GetLevelProgress(lastPack, lastPack.GetBoard(Language, 2)).Complete = false;
		LoadLevel(lastCategory, lastPack, 2);
		SolveBoard();
		Assert.Equal("GameOverPopup", Shell.OpenPopup().name.Replace("(Clone)", ""));
		Assert.Equal("CategorySelectScreen", ActiveScreen);
		// Closing the game over popup leaves no popup open.
		Tap("CloseButton");
		Assert.Null(Shell.OpenPopup());
	}
}
