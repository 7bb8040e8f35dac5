/*
 * Tests BoardTemplateProgress, the saved state of one board, and how packs and categories derive
 * completion from it. The unit tests build progress objects by hand and boards through
 * BoardTemplateTests' helpers. The last test boots the game and marks levels through the live
 * SaveDataModel.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Xunit;

public class ProgressTests
{
	/// <summary>
	/// Rows "ab" and second, with columns made from their letters, so an across word and a down
	/// word cover all four squares; changing second changes the checksum.
	/// </summary>
	static BoardTemplate FullTwoByTwo(string second)
	{
		return BoardTemplateTests.Board(2, 2,
			BoardTemplateTests.W("ab", 0, 0, true), BoardTemplateTests.W(second, 0, 1, true),
			BoardTemplateTests.W("a" + second[0], 0, 0, false), BoardTemplateTests.W("b" + second[1], 1, 0, false));
	}

	static BoardTemplateProgress.CompletedSquare Sq(int x, int y, BoardTile.LockType lockType = BoardTile.LockType.WordComplete)
	{
		return new BoardTemplateProgress.CompletedSquare { m_x = x, m_y = y, m_lockType = lockType };
	}

	[Fact]
	public void BoardCountsAsCompleteOnlyWhenEverySquareIsDoneOnTheSameBoardAndStaysSo()
	{
		var board = FullTwoByTwo("cd");
		// The checksum is taken from a board one letter different, so even four done squares
		// neither match nor complete this board.
		var progress = new BoardTemplateProgress { BoardChecksum = FullTwoByTwo("ce").GetChecksum() };
		progress.CompletedSquares.AddRange(new[] { Sq(0, 0), Sq(1, 0), Sq(0, 1), Sq(1, 1) });
		Assert.False(progress.MatchesTemplate(board));
		Assert.False(progress.IsComplete(board));

		progress.BoardChecksum = board.GetChecksum();
		// Index 2 is Sq(0,1), which leaves three of the four squares done: not complete.
		progress.CompletedSquares.RemoveAt(2);
		Assert.False(progress.IsComplete(board));

		progress.CompletedSquares.Add(Sq(0, 1));
		Assert.True(progress.MatchesTemplate(board));
		Assert.True(progress.IsComplete(board));
		// Once a full check has passed, clearing the squares does not undo it, and IsCompleteFast
		// agrees.
		progress.CompletedSquares.Clear();
		Assert.True(progress.IsComplete(board));
		Assert.True(progress.IsCompleteFast());
	}

	[Fact]
	public void TimeAddsUpOnlyUntilTheBoardIsComplete()
	{
		var progress = new BoardTemplateProgress();
		progress.CompletedSquares.Add(Sq(0, 0));
		// UpdateProgress adds the seconds and rebuilds the square list from the grid; an array of
		// nulls leaves the list empty.
		progress.UpdateProgress(5, new BoardTile[2, 2]);
		progress.UpdateProgress(7, new BoardTile[2, 2]);
		Assert.Equal(12, progress.TimeSpent);
		Assert.Empty(progress.CompletedSquares);

		// Once Complete is set, further time is not added.
		progress.Complete = true;
		progress.UpdateProgress(9, new BoardTile[2, 2]);
		Assert.Equal(12, progress.TimeSpent);
	}

	[Fact]
	public void HintsUsedCountsHintLockedSquaresOnly()
	{
		var progress = new BoardTemplateProgress();
		// Of the five lock types, only Hint and WordCompleteHint count.
		progress.CompletedSquares.AddRange(new[] { Sq(0, 0, BoardTile.LockType.None), Sq(1, 0, BoardTile.LockType.StartingLetter),
			Sq(2, 0, BoardTile.LockType.Hint), Sq(3, 0, BoardTile.LockType.WordComplete), Sq(4, 0, BoardTile.LockType.WordCompleteHint) });
		Assert.Equal(2, progress.GetNumHintsUsed());
	}

	[Fact]
	public void WordTapsAreCountedAndKeptInTheSaveAndOldSavesStartEmpty()
	{
		// A save without the taps field loads with an empty dictionary.
		var old = JsonConvert.DeserializeObject<BoardTemplateProgress>("{\"Complete\":false,\"TimeSpent\":3}");
		Assert.Empty(old.GetWordTaps());

		// Taps are counted per word index: 2, 5, 2 gives {2: 2, 5: 1}, and the counts survive a
		// round trip.
		old.TapWord(2);
		old.TapWord(5);
		old.TapWord(2);
		var loaded = JsonConvert.DeserializeObject<BoardTemplateProgress>(JsonConvert.SerializeObject(old));
		Assert.Equal(new Dictionary<int, int> { { 2, 2 }, { 5, 1 } }, loaded.GetWordTaps());
	}

	[Fact]
	public void PacksAndCategoriesCompleteThroughTheirBoardsOrTheirSavedFlag()
	{
		using var game = new BootedGame();
		var model = SaveDataManager.Instance.GetSaveDataModel();
		var language = GameState.Instance.GetGameDataLanguageCode();
		var categories = GameData.Instance.GetAllCategoryGroups();
		BoardGroup pack = categories[0].BoardGroups[0], other = categories[0].BoardGroups[1];
		var boards = pack.GetBoardTemplates(language);

		Assert.Equal(0, pack.GetLastBoardIndexUnlocked(language));
		model.MarkLevelComplete(pack, boards[1]);
		// The unlocked index is one past the highest completed board, so completing board 1 alone
		// unlocks up to 2.
		Assert.Equal(2, pack.GetLastBoardIndexUnlocked(language));
		Assert.False(pack.IsComplete(language));
		model.MarkLevelComplete(pack, boards[0]);
		model.MarkLevelComplete(pack, boards[2]);
		// Boards 0, 1 and 2 complete the first pack, but its category still waits on its second
		// pack.
		Assert.True(pack.IsComplete(language) && pack.IsCompleteFast(language));
		Assert.False(categories[0].IsComplete());

		// The pack's saved reward flag alone counts as complete, which completes category 0;
		// category 1 likewise completes through its saved flag.
		model.GetBoardGroupProgress(other).HasReceivedReward = true;
		Assert.True(other.IsCompleteFast(language));
		Assert.True(categories[0].IsComplete());
		Assert.False(categories[1].IsCompleteFast());
		model.GetCategoryGroupProgress(categories[1]).Complete = true;
		Assert.True(categories[1].IsCompleteFast());
	}
}
