/*
 * Describes one crossword board as a Unity asset: its size, its words with start cell, direction,
 * split lengths and revealed letters, an image resource path and a language code. ImportFrom
 * parses an XML puzzle into Word objects and can call GetGridRepresentation to pick random letters
 * to reveal. GetGridRepresentation lays every non-hidden word onto a fresh width-by-height grid of
 * GridSquare, which GetNumLetters counts. GetErrors lays the words out again on its own grid to
 * report clashes, off-board letters and dictionary misses. GetChecksum turns size and layout into
 * a hex string, and Word stores its text shifted by a cycling offset table.
 */
using UnityEngine;
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using ZalviZo;

/// <summary>
/// With opt-in serialization only members marked [JsonProperty] reach JSON, so
/// m_cachedSaveDataIdentifier and each Word's m_word and m_extraData stay out of it.
/// </summary>
[JsonObject( MemberSerialization.OptIn )]
public class BoardTemplate : ScriptableObject
{
	[JsonProperty]
	[SerializeField]
	public bool m_enableTutorial;

	[JsonProperty]
	[SerializeField]
	private List<Word> m_words;

	[JsonProperty]
	[SerializeField]
	public string m_imageReference;

	[JsonProperty]
	[SerializeField]
	public int m_keyboardModify;

	[JsonProperty]
	[SerializeField]
	public int m_width = 4;

	[JsonProperty]
	[SerializeField]
	public int m_height = 4;

	[JsonProperty]
	[SerializeField]
	public string m_languageIdentifier = "en";

	/// <summary>
	/// Filled on the first GetSaveDataIdentifier call; an empty result is never kept, so it is
	/// worked out again on each call.
	/// </summary>
	private string m_cachedSaveDataIdentifier = null;

	/// <summary>
	/// Derives the identifier from the asset name by cutting out the first underscore and the two
	/// characters after it; e.g. "Board12_ab3" becomes "Board12" + "3" = "Board123". A later rename
	/// of the asset is not picked up once a value is cached.
	/// </summary>
	public string GetSaveDataIdentifier()
	{
		if( string.IsNullOrEmpty( m_cachedSaveDataIdentifier ) )
		{
			var newIdentifier = name;

			// Stop debug tags from messing things up
			if ( newIdentifier.Contains( "_" ) )
			{
				newIdentifier = newIdentifier.Substring( 0, newIdentifier.IndexOf( "_" ) ) + newIdentifier.Substring( newIdentifier.IndexOf( "_" ) + 3, newIdentifier.Length - ( newIdentifier.IndexOf( "_" ) + 3 ) );
			}
			m_cachedSaveDataIdentifier = newIdentifier;
		}

		return m_cachedSaveDataIdentifier;
	}

	/// <summary>
	/// Returns the stored list itself, so changes made through it change this template.
	/// </summary>
	public List<Word> GetWords()
	{
		return m_words;
	}

	public void SetWords( List<Word> words )
	{
		m_words = words;
	}

	public string GetTextureReference()
	{
		return m_imageReference;
	}

	/// <summary>
	/// Writes width, height and, for each word in list order, its decoded text, start x, start y
	/// and direction into a BinaryWriter. Revealed letters and hidden flags are not written, so
	/// they don't affect the result.
	/// </summary>
	public string GetChecksum()
	{
		var memStream = new MemoryStream();
		var writer = new BinaryWriter( memStream );

		writer.Write( m_width );
		writer.Write( m_height );

		foreach( var word in m_words )
		{
			writer.Write( word.GetWord() );
			writer.Write( word.m_startLocation.m_x );
			writer.Write( word.m_startLocation.m_y );
			writer.Write( word.m_along );
		}

		writer.Close();
		memStream.Close();
		var memStreamOriginalBuffer = memStream.GetBuffer();

		var builder = new StringBuilder();
		for( int i = 0; i < memStreamOriginalBuffer.Length; i++ )
		{
			// "x2" gives two lowercase hex digits per byte; BinaryWriter stores ints
			// little-endian, so a width of 4 becomes "04000000".
			builder.Append( memStreamOriginalBuffer[i].ToString( "x2" ) );
		}

		return builder.ToString();
	}

