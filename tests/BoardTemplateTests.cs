/*
 * Checks BoardTemplate without booting a scene. W and Board build words and boards directly, and
 * the tests read back the grid squares, comma marks, checksum and save identifier, as well as the
 * words that ImportFrom reads from a small XML puzzle.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BoardTemplateTests
{
	/// <summary>
	/// Builds a word that starts at (x, y), running across when along is true and down otherwise,
	/// with no letter shown: m_shown gets one false entry per letter.
	/// </summary>
	internal static BoardTemplate.Word W(string word, int x, int y, bool along)
	{
		var w = new BoardTemplate.Word();
		w.SetWord(word, new string('z', word.Length));
		w.m_startLocation = new BoardTemplate.GridRef { m_x = x, m_y = y };
		w.m_along = along;
		w.m_shown = new bool[word.Length];
		return w;
	}

	internal static BoardTemplate Board(int width, int height, params BoardTemplate.Word[] words)
	{
		var bt = ScriptableObject.CreateInstance<BoardTemplate>();
		bt.m_width = width;
		bt.m_height = height;
		bt.SetWords(new List<BoardTemplate.Word>(words));
		return bt;
	}

	/// <summary>
	/// Word indexes follow the order passed to Board: qzt is 0, qxw 1, the hidden vyv 2, tja 3 and
	/// jkq 4. jkq runs from x = 2 to x = 4 on a board 4 wide, so its last letter falls off the
	/// edge. The hidden word fills no square, which leaves 8 filled squares.
	/// </summary>
	[Fact]
	public void GridPlacesWordsAcrossAndDownWithCrossingsHiddenWordsAndEdges()
	{
		var qxw = W("qxw", 0, 0, false);
		qxw.m_shown[2] = true;
		var hidden = W("vyv", 1, 2, true);
		hidden.m_hidden = true;
		var qzt = W("qzt", 0, 0, true);
		qzt.m_shown[2] = true;
		var grid = Board(4, 3, qzt, qxw, hidden, W("tja", 2, 0, false), W("jkq", 2, 1, true)).GetGridRepresentation();

		Assert.Equal(new[] { 4, 3 }, new[] { grid.GetLength(0), grid.GetLength(1) });
		Assert.Equal(new[] { 0, 1 }, grid[0, 0].m_wordIndex);
		Assert.Equal(new[] { 0, 3 }, grid[2, 0].m_wordIndex);
		Assert.Equal(new[] { 3, 4 }, grid[2, 1].m_wordIndex);
		Assert.Equal('t', grid[2, 0].m_letter);
		Assert.Equal('w', grid[0, 2].m_letter);
		Assert.Equal(2, grid[0, 2].m_letterIndex);
		Assert.Equal(new[] { 4 }, grid[3, 1].m_wordIndex);
		Assert.False(grid[1, 2].m_filled);
		Assert.Equal(new[] { 3 }, grid[2, 2].m_wordIndex);
		Assert.Equal('a', grid[2, 2].m_letter);
		// With x in the outer loop, (0,2), the shown third letter of qxw, is listed before (2,0),
		// the shown third letter of qzt.
		var shown = new List<(int, int)>();
		for (int x = 0; x < 4; x++)
			for (int y = 0; y < 3; y++)
				if (grid[x, y].m_isShown)
					shown.Add((x, y));
		Assert.Equal(new[] { (0, 2), (2, 0) }, shown);
		Assert.Equal(8, grid.Cast<BoardTemplate.GridSquare>().Count(g => g.m_filled));
	}

	/// <summary>
	/// Each number in m_splitDescription is a part's length. The 3,5 split marks x = 2 but not the
	/// last letter at x = 7, and 1,2 marks only (0,0). The empty first part of 0,3 marks nothing in
	/// row 2.
	/// </summary>
	[Fact]
	public void SplitWordsMarkTheEndOfEachPartButNotTheLastLetter()
	{
		var across = W("qzvxkwjb", 0, 0, true);
		across.m_splitDescription = "3,5";
		var down = W("qyz", 0, 0, false);
		down.m_splitDescription = "1,2";
		// A solution imported with a leading space describes an empty first part.
		var leading = W("kwj", 2, 2, true);
		leading.m_splitDescription = "0,3";
		var grid = Board(8, 3, across, down, leading).GetGridRepresentation();

		var horizontal = Enumerable.Range(0, 8).Where(x => grid[x, 0].m_hasCommaHorizontal);
		Assert.Equal(new[] { 2 }, horizontal);
		Assert.True(grid[0, 0].m_hasCommaVertical);
		Assert.False(grid[0, 2].m_hasCommaVertical);
		Assert.False(grid[0, 1].m_hasCommaVertical);
		Assert.DoesNotContain(true, Enumerable.Range(0, 8).Select(x => grid[x, 2].m_hasCommaHorizontal));
	}

	/// <summary>
	/// m_extraData holds one character per letter but never the plain word, and a shorter word set
	/// later reads back whole.
	/// </summary>
	[Fact]
	public void WordKeepsItsSolutionOutOfPlainSightAndCanBeSetAgain()
	{
		var w = new BoardTemplate.Word();
		w.SetWord("qzvxk", "xxxxx");
		Assert.Equal("qzvxk", w.GetWord());
		Assert.DoesNotContain("qzvxk", w.m_extraData);
		Assert.Equal(5, w.m_extraData.Length);
		w.SetWord("zvqk", "xxxx");
		Assert.Equal("zvqk", w.GetWord());
	}

	/// <summary>
	/// Width, one letter, x, y and direction each change the checksum, and the last line shows that
	/// swapping the two words' order changes it too.
	/// </summary>
	[Fact]
	public void ChecksumFollowsSizeAndEachWordsTextPlaceAndDirection()
	{
		string Sum(int width, string word, int x, int y, bool along)
		{
			return Board(width, 4, W("qzt", 0, 0, true), W(word, x, y, along)).GetChecksum();
		}

		var baseline = Sum(4, "qxw", 0, 0, false);
		Assert.Equal(baseline, Sum(4, "qxw", 0, 0, false));
		Assert.NotEqual(baseline, Sum(5, "qxw", 0, 0, false));
		Assert.NotEqual(baseline, Sum(4, "qxv", 0, 0, false));
		Assert.NotEqual(baseline, Sum(4, "qxw", 1, 0, false));
		Assert.NotEqual(baseline, Sum(4, "qxw", 0, 1, false));
		Assert.NotEqual(baseline, Sum(4, "qxw", 0, 0, true));
		Assert.NotEqual(baseline, Board(4, 4, W("qxw", 0, 0, false), W("qzt", 0, 0, true)).GetChecksum());
	}

	[Theory]
	[InlineData("AnimalsPack1Board1", "AnimalsPack1Board1")]
	[InlineData("AnimalsPack1Board1_d1", "AnimalsPack1Board1")]
	public void SaveIdentifierDropsTheDebugTag(string assetName, string expected)
	{
		var bt = Board(4, 4);
		bt.name = assetName;
		Assert.Equal(expected, bt.GetSaveDataIdentifier());
	}

	/// <summary>
	/// Coordinates are one-based ranges: word 1 covers x 1-8 on row 1, so it runs across, and word
	/// 2 covers rows 1-3 in column 1, so it runs down. The space in word 1's solution gives the 3,5
	/// split. Word 2 has no solution attribute, and its qyz matches the column's cells.
	/// </summary>
	const string Puzzle =
		"<crossword-compiler xmlns=\"http://crossword.info/xml/crossword-compiler\">" +
		"<rectangular-puzzle xmlns=\"http://crossword.info/xml/rectangular-puzzle\"><metadata/><crossword>" +
		"<grid width=\"8\" height=\"3\">" +
		"<cell x=\"1\" y=\"1\" solution=\"Q\"/><cell x=\"1\" y=\"2\" solution=\"Y\"/><cell x=\"1\" y=\"3\" solution=\"Z\"/>" +
		"<cell x=\"2\" y=\"1\" solution=\"Z\"/><cell x=\"2\" y=\"2\" type=\"block\"/>" +
		"</grid>" +
		"<word id=\"1\" x=\"1-8\" y=\"1\" solution=\"QZV XKWJB\"/>" +
		"<word id=\"2\" x=\"1\" y=\"1-3\"/>" +
		"</crossword></rectangular-puzzle></crossword-compiler>";

	/// <summary>
	/// Its two words have lengths 3 and 8, the same as the puzzle's two words.
	/// </summary>
	internal static WordDictionary Decoys()
	{
		var wd = ScriptableObject.CreateInstance<WordDictionary>();
		wd.words = new[] { "abc", "abcdefgh" };
		return wd;
	}

	/// <summary>
	/// With a null language the board gets en, and with revealing off no letter is shown.
	/// </summary>
	[Fact]
	public void ImportReadsOneBasedRangesAsAcrossAndDownWords()
	{
		var bt = ScriptableObject.CreateInstance<BoardTemplate>();
		bt.ImportFrom(Puzzle, "IcePic", null, false, 0, 0, 0, Decoys());

		var words = bt.GetWords();
		Assert.Equal((8, 3, "IcePic", "en"), (bt.m_width, bt.m_height, bt.m_imageReference, bt.m_languageIdentifier));
		Assert.Equal(("qzvxkwjb", true, 0, 0, "3,5"), (words[0].GetWord(), words[0].m_along, words[0].m_startLocation.m_x, words[0].m_startLocation.m_y, words[0].m_splitDescription));
		Assert.Equal(("qyz", false, 0, 0, ""), (words[1].GetWord(), words[1].m_along, words[1].m_startLocation.m_x, words[1].m_startLocation.m_y, words[1].m_splitDescription));
		Assert.All(words, w => Assert.Equal(w.GetWord().Length, w.m_shown.Length));
		Assert.All(words, w => Assert.DoesNotContain(true, w.m_shown));
	}

	/// <summary>
	/// The two words have 11 letters, and both first letters sit on the crossing at (0,0), which
	/// leaves 9 that can be shown. Traced: 100% gives 9, within 0 to 100; a max of 2 caps 100% to
	/// 2; a min of 3 raises 0% to 3.
	/// </summary>
	[Theory]
	[InlineData(100f, 0, 100, 9)]
	[InlineData(100f, 0, 2, 2)]
	[InlineData(0f, 3, 10, 3)]
	public void ImportRevealsClampedCountOfLettersNeverFirstOrCrossing(float percent, int min, int max, int expected)
	{
		var bt = ScriptableObject.CreateInstance<BoardTemplate>();
		bt.ImportFrom(Puzzle, "IcePic", "fr", true, min, max, percent, Decoys());

		var words = bt.GetWords();
		Assert.Equal("fr", bt.m_languageIdentifier);
		Assert.Equal(expected, words.Sum(w => w.m_shown.Count(s => s)));
		Assert.False(words[0].m_shown[0] || words[1].m_shown[0]);
	}
}
