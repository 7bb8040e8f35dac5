/*
 * Checks boot and menu navigation. Each Start builds the scene on the test's data directory and
 * runs it until idle, so a second Start reads what the first one saved. Tests tap labelled
 * buttons, press back, and read the active screen, the reachable labels and private fields of the
 * level tiles (the locked plate and the solved hierarchy) through the reflection helper.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using ZalviZo;
using static TestSteps;

// The start (issue 7): boot to the start screen, browse categories, packs and levels, keep the save.
public class StartTests : GameTest
{
	private void Start()
	{
		Scene.Build(new HostOptions { DataDir = m_data });
		EngineLoop.RunUntilIdle();
	}

	private static void Back()
	{
		EngineLoop.PressBack();
		EngineLoop.RunUntilIdle();
	}

	// The coin button (the coins issue) is on these screens too; its count is not what these tests check.
	private static string[] Labels => Shell.Reachable().Select(Shell.Label).Where(l => !l.StartsWith("CoinButton")).ToArray();

	[Fact]
	public void BootLoadsEverySystemThenShowsTheStartScreen()
	{
		Start();

		Assert.True(SystemLoader.Instance.IsInitialised());
		Assert.Equal("StartScreen", ActiveScreen);
		// The splash object is gone once the start screen shows.
		Assert.Null(GameObject.Find("Splash"));
		Assert.Contains("PlayButton [PLAY]", Labels);
	}

	[Fact]
	public void TapsReachCategoriesPackAndLevelGridAndBackReturns()
	{
		Start();

		Tap("PLAY");
		Assert.Equal("CategorySelectScreen", ActiveScreen);
		// Only the first category is open: its packs can be tapped, with their progress.
		Assert.Equal(new[] { "Pack [PACK 1 | 0 / 3]", "Pack [PACK 2 | 0 / 3]", "BackButton" }, Labels);

		Tap("Pack");
		Assert.Equal("LevelSelectScreen", ActiveScreen);
		BoardTemplateButton[] tiles = UnityEngine.Object.FindObjectsOfType<BoardTemplateButton>();
		Assert.Equal(3, tiles.Length);
		// The two locked tiles are not reachable, so the grid has a single tappable "Level".
		Assert.Equal(new[] { "Level", "BackButton" }, Labels);
		Assert.Equal(2, tiles.Count(t => Fields.Get<GameObject>(t, "m_lockedPlate").activeSelf));

		Back();
		Assert.Equal("CategorySelectScreen", ActiveScreen);
		// Leaving the level screen destroys its tiles.
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<BoardTemplateButton>());
		Back();
		Assert.Equal("StartScreen", ActiveScreen);
	}

	[Fact]
	public void ASecondStartWithTheSameDataKeepsWhatTheFirstSaved()
	{
		Start();
		SaveDataModel save = SaveDataManager.Instance.GetSaveDataModel();
		// The save's key has to be the same after the restart.
		string key = save.UniqueKey();
		CategoryGroup category = GameData.Instance.GetAllCategoryGroups()[0];
		BoardGroup pack = category.BoardGroups[0];
		save.MarkLevelComplete(pack, pack.GetBoard(GameState.Instance.GetGameDataLanguageCode(), 0));
		SaveDataManager.Instance.Save();
		// The save is written to "ProgressModel.json_" and not to the name without the underscore.
		Assert.True(File.Exists(Path.Combine(m_data, "ProgressModel.json_")));
		Assert.False(File.Exists(Path.Combine(m_data, "ProgressModel.json")));

		Start();
		Assert.Equal(key, SaveDataManager.Instance.GetSaveDataModel().UniqueKey());
		Tap("PLAY");
		Assert.Contains("Pack [PACK 1 | 1 / 3]", Labels);
		Tap("Pack");
		BoardTemplateButton[] tiles = UnityEngine.Object.FindObjectsOfType<BoardTemplateButton>();
		// The completed first level shows as solved, and the second is unlocked.
		Assert.True(Fields.Get<GameObject>(tiles[0], "m_solvedHierarchy").activeSelf);
		Assert.False(Fields.Get<GameObject>(tiles[1], "m_lockedPlate").activeSelf);
		Assert.Equal(new[] { "Level", "BackButton" }, Labels);
	}

	[Fact]
	public void ALevelWithEverySquareSavedShowsSolvedThoughItsFlagIsNotStoredYet()
	{
		Start();
		BoardGroup pack = GameData.Instance.GetAllCategoryGroups()[0].BoardGroups[0];
		// A pack whose reward is taken is not checked board by board when its screen opens.
		Save.GetBoardGroupProgress(pack).HasReceivedReward = true;
		BoardTemplate board = pack.GetBoard(Language, 0);
		BoardTemplateProgress progress = Save.GetLevelProgress(pack, board);
		// Every square is stored as complete while the level's completed flag is left unset.
		for (int x = 0; x < board.m_width; x++)
			for (int y = 0; y < board.m_height; y++)
				progress.CompletedSquares.Add(new BoardTemplateProgress.CompletedSquare { m_x = x, m_y = y });

		Tap("PLAY");
		Tap("Pack");
		BoardTemplateButton[] tiles = UnityEngine.Object.FindObjectsOfType<BoardTemplateButton>();
		Assert.True(Fields.Get<GameObject>(tiles[0], "m_solvedHierarchy").activeSelf);
		Assert.Equal(new[] { "Level", "BackButton" }, Labels);
	}

	[Fact]
	public void AReusedHeaderShowsOneButtonForEachPackOfItsNewCategoryValidForTheLanguage()
	{
		Start();
		Tap("PLAY");
		CategoryGroup animals = GameData.Instance.GetAllCategoryGroups()[0];
		CategoryGroupHeaderView header = UnityEngine.Object.FindObjectsOfType<CategoryGroupHeaderView>().First(h => h.GetCategoryGroup() == animals);
		// A pack with no language groups, so it has no boards in any language.
		BoardGroup noBoards = ScriptableObject.CreateInstance<BoardGroup>().Set("m_languageGroups", new BoardGroup.LanguageGroup[0]);

		// The reused header numbers a pack by its place in the new category, so pack 2 alone shows
		// as "PACK 1".
		header.SetUp(ScriptableObject.CreateInstance<CategoryGroup>().Set("m_groups", new[] { animals.BoardGroups[1] }).Set("m_categoryTitle", animals.CategoryTitle), true);
		Assert.Equal(new[] { "Pack [PACK 1 | 0 / 3]", "BackButton" }, Labels);
		CategoryGroup category = ScriptableObject.CreateInstance<CategoryGroup>().Set("m_groups", new[] { noBoards, animals.BoardGroups[1] }).Set("m_categoryTitle", animals.CategoryTitle);
		// The board-less pack gets no button but keeps its place, so the next one reads "PACK 2";
		// setting up twice still gives a single button.
		header.SetUp(category, true);
		header.SetUp(category, true);
		Assert.Equal(new[] { "Pack [PACK 2 | 0 / 3]", "BackButton" }, Labels);
	}
}