	/// <summary>
	/// Returns all problems found as newline-ended messages, or an empty string when there are
	/// none. It builds its own grid rather than calling GetGridRepresentation, and a null
	/// dictionary skips those lookups and adds a message of its own.
	/// </summary>
	public string GetErrors( WordDictionary dictionary, WordDictionary usUkDictionary )
	{
		string ret = string.Empty;

		var grid = new GridSquare[m_width, m_height];

		for( int x = 0; x < m_width; x++ )
		{
			for( int y = 0; y < m_height; y++ )
			{
				grid[x, y] = new GridSquare();
			}
		}

		foreach( var word in m_words )
		{
			// Hidden words are reported and never placed, so they cannot take part in clash
			// checks.
			if( word.m_hidden )
			{
				ret += "Word: " + word.GetWord() + " is hidden\n";
			}
			else
			{
				var start = word.m_startLocation;
				// Across words step along x and down words along y, one cell per letter.
				int dx = word.m_along ? 1 : 0;
				int dy = word.m_along ? 0 : 1;
				int x = start.m_x;
				int y = start.m_y;

				foreach( char letter in word.GetWord() )
				{
					// The first letter off the board reports the word once and stops placing it;
					// letters already placed stay on the grid.
					if( x < m_width && y < m_height && x >= 0 && y >= 0 )
					{
						var currentLetter = letter.ToString().ToLower()[0];

						// Letters are lowercased before comparing, so case alone is no clash; a
						// word that clashes on several cells is reported once per cell.
						if( grid[x, y].m_filled && grid[x, y].m_letter != currentLetter )
						{
							grid[x, y].m_clashDetected = true;

							ret += "Word: " + word.GetWord() + " clashing on overlaps\n";
						}

						grid[x, y].m_filled = true;
						grid[x, y].m_letter = currentLetter;
					}
					else
					{
						ret += "Word: " + word.GetWord() + " out of board\n";
						break;
					}

					x += dx;
					y += dy;
				}
			}
		}

		// Set to true once any word has any revealed letter, so the message at the end appears
		// only when no letter of any word is revealed.
		var allWordsShown = false;

		foreach( var word in m_words )
		{
			foreach( var show in word.m_shown )
			{
				allWordsShown |= show;
			}

			// The split description lists part lengths separated by commas; a part that does not
			// parse as a number adds nothing to the total.
			if( !string.IsNullOrEmpty( word.m_splitDescription ) )
			{
				var bits = word.m_splitDescription.Split( ",".ToCharArray() );

				int charsDescribed = 0;

				foreach( var bit in bits )
				{
					int i = 0;
					if( int.TryParse( bit, out i ) )
					{
						charsDescribed += i;
					}
				}

				// E.g. "icecream" with "3,5" sums to 8, the word's length, so "ice" and "cream"
				// are each looked up; any other total gives the mismatch message instead.
				if( charsDescribed == word.GetWord().Length )
				{
					charsDescribed = 0;

					foreach( var bit in bits )
					{
						int i = 0;
						if( int.TryParse( bit, out i ) )
						{
							var subWord = word.GetWord().Substring( charsDescribed, i );

							if( dictionary != null )
							{
								if( !dictionary.ContainsWord( subWord.ToLower() ) )
								{
									ret += "Word '" + subWord + "' (part of '" + word.GetWord() + "') not present in verification dictionary\n";
								}
							}

							charsDescribed += i;

							// Being present in this dictionary is what marks a part as spelled
							// differently in UK and US English.
							if( usUkDictionary != null && usUkDictionary.ContainsWord( subWord.ToLower() ) )
							{
								ret += "Word " + subWord.ToLower() + " is different in UK & US English\n";
							}
						}
					}
				}
				else
				{
					ret += "Word " + word.GetWord().ToLower() + " is marked as split, but the lengths don't add up\n";
				}
			}
			else
			{
				if( dictionary != null && !dictionary.ContainsWord( word.GetWord().ToLower() ) )
				{
					ret += "Word " + word.GetWord().ToLower() + " not present in verification dictionary\n";
				}

				if( usUkDictionary != null && usUkDictionary.ContainsWord( word.GetWord().ToLower() ) )
				{
					ret += "Word " + word.GetWord().ToLower() + " is different in UK & US English\n";
				}
			}
		}

		if( dictionary == null )
		{
			ret += "NO DICTIONARY FOR BOARD\n";
		}

		if( !allWordsShown )
		{
			ret += "No letters have been revealed\n";
		}

		// Resources.Load loads the asset at this path as a side effect of the check; null means
		// nothing was found.
		if( Resources.Load( m_imageReference ) == null )
		{
			ret += "Image not found in resources!\n";
		}

		return ret;
	}

