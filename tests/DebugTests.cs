using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using ZalviZo;
using static TestSteps;

// The debug menu (issue 17): drawn only in a debug build, blocks input while open, completes all levels
// but the last, completes the level in play.
public class DebugTests : GameTest
{
	public override void Dispose()
	{
		// The input layers outlive a restart of the scene: a test that stopped with the panel open closes it.
		if (DebugPanel.Instance != null && Fields.Get<bool>(DebugPanel.Instance, "m_isShowingPanel"))
		{
			DebugPanel.Instance.CloseDebugPanel();
		}
		base.Dispose();
	}

	private void Start(bool debug)
	{
		Scene.Build(new HostOptions { DataDir = m_data, Debug = debug });
		EngineLoop.RunUntilIdle();
	}

	private static void Gui(string label)
	{
		Assert.Contains("[" + label + "]", EngineLoop.GuiDrawn);
		EngineLoop.PressGui(label);
		EngineLoop.RunUntilIdle();
	}

	// Every board of the language with its pack, in the order of categories, packs and boards.
	private static List<(BoardGroup pack, BoardTemplate board)> AllBoards()
	{
		return GameData.Instance.GetAllCategoryGroups().SelectMany(c => c.BoardGroups)
			.SelectMany(p => p.GetBoardTemplates(Language).Select(b => (p, b))).ToList();
	}

	[Fact]
	public void ThePanelBlocksTapsAndBackWhileOpenAndCloseGivesThemBack()
	{
		Start(true);
		Assert.Equal(new[] { "[DEBUG]" }, EngineLoop.GuiDrawn);

		Gui("DEBUG");
		Assert.Contains("[CLOSE]", EngineLoop.GuiDrawn);
		Assert.Contains("[Complete All Levels up to last]", EngineLoop.GuiDrawn);
		Assert.Empty(Shell.Reachable());
		Tap("PLAY");
		Assert.Equal("StartScreen", ActiveScreen);
		EngineLoop.PressBack();
		EngineLoop.RunUntilIdle();
		Assert.False(UIPopupManager.Instance.IsCurrentlyShowingPopup);

		Gui("CLOSE");
		Assert.Equal(new[] { "[DEBUG]" }, EngineLoop.GuiDrawn);
		Tap("PLAY");
		Assert.Equal("CategorySelectScreen", ActiveScreen);
	}

	[Fact]
	public void AReleaseBuildDrawsNoPanel()
	{
		Start(false);

		Assert.Empty(EngineLoop.GuiDrawn);
		EngineLoop.PressGui("DEBUG");
		EngineLoop.RunUntilIdle();
		Assert.Empty(EngineLoop.GuiDrawn);
		Tap("PLAY");
		Assert.Equal("CategorySelectScreen", ActiveScreen);
	}

	[Fact]
	public void CompleteAllLevelsUpToLastLeavesOneLevelAndOpensEveryCategory()
	{
		Start(true);
		Gui("DEBUG");
		Gui("Complete All Levels up to last");
		Gui("CLOSE");

		// Kept in the save: a restart sees every board complete but the very last one.
		Start(true);
		List<(BoardGroup pack, BoardTemplate board)> boards = AllBoards();
		Assert.True(boards.Count > 1);
		Assert.All(boards.Take(boards.Count - 1), b => Assert.True(Save.GetLevelProgress(b.pack, b.board).Complete));
		Assert.False(Save.GetLevelProgress(boards.Last().pack, boards.Last().board).Complete);
		List<CategoryGroup> categories = GameData.Instance.GetAllCategoryGroups();
		Assert.All(categories.Take(categories.Count - 1), c => Assert.True(c.IsComplete()));
		Assert.False(categories.Last().IsComplete());

		// Every category's packs can be tapped.
		Tap("PLAY");
		Assert.Equal(categories.Sum(c => c.BoardGroups.Length), Shell.Reachable().Count(i => i.name == "Pack"));
	}

	[Fact]
	public void InALevelThePanelFillsTheBoardThenCompletesTheLevel()
	{
		Start(true);
		Tap("PLAY");
		Tap("Pack");
		Tap("Level");
		LoadedBoard board = BoardManager.Instance.GetLoadedBoard();
		BoardGroup pack = GameState.Instance.GetCurrentlySelectedBoardGroup();
		BoardTemplate template = board.GetLoadedTemplate();
		List<BoardTile> tiles = Fields.Get<BoardTile[,]>(board, "m_gridTiles").Cast<BoardTile>().Where(t => t != null).ToList();

		Gui("DEBUG");
		Gui("Complete current level");
		Assert.All(tiles, t => Assert.Equal(BoardTile.BoardTileState.FilledLocked, t.GetState()));
		Assert.True(board.AllSolutionsCorrect());
		Assert.False(Save.GetLevelProgress(pack, template).Complete);

		Gui("Complete current level and move on");
		Assert.True(Save.GetLevelProgress(pack, template).Complete);
		Assert.NotSame(template, BoardManager.Instance.GetLoadedBoard().GetLoadedTemplate());

		// The level-complete sequence has given its input block back; closing the panel gives the rest.
		Gui("CLOSE");
		Assert.NotEmpty(Shell.Reachable());
	}
}
