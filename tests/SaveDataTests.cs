/*
 * Tests how SaveDataModel keys board progress, how it loads older save keys, how its dates
 * round-trip, and how DataSaver stores bytes. The constructor builds a scene holding only an
 * AppConfiguration, since a new model reads its starting coins from it. Dispose resets the engine
 * loop for the next test.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class SaveDataTests : IDisposable
{
	public SaveDataTests()
	{
		// A new model takes its starting coins from the app configuration.
		EngineLoop.BuildScene(() => new GameObject("Config").AddComponent<ZalviZo.AppConfiguration>().LoadAppConfiguration(
			JsonConvert.DeserializeObject<List<EligibilityConclusionStringPairing>>(
				"[{\"m_keyName\":\"INITIAL_COIN_BALANCE\",\"m_eligibilityConclusion\":{\"m_default\":\"100\"}}]")));
	}

	public void Dispose()
	{
		EngineLoop.Reset();
	}

	/// <summary>
	/// Progress is keyed by asset name, so these give bare ScriptableObjects the names each test
	/// needs.
	/// </summary>
	static T Named<T>(string name) where T : ScriptableObject
	{
		var asset = ScriptableObject.CreateInstance<T>();
		asset.name = name;
		return asset;
	}

	static BoardTemplate Board(string name, string word)
	{
		var bt = BoardTemplateTests.Board(4, 4, BoardTemplateTests.W(word, 0, 0, true));
		bt.name = name;
		return bt;
	}

	[Fact]
	public void BoardProgressIsKeyedByGroupAndBoardIgnoringCaseAndDebugTag()
	{
		var model = new SaveDataModel();
		var group = Named<BoardGroup>("AnimalsPack1");
		var board = Board("AnimalsPack1Board1_d1", "qxw");

		var progress = model.GetLevelProgress(group, board);
		Assert.Equal(board.GetChecksum(), progress.BoardChecksum);
		// The key ignores case, the trailing _d1 tag and the board's words: a board with other
		// letters finds the same entry.
		Assert.Same(progress, model.GetLevelProgress(group, Board("ANIMALSPACK1BOARD1", "zzq")));
		Assert.NotSame(progress, model.GetLevelProgress(Named<BoardGroup>("AnimalsPack2"), board));
		// Saved keys are the lowercased group, an underscore and the lowercased board name in
		// brackets.
		Assert.Contains("\"animalspack1_[animalspack1board1]\"", JsonConvert.SerializeObject(model));
	}

	[Fact]
	public void OldSavesWithLanguageInTheKeyMergeIntoOneEntryKeepingTheCompletedOne()
	{
		// The three board1 entries differ only in a language suffix and merge into one, which
		// keeps the completed entry with TimeSpent 2. The board2 and board3 keys carry a locale
		// after a colon and have no closing bracket, yet still map to their boards. After the
		// merge only one level counts as completed.
		var model = JsonConvert.DeserializeObject<SaveDataModel>("{\"m_progressData\":{" +
			"\"animalspack1_[animalspack1board1_en]\":{\"Complete\":false,\"TimeSpent\":1}," +
			"\"animalspack1_[animalspack1board1_fr]\":{\"Complete\":true,\"TimeSpent\":2}," +
			"\"animalspack1_[animalspack1board1_de]\":{\"Complete\":false,\"TimeSpent\":3}," +
			"\"animalspack1_[animalspack1board2:en-us\":{\"Complete\":false,\"TimeSpent\":7}," +
			"\"AnimalsPack1_[AnimalsPack1Board3_fr:fr-FR\":{\"Complete\":false,\"TimeSpent\":9}}}");
		var group = Named<BoardGroup>("AnimalsPack1");

		Assert.Equal(2, model.GetLevelProgress(group, Board("AnimalsPack1Board1", "qxw")).TimeSpent);
		Assert.Equal(7, model.GetLevelProgress(group, Board("AnimalsPack1Board2", "qzt")).TimeSpent);
		Assert.Equal(9, model.GetLevelProgress(group, Board("AnimalsPack1Board3", "qzv")).TimeSpent);
		Assert.Equal(1, model.GetNumberOfLevelsCompleted());
	}

	[Fact]
	public void ASavedTimeComesBackWholeInAnotherCulture()
	{
		var model = new SaveDataModel();
		var shown = new DateTime(2026, 12, 14, 8, 3, 30, 250, DateTimeKind.Utc);
		model.InterstitialLastShownAt = shown;
		string json = JsonConvert.SerializeObject(model);

		CultureInfo saved = CultureInfo.CurrentCulture;
		// Reading under a culture that formats dates differently must give the same instant,
		// milliseconds included, and keep DateTimeKind.Utc.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			DateTime read = JsonConvert.DeserializeObject<SaveDataModel>(json).InterstitialLastShownAt.Value;
			Assert.Equal((shown, DateTimeKind.Utc), (read, read.Kind));
		}
		finally
		{
			CultureInfo.CurrentCulture = saved;
		}
	}

	[Fact]
	public void ADataSaverLoadsTheBytesWrittenAndNoMore()
	{
		var ms = new MemoryStream();
		ms.Write(new byte[] { 1, 2, 3 }, 0, 3);
		// After the write, the stream's position sits at its end, yet a second saver of the same
		// name loads exactly the three bytes.
		new ZalviZo.DataSaver("DataSaverTest").Save(ms);
		Assert.Equal(new byte[] { 1, 2, 3 }, new ZalviZo.DataSaver("DataSaverTest").Load().ToArray());
	}
}