	/// <summary>
	/// Counts filled cells of the laid-out grid, so a cell shared by two words counts once, and
	/// hidden words and off-board letters add nothing.
	/// </summary>
	public int GetNumLetters()
	{
		var grid = GetGridRepresentation();

		int ret = 0;

		foreach( var g in grid )
		{
			if( g.m_filled )
			{
				ret++;
			}
		}

		return ret;
	}

	/// <summary>
	/// Builds a new grid indexed [x, y] on each call; a null word list gives a grid of empty
	/// squares. Off-board letters are skipped but still advance letterIndex, unlike GetErrors,
	/// which stops at the first one.
	/// </summary>
	public GridSquare[,] GetGridRepresentation()
	{
		var grid = new GridSquare[m_width, m_height];

		for( int x = 0; x < m_width; x++ )
		{
			for( int y = 0; y < m_height; y++ )
			{
				grid[x, y] = new GridSquare();
			}
		}

		// Counts every word, hidden ones included, so the numbers stored in m_wordIndex match
		// positions in m_words.
		int wordNum = 0;

		if( m_words != null )
		{
			foreach( var word in m_words )
			{
				if( !word.m_hidden )
				{
					int letterIndex = 0;

					var start = word.m_startLocation;
					int dx = word.m_along ? 1 : 0;
					int dy = word.m_along ? 0 : 1;
					int x = start.m_x;
					int y = start.m_y;

					var hasComma = new bool[word.GetWord().Length];

					if( !string.IsNullOrEmpty( word.m_splitDescription ) )
					{
						var bits = word.m_splitDescription.Split( ",".ToCharArray() );

						int charsDescribed = 0;

						foreach( var bit in bits )
						{
							// int.TryParse sets i to 0 when it fails, so a non-numeric part adds
							// nothing to charsDescribed.
							int i = 1;
							int.TryParse( bit, out i );

							charsDescribed += i;

							if( charsDescribed > 0 && charsDescribed - 1 < hasComma.Length )
							{
								// Marks the last letter of each part, e.g. "3,4" marks indexes 2
								// and 6; an empty part before any letter marks nothing.
								hasComma[charsDescribed - 1] = true;
							}
						}
					}

					foreach( char letter in word.GetWord() )
					{
						if( x < m_width && y < m_height && x >= 0 && y >= 0 )
						{
							// Clashes ignore case; the word placed last still sets the square's
							// letter.
							if( grid[x, y].m_filled && char.ToLower( grid[x, y].m_letter ) != char.ToLower( letter ) )
							{
								grid[x, y].m_clashDetected = true;
							}

							grid[x, y].m_filled = true;
							grid[x, y].m_letter = letter;
							// m_letterIndex holds the position within the last word placed here,
							// while m_wordIndex collects every word that crosses this square.
							grid[x, y].m_letterIndex = letterIndex;
							grid[x, y].m_wordIndex.Add( wordNum );

							if( word.m_along )
							{
								// The last letter of a word never gets a comma, so "3,4" sets a
								// comma only after index 2.
								grid[x, y].m_hasCommaHorizontal = hasComma[letterIndex] && letterIndex != word.GetWord().Length - 1;
							}
							else
							{
								grid[x, y].m_hasCommaVertical = hasComma[letterIndex] && letterIndex != word.GetWord().Length - 1;
							}

							if( word.m_shown != null
							    && word.m_shown.Length > letterIndex )
							{
								// Revealed in any crossing word means revealed on the square; an
								// m_shown array shorter than the word covers only its first
								// letters.
								grid[x, y].m_isShown |= word.m_shown[letterIndex];
							}
						}

						x += dx;
						y += dy;
						letterIndex++;
					}
				}

				wordNum++;
			}
		}

		return grid;
	}

	public class GridSquare
	{
		public bool m_filled;
		public int m_letterIndex;
		public char m_letter;
		public bool m_isShown;
		public bool m_clashDetected;

		public bool m_hasCommaHorizontal;
		public bool m_hasCommaVertical;

		public List<int> m_wordIndex = new List<int>();
	}

	/// <summary>
	/// Renames namespaced elements and attributes to their local names and removes xmlns
	/// declarations, keeping xml: attributes, so that lookups by plain names such as
	/// "rectangular-puzzle" match. The element passed in is changed in place and returned.
	/// </summary>
	static XElement StripNamespaces( XElement rootElement )
	{
		foreach( XElement element in rootElement.DescendantsAndSelf() )
		{
			if( element.Name.Namespace != XNamespace.None )
			{
				element.Name = XNamespace.None.GetName( element.Name.LocalName );
			}
			bool hasNonEmptyAttribute = element.Attributes().Any( attribute => attribute.IsNamespaceDeclaration || ( attribute.Name.Namespace != XNamespace.None && attribute.Name.Namespace != XNamespace.Xml ) );
			if( hasNonEmptyAttribute )
			{
				// Replace the existing attributes with new ones that don't contain any namespace definitions
				IEnumerable<XAttribute> attributesWithoutNamespace = element.Attributes().Where( attribute => !attribute.IsNamespaceDeclaration ).Select( attribute =>
				                                                                                                                                         attribute.Name.Namespace != XNamespace.None && attribute.Name.Namespace != XNamespace.Xml ? new XAttribute( XNamespace.None.GetName( attribute.Name.LocalName ), attribute.Value ) : attribute );
				element.ReplaceAttributes( attributesWithoutNamespace );
			}
		}
		return rootElement;
	}

	/// <summary>
	/// Replaces the size, image path, language and word list from the XML; m_enableTutorial and
	/// m_keyboardModify are left as they were. XML coordinates start at 1 and are stored from 0,
	/// and wd supplies the random word given with each real word to SetWord.
	/// </summary>
	public void ImportFrom( string xmlString, string imageName, string languageCode, bool fillInLetters, int numToFillMin, int numToFillMax, float percentToFill, WordDictionary wd )
	{
		var doc = XElement.Parse( xmlString );
		StripNamespaces( doc );

		var crossword = doc.Element( "rectangular-puzzle" ).Element( "crossword" );
		var metadata = doc.Element( "rectangular-puzzle" ).Element( "metadata" );

		var grid = crossword.Element( "grid" );
		var width = grid.Attribute( "width" ).Value;
		var height = grid.Attribute( "height" ).Value;

		m_width = int.Parse( width );
		m_height = int.Parse( height );
		m_imageReference = imageName;

		if( !string.IsNullOrEmpty( languageCode ) )
		{
			m_languageIdentifier = languageCode;
		}
		else
		{
			m_languageIdentifier = "en";
		}

		// Holds the first character of each cell's solution; cells with no solution keep '\0'.
		char[,] grid_Cells = new char[m_width, m_height];

		foreach( var cell in grid.Elements( "cell" ) )
		{
			var xValString = cell.Attribute( "x" ).Value;
			var yValString = cell.Attribute( "y" ).Value;
			var xVal = int.Parse( xValString ) - 1;
			var yVal = int.Parse( yValString ) - 1;

			if( cell.Attribute( "solution" ) != null )
			{
				var solution = cell.Attribute( "solution" ).Value;
				grid_Cells[xVal, yVal] = solution[0];
			}
		}

		var newWords = new List<BoardTemplate.Word>();

		foreach( var word in crossword.Elements( "word" ) )
		{
			var newWord = new BoardTemplate.Word();

			var xValString = word.Attribute( "x" ).Value;
			var yValString = word.Attribute( "y" ).Value;

			int length = 0;

			// A range in x marks an across word: x="2-6" gives start x 1 and length 6 - 2 + 1 = 5;
			// otherwise y must hold the range.
			if( xValString.Contains( "-" ) )
			{
				var xVal = int.Parse( xValString.Split( "-".ToCharArray() )[0] ) - 1;
				length = int.Parse( xValString.Split( "-".ToCharArray() )[1] ) - int.Parse( xValString.Split( "-".ToCharArray() )[0] ) + 1;
				var yVal = int.Parse( yValString ) - 1;
				newWord.m_along = true;
				newWord.m_startLocation = new BoardTemplate.GridRef();
				newWord.m_startLocation.m_x = xVal;
				newWord.m_startLocation.m_y = yVal;
			}
			else
			{
				var xVal = int.Parse( xValString ) - 1;
				var yVal = int.Parse( yValString.Split( "-".ToCharArray() )[0] ) - 1;
				length = int.Parse( yValString.Split( "-".ToCharArray() )[1] ) - int.Parse( yValString.Split( "-".ToCharArray() )[0] ) + 1;
				newWord.m_along = false;
				newWord.m_startLocation = new BoardTemplate.GridRef();
				newWord.m_startLocation.m_x = xVal;
				newWord.m_startLocation.m_y = yVal;
			}

			if( word.Attribute( "solution" ) != null )
			{
				// Spaces are removed and the text lowercased before storing; the second argument
				// is a dictionary word of the same length when GetRandomWord finds one within its
				// tries.
				newWord.SetWord( word.Attribute( "solution" ).Value.Replace( " ", string.Empty ).ToLower(), wd.GetRandomWord( word.Attribute( "solution" ).Value.Replace( " ", string.Empty ).ToLower().Length ) );

				// Splitting the original solution on spaces gives the part lengths, e.g. "ICE
				// CREAM" gives "3,5".
				var bits = word.Attribute( "solution" ).Value.Split( " ".ToCharArray() );
				var bitsStr = new string[bits.Length];
				for( int i = 0; i < bits.Length; i++ )
				{
					bitsStr[i] = bits[i].Length.ToString();
				}

				newWord.m_splitDescription = string.Join( ",", bitsStr );
			}
			else
			{
				// With no solution on the word, its letters are read from the grid cells along its
				// direction for its length.
				var x = newWord.m_startLocation.m_x;
				var y = newWord.m_startLocation.m_y;

				string wordStr = string.Empty;

				for( int i = 0; i < length; i++ )
				{
					wordStr += grid_Cells[x, y];

					if( newWord.m_along )
					{
						x++;
					}
					else
					{
						y++;
					}
				}

				newWord.SetWord( wordStr.ToLower(), wd.GetRandomWord( wordStr.Length ) );
				newWord.m_splitDescription = string.Empty;
			}

			// Every letter starts hidden; only the fill step below reveals any.
			newWord.m_shown = new bool[newWord.GetWord().Length];
			newWords.Add( newWord );
		}


		if( fillInLetters )
		{
			// Set early because GetGridRepresentation reads m_words; it is set again at the end
			// either way.
			m_words = newWords;
			var gridSquares = GetGridRepresentation();
			var soloLetters = new List<BoardTemplate.GridSquare>();
			int letterCount = 0;
			foreach( var g in gridSquares )
			{
				if( g != null
				    && g.m_filled )
				{
					letterCount++;
					// Candidates are letters in exactly one word and not at the start of it, so
					// crossing letters and first letters are never revealed.
					if( g.m_wordIndex.Count == 1 && g.m_letterIndex != 0 )
					{
						soloLetters.Add( g );
					}
				}
			}

			// E.g. 40 letters at 18% gives round(7.2) = 7, inside the 4..10 clamp, so 7 letters;
			// when candidates run out, fewer are revealed.
			int numToFill = Mathf.RoundToInt( letterCount * ( percentToFill / 100.0f ) );

			numToFill = Mathf.Clamp( numToFill, numToFillMin, numToFillMax );

			for( int i = 0; i < numToFill; i++ )
			{
				if( soloLetters.Count > 0 )
				{
					int index = UnityEngine.Random.Range( 0, soloLetters.Count );

					// With one word on the square, m_wordIndex[0] is that word's position in
					// newWords, since imported words are never hidden.
					var wordIndex = soloLetters[index].m_wordIndex[0];
					var letterIndex = soloLetters[index].m_letterIndex;

					newWords[wordIndex].m_shown[letterIndex] = true;

					// Removing the pick means no cell is revealed twice.
					soloLetters.RemoveAt( index );
				}
			}
		}

		m_words = newWords;
	}

	/// <summary>
	/// A cell position counted from 0, x across and y down.
	/// </summary>
	[Serializable]
	[JsonObject( MemberSerialization.OptIn )]
	public class GridRef
	{
		[SerializeField]
		[JsonProperty]
		public int m_x;

		[JsonProperty]
		[SerializeField]
		public int m_y;
	}

	[Serializable]
	[JsonObject( MemberSerialization.OptIn )]
	public class Word
	{
		[JsonProperty]
		[SerializeField]
		public GridRef m_startLocation;

		[SerializeField]
		[JsonProperty]
		public bool m_along;

		/// <summary>
		/// Holds the second argument passed to SetWord; GetWord returns it only when m_extraData is
		/// empty.
		/// </summary>
		[SerializeField]
		string m_word;

		[JsonProperty]
		[SerializeField]
		public bool[] m_shown;

		[SerializeField]
		[JsonProperty]
		public bool m_hidden = false;

		[SerializeField]
		[JsonProperty]
		public int m_keyboardModify;

		[SerializeField]
		[JsonProperty]
		public string m_splitDescription;

		/// <summary>
		/// Serialized by Unity but not into JSON; holds the word's letters shifted by nimProd12.
		/// </summary>
		[SerializeField]
		public string m_extraData;

		/// <summary>
		/// Puts the decoded word into JSON through GetWord, since the stored fields that hold it
		/// are not JSON members.
		/// </summary>
		[JsonProperty]
		public string WordText
		{
			get
			{
				return GetWord();
			}
		}

		/// <summary>
		/// Seeds System.Random with the sum of the character codes of the board's save identifier
		/// and the given word, so the same board and word always yield the same letters, as do
		/// words that are anagrams of each other. Each letter comes from the biased pick in the
		/// game's letter settings.
		/// </summary>
		public string GetExtraLetters( BoardTemplate bt, int numToGenerate, string word )
		{
			var str = string.Empty;

			int hashcode = 0;

			foreach( char c in bt.GetSaveDataIdentifier() )
			{
				hashcode += c;
			}

			foreach( char c in word )
			{
				hashcode += c;
			}

			var rand = new System.Random( hashcode );

			for( int i = 0; i < numToGenerate; i++ )
			{
				var letter = Singleton<GameData>.Instance.GetLetterSettings().GetRandomLetterBiased( rand );
				str += letter;
			}

			return str;
		}

		/// <summary>
		/// Offsets added by SetWord and taken away by GetWord, by character position, repeating
		/// every nine characters.
		/// </summary>
		private static readonly int[] nimProd12 = new int[] { 12, 4, 8, 13, 1, 9, 5, 6, 10 };

		/// <summary>
		/// Adds the offset for each position to the word's characters and stores the result in
		/// m_extraData; it also clears the cached text so the next GetWord decodes again.
		/// </summary>
		public void SetWord( string word, string rand )
		{
			m_word = rand;
			m_cachedWord = null;
			m_extraData = string.Empty;

			int i = 0;
			foreach( var c in word )
			{
				m_extraData += System.Convert.ToChar( c + nimProd12[i % nimProd12.Length] );
				i++;
			}
		}

		string m_cachedWord = null;

		public string GetWord()
		{
			// An empty decoded word is never cached, so it is rebuilt on every call.
			if( !string.IsNullOrEmpty( m_cachedWord ) )
			{
				return m_cachedWord;
			}

			// Without m_extraData the plain m_word is returned, and a null one becomes empty.
			if( string.IsNullOrEmpty( m_extraData ) )
			{
				if( m_word == null )
				{
					m_word = string.Empty;
				}

				m_cachedWord = m_word;

				return m_cachedWord;
			}

			m_cachedWord = string.Empty;

			int i = 0;

			foreach( var c in m_extraData )
			{
				m_cachedWord += System.Convert.ToChar( c - nimProd12[i % nimProd12.Length] );
				i++;
			}

			return m_cachedWord;
		}
	}
}
