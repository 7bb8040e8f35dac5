/*
 * Builds and runs one playable crossword board from a BoardTemplate. LoadFromTemplate takes pooled
 * tiles, lays them out within a unit square, hides a seeded random set of shown letters and
 * restores saved progress. PressTile selects and highlights words and sets up the shared keyboard.
 * InputLetter and UseHint fill the selected word's tiles, lock the word once correct, save
 * progress and report level completion when every tile holds its right letter. Unload returns the
 * tiles and the texture before destroying the object.
 */
using UnityEngine;
using System.Collections.Generic;
using ZalviZo;
using System;

public class LoadedBoard : MonoBehaviour 
{
	[SerializeField] GameObject m_tilePrefab;
	[SerializeField] float m_tileOriginalSize;
	[SerializeField] Transform m_rootNode;
	[SerializeField] Renderer m_renderer;
	[SerializeField] float m_completeBetweenLettersDelay;
	[SerializeField] GameObject m_boardRoot;

	BoardGroup m_group;
	BoardTemplate m_loadedTemplate;
	List<GameObject> m_tiles = new List<GameObject>();
	/// <summary>
	/// Indexed [x, y] as column then row. Squares without a filled template cell stay null, so
	/// loops over the whole grid skip nulls.
	/// </summary>
	BoardTile[,] m_gridTiles;
	ResourcesTextureCache.LoadedTextureAsset m_loadedTexture;
	/// <summary>
	/// Completion state read at load, before saved squares are restored.
	/// </summary>
	bool m_hasCompletedBefore;
	BoardTemplateProgress m_boardTemplateProgress;
	/// <summary>
	/// Word currently taking input. Null means no word is selected and the keyboard is hidden.
	/// </summary>
	BoardTemplate.Word m_selectedWord;

	/// <summary>
	/// Hides up to numToRemove shown squares, picked with a System.Random seeded by seed, so the
	/// same seed hides the same squares on each load. Each pick is removed from the candidate list,
	/// so no square is hidden twice; a count larger than the candidate list simply hides them all.
	/// </summary>
	void RemoveFromGrid(BoardTemplate.GridSquare[,] grids, int numToRemove, int seed)
	{
		System.Random rand = new System.Random(seed);

		List<BoardTemplate.GridSquare> shown = new List<BoardTemplate.GridSquare>();
		foreach(BoardTemplate.GridSquare g in grids)
		{
			if(g.m_isShown)
				shown.Add(g);
		}

		for(int i = 0; i < numToRemove; ++i)
		{
			if(shown.Count > 0)
			{
				int index = rand.Next() % shown.Count;
				shown[index].m_isShown = false;
				shown.RemoveAt(index);
			}
		}
	}

	public void LoadFromTemplate(BoardGroup group, BoardTemplate template, BoardTemplateProgress boardTemplateProgress)
	{
		m_boardRoot.CustomActivate(true);
		
		m_group = group;
		m_loadedTemplate = template;
		m_boardTemplateProgress = boardTemplateProgress;
		m_loadedTexture = Singleton<ResourcesTextureCache>.Instance.LoadTexture(template.m_imageReference);
		RendererUtils.SafeSwitchTexture(m_renderer, m_loadedTexture.m_texture);

		m_gridTiles = new BoardTile[template.m_width, template.m_height];

		// The larger grid dimension spans one unit. For example, a 5 by 4 template gives tileSize
		// 0.2, and with m_tileOriginalSize 0.5 each tile is scaled by 0.4.
		float tileSize = 1f/Mathf.Max(template.m_width, template.m_height);
		float ratio = tileSize/m_tileOriginalSize;
		
		ColorGroup toUse = group.GetColorGroup();
		if(toUse == null)
			toUse = Singleton<BoardManager>.Instance.GetDefaultColorGroup();
				
		BoardTemplate.GridSquare[,] grid = m_loadedTemplate.GetGridRepresentation();

		// Runs only on a zero seed and outside the OSX and Windows editors. It sets the seed to 1,
		// so later loads skip this block and reuse the stored count with that seed.
		if(boardTemplateProgress.LetterRemoveSeed == 0 && Application.platform != RuntimePlatform.OSXEditor && Application.platform !=  RuntimePlatform.WindowsEditor)
		{
			boardTemplateProgress.LetterRemoveSeed = 1;

			int? numLettersToRemove = Singleton<AppConfiguration>.Instance.GetConfigurationInteger("NUM_LETTERS_REMOVE");
			int? minNumLetters = Singleton<AppConfiguration>.Instance.GetConfigurationInteger("NUM_LETTERS_MIN");
			int min = minNumLetters != null ? minNumLetters.Value : 0;
			int max = numLettersToRemove != null ? numLettersToRemove.Value : 0;

			int filledSquares = 0;
			foreach(BoardTemplate.GridSquare gs in grid)
			{
				if(gs.m_filled && gs.m_isShown)
					filledSquares++;
			}

			// Removes at most NUM_LETTERS_REMOVE letters while keeping at least NUM_LETTERS_MIN
			// shown. For example, 20 shown squares with max 6 and min 16 give Max(14, 16) = 16, so
			// 4 are removed; with min 10, 6 are removed. A missing setting counts as 0, which
			// removes nothing.
			int clamped = Mathf.Max(filledSquares - max, min);
			int removeCount = filledSquares - clamped;

			boardTemplateProgress.NumLettersToRemove = removeCount;
		}


		Debug.Log("Removing " + boardTemplateProgress.NumLettersToRemove + " shown letters from the board...");
		// Applied on every load with the stored count and seed, so the same letters are hidden
		// again after a reload.
		RemoveFromGrid(grid, boardTemplateProgress.NumLettersToRemove, boardTemplateProgress.LetterRemoveSeed);

		for(int i = 0; i < template.m_width; ++i)
		{
			for(int j = 0; j < template.m_height; ++j)
			{
				// Only filled squares get a tile; every other slot of m_gridTiles stays null.
				if(grid[i, j].m_filled)
				{
					GameObject gInstance = Singleton<PoolManager>.Instance.GetFromPool(m_tilePrefab);
					m_tiles.Add(gInstance);
					Transform tInstance = gInstance.GetComponent<Transform>();
					tInstance.parent = m_rootNode;
					// Centres the grid on the root and puts row 0 at the top. For example, tile
					// (0,0) of a 5 by 4 grid with tileSize 0.2 sits at (-0.4, 0.3).
					tInstance.localPosition = new Vector3(tileSize * ((-0.5f * (template.m_width - 1)) + i), tileSize * ((0.5f * (template.m_height - 1)) - j), 0f);
					tInstance.localScale = Vector3.one * ratio;
					BoardTile tile = gInstance.GetComponentInChildren<BoardTile>();
					BoardTemplate.GridRef gr = new BoardTemplate.GridRef();
					gr.m_x = i;
					gr.m_y = j;
					tile.Initialise(grid[i, j], this, gr);
					m_gridTiles[i,j] = tile;
				}
			}
		}
		
		if(boardTemplateProgress != null)
		{
			m_hasCompletedBefore = boardTemplateProgress.IsComplete(m_loadedTemplate);
			// Saved squares are restored only when the record matches this template. Otherwise
			// they are cleared and the current checksum is stored, so old coordinates are not
			// applied to a changed layout.
			if(boardTemplateProgress.MatchesTemplate(template))
			{
				foreach(BoardTemplateProgress.CompletedSquare cs in boardTemplateProgress.CompletedSquares)
				{
					BoardTile tile = m_gridTiles[cs.m_x, cs.m_y];
					if(tile != null)
					{
						tile.Fill(tile.GetLetter());
						
						// Squares saved without a lock type are locked as starting letters.
						if(cs.m_lockType != BoardTile.LockType.None)
						{
							tile.Lock(cs.m_lockType);
							if(cs.m_lockType == BoardTile.LockType.WordComplete || cs.m_lockType == BoardTile.LockType.WordCompleteHint)
							{
								tile.LockComplete(0.01f, true);	// Let the word be completed immediately
							}
						}
						else
						{
							tile.Lock(BoardTile.LockType.StartingLetter);
						}
					}
				}
			}
			else
			{
				boardTemplateProgress.CompletedSquares.Clear();
				if(m_hasCompletedBefore)
				{
					// If the image has changed then we won't have set this specifically
					// But if we had previously done this board, we must have completed it
					// so update this just to make sure we get unlocks etc
					Complete(false);
				}
				
				boardTemplateProgress.BoardChecksum = m_loadedTemplate.GetChecksum();
			}
		}
	}

	public BoardTemplate GetLoadedTemplate()
	{
		return m_loadedTemplate;
	}

	public bool HasSelectedWord()
	{
		return m_selectedWord != null;
	}

	/// <summary>
	/// Fills every existing tile from its hint. Only with moveOn does it report level completion to
	/// GameState; the load path passes false.
	/// </summary>
	public void Complete(bool moveOn)
	{
		for(int i = 0; i < m_loadedTemplate.m_width; ++i)
		{
			for(int j = 0; j < m_loadedTemplate.m_height; ++j)
			{
				if(m_gridTiles[i,j] != null)
						m_gridTiles[i,j].FillFromHint();
			}
		}
		
		if(moveOn)
			Singleton<GameState>.Instance.OnLevelComplete();
	}

	/// <summary>
	/// Ignored once the level is complete. Tapping a typed, unlocked tile of the selected word
	/// clears that letter, returns it to the keyboard and keeps the selection.
	/// </summary>
	public void PressTile(BoardTile fromTile)
	{
		if(!m_boardTemplateProgress.IsComplete(m_loadedTemplate))
		{
			BoardTemplate.GridRef gr = fromTile.GetGridReference();
			BoardTemplate.GridSquare gs = fromTile.GetSquareInfo();
			List<BoardTemplate.Word> words = m_loadedTemplate.GetWords();

			// Remember the currently selected one, as we'll be changing it potentially here
			BoardTemplate.Word originalWord = m_selectedWord;
			
			bool canHighlight = true;

			// If the user clicked an already filled tile, we need to handle this different if it's the currently selected
			// word vs if it's just another word
			if(fromTile.GetState() == BoardTile.BoardTileState.FilledNormal)
			{
				foreach(int index in gs.m_wordIndex)
				{
					// If the user has tapped a tile that belongs to the currently selected word, FIRSTLY
					// undo any letters typed by that word, SECONDLY don't change the selected word
					if(m_selectedWord == words[index])
					{
						canHighlight = false;
						char letter = fromTile.GetFilledLetter();
						fromTile.UnFill();
						Singleton<BoardManager>.Instance.GetKeyboard().ReactivateLetter(letter);
						break;
					}
				}
				
				// Don't let a user unselect a word with this method, they should submit the solution for that
				if(!canHighlight)
				{
					HighlightWord(m_selectedWord, true);
				}
			}
			
			// Find the NEW selected word, which starts on this tile, if there is one..
			if(canHighlight)
			{
				// Each unsolved word through the tile, other than the original, is assigned in
				// turn and reported to TapWord. The loop stops at a word that starts on this tile;
				// otherwise the last such word stays selected.
				foreach(int index in gs.m_wordIndex)
				{
					if(originalWord != words[index] && !IsWordCorrect(words[index]))
					{
						m_selectedWord = words[index];
						m_boardTemplateProgress.TapWord(index);
						if(words[index].m_startLocation.m_x == gr.m_x && words[index].m_startLocation.m_y == gr.m_y)
						{
							// This word starts on the tile pressed, break
							break;
						}
					}
				}
				
				// If the original is the same as the new selected word, just unhighlight it by having no selected word
				if(originalWord == m_selectedWord)
				{
					// Reached when no other unsolved word crosses the tapped tile, so tapping
					// toggles the selection off.
					m_selectedWord = null;
				}
				
				// The old word is unhighlighted before the new one is highlighted, so shared tiles
				// end up highlighted. Unhighlighting also clears the old word's typed, unlocked
				// letters.
				if(null != originalWord)
					HighlightWord(originalWord, false);
				
				if(m_selectedWord != null)
				{
					SetUpKeyboardForWord(m_selectedWord);
					WingroveAudio.WingroveRoot.Instance.PostEvent("SelectWord");
					HighlightWord(m_selectedWord, true);
				}
				else
					Singleton<BoardManager>.Instance.GetKeyboard().Hide();
			}
		}
	}

	/// <summary>
	/// Splits the word's letters into keys for unlocked tiles and keys for locked tiles, then pads
	/// the typeable set with extra letters up to the configured key count. For example, a 5-letter
	/// word with a setting of 8 and modifiers +1 and 0 asks GetExtraLetters for 4 more.
	/// </summary>
	private void SetUpKeyboardForWord(BoardTemplate.Word word)
	{
		string allLetters = string.Empty;
		string unlockedLetters = string.Empty;
		string lockedLetters = string.Empty;

		ForEachLetterInWord(word, delegate(BoardTile tile, int index)
		{
			string c = m_selectedWord.GetWord()[index].ToString().ToUpper();
			allLetters += c;
			
			// Every unlocked tile contributes a pressable key, whether or not it is filled.
			if(tile.GetState() !=BoardTile.BoardTileState.FilledLocked)
				unlockedLetters += c;
			else
				lockedLetters += c;

			return true;
		});
		
		int numLetters = Singleton<GameData>.Instance.GetLetterSettings().GetNumberOfLetters(word.GetWord().Length);
		numLetters += word.m_keyboardModify;
		numLetters += m_loadedTemplate.m_keyboardModify;
		string extraLetters = m_selectedWord.GetExtraLetters(m_loadedTemplate, numLetters - allLetters.Length, m_selectedWord.GetWord());
		unlockedLetters += extraLetters;

		Singleton<BoardManager>.Instance.GetKeyboard().SetUp(unlockedLetters, lockedLetters, this, word);
	}

	/// <summary>
	/// When highlighting, only the first unfilled tile is marked as next to enter. Unhighlighting
	/// clears that mark on every tile.
	/// </summary>
	private void HighlightWord(BoardTemplate.Word word, bool highlight)
	{
		bool firstLetter = true;

		ForEachLetterInWord(word, delegate(BoardTile tile)
		{
			// The first letter has to be white, the rest have to be filled
			if(tile.GetState() == BoardTile.BoardTileState.Unfilled)
			{
				tile.SetIsNextToBeEntered(highlight && firstLetter);
				firstLetter = false;
			}
			else
				tile.SetIsNextToBeEntered(false);

			tile.Highlight(highlight, word.m_along);
			
			// If we've got a bogus word, don't show the letters but make it clearer they're wrong by showing the ? again
			if(!highlight && tile.GetState() == BoardTile.BoardTileState.FilledNormal)
			{
				tile.UnFill();
			}
			return true;
		});
	}

	/// <summary>
	/// Walks the word from its start, stepping x when m_along is set and y otherwise, and passes
	/// each tile with its letter index. Returning false stops the walk. For example, a three-letter
	/// word along from (2,1) visits (2,1), (3,1) and (4,1).
	/// </summary>
	public void ForEachLetterInWord(BoardTemplate.Word word, Func<BoardTile, int, bool> action)
	{
		BoardTemplate.GridRef gr = word.m_startLocation;
		int x = gr.m_x;
		int y = gr.m_y;
		
		for(int i = 0; i < word.GetWord().Length; ++i)
		{
			BoardTile tile = m_gridTiles[x, y];
			bool keepGoing = action.Invoke(tile, i);
			
			if(!keepGoing)
				break;
			
			if(word.m_along)
			{
				x++;
			}
			else
			{
				y++;
			}
		}
	}

	/// <summary>
	/// Same walk without the letter index, for callbacks that only need the tile.
	/// </summary>
	public void ForEachLetterInWord(BoardTemplate.Word word, Func<BoardTile, bool> action)
	{
		BoardTemplate.GridRef gr = word.m_startLocation;
		int x = gr.m_x;
		int y = gr.m_y;
		
		for(int i = 0; i < word.GetWord().Length; ++i)
		{
			BoardTile tile = m_gridTiles[x, y];
			bool keepGoing = action.Invoke(tile);

			if(!keepGoing)
				break;

			if(word.m_along)
			{
				x++;
			}
			else
			{
				y++;
			}
		}
	}

	/// <summary>
	/// Any unfilled tile or mismatched letter makes the result false. The callback always returns
	/// true, so every tile is visited.
	/// </summary>
	public bool IsWordCorrect(BoardTemplate.Word word)
	{
		bool allCorrect = true;

		ForEachLetterInWord(word, delegate(BoardTile tile)
		{
			if(tile.GetState() != BoardTile.BoardTileState.Unfilled)
			{
				if(tile.GetFilledLetter() != tile.GetLetter())
				{
					allCorrect = false;
				}
			}
			else
			{
				allCorrect = false;
			}

			return true;
		});

		return allCorrect;
	}

	/// <summary>
	/// Puts the letter in the first unfilled tile of the selected word and returns whether such a
	/// tile was found; the keyboard uses this to decide whether to deactivate the key. With no
	/// selected word, nothing is filled, but progress is still saved and completion checked.
	/// </summary>
	public bool InputLetter(char letter)
	{
		bool filled = false;
		if(m_selectedWord != null)
		{
			ForEachLetterInWord(m_selectedWord, delegate(BoardTile tile)
			{
				if(tile.GetState() == BoardTile.BoardTileState.Unfilled)
				{
					filled = true;
					tile.Fill(letter);
					return false;
				}

				return true;
			});

			bool correct = IsWordCorrect(m_selectedWord);
			if(correct)
			{
				
				float delay = 0f;
				// Each tile's lock starts one step after the previous one. For example, with a 0.1
				// step, a four-letter word locks at 0.1, 0.2, 0.3 and 0.4.
				ForEachLetterInWord(m_selectedWord, delegate(BoardTile tile)
				{
					delay += m_completeBetweenLettersDelay;
					tile.LockComplete(delay);
					return true;
				});

				HighlightWord(m_selectedWord, false);
				m_selectedWord = null;
				WingroveAudio.WingroveRoot.Instance.PostEvent("WordComplete");
				Singleton<BoardManager>.Instance.GetKeyboard().Hide();
			}
			else
			{
				HighlightWord(m_selectedWord, true);
			}
		}

		// Always save, so that if the user unselects and comes back in then set stuff will still be there
		SaveLevelProgress(false, 0);

		if(AllSolutionsCorrect())
		{
			Singleton<GameState>.Instance.OnLevelComplete();
		}

		return filled;
	}

	/// <summary>
	/// Does nothing once the record counts the template as complete, so a finished level's save is
	/// not overwritten. Otherwise it writes the current tile states through the save model and
	/// queues a save.
	/// </summary>
	public void SaveLevelProgress(bool andCompleteLevel, int timeIncrease)
	{
		if(!m_boardTemplateProgress.IsComplete(m_loadedTemplate))
		{
			SaveDataModel model = Singleton<SaveDataManager>.Instance.GetSaveDataModel();
			model.UpdateLevelProgress(m_group, m_loadedTemplate, m_gridTiles, andCompleteLevel, timeIncrease);
			
			Singleton<SaveDataManager>.Instance.QueueSave();
		}
	}
	
	/// <summary>
	/// Compares both the group and the template with ==.
	/// </summary>
	public bool Matches(BoardGroup group, BoardTemplate template)
	{
		return group == m_group && m_loadedTemplate == template;
	}

	/// <summary>
	/// The tiles go back to the pool before the board is destroyed, so they outlive it.
	/// </summary>
	public void Unload()
	{
		// When the pool singleton is gone, the tiles are not returned, but the list is still
		// cleared.
		if(Singleton<PoolManager>.Instance != null)
		{
			foreach(GameObject o in m_tiles)
				Singleton<PoolManager>.Instance.ReturnToPool(o);
		}

		m_tiles.Clear();
		// Releases the texture loaded in LoadFromTemplate.
		Singleton<ResourcesTextureCache>.Instance.UnloadTexture(m_loadedTexture);

		GameObject.Destroy(gameObject);
	}

	private float DoTargetUpdate(float src, float targ, float dur)
	{
		if(targ > src)
		{
			src += Time.deltaTime/dur;
			if(src > targ)
				src = targ;
		}

		if(targ < src)
		{
			src -= Time.deltaTime/dur;
			if(src < targ)
				src = targ;
		}

		return src;
	}

	/// <summary>
	/// Checks every tile on the grid, not just completed words; any unfilled or wrong tile makes
	/// the result false.
	/// </summary>
	public bool AllSolutionsCorrect()
	{
		bool allCorrect = true;
		for(int i = 0; i < m_loadedTemplate.m_width; ++i)
		{
			for(int j = 0; j < m_loadedTemplate.m_height; ++j)
			{
				if(m_gridTiles[i,j] != null)
				{
					if(m_gridTiles[i,j].GetState() == BoardTile.BoardTileState.Unfilled)
					{
						allCorrect = false;
					}
					else if(m_gridTiles[i,j].GetLetter() != m_gridTiles[i,j].GetFilledLetter())
					{
						allCorrect = false;
					}
				}
			}
		}

		return allCorrect;
	}

	/// <summary>
	/// Fixes the first tile of the selected word that is empty or wrong, then stops. Returns false
	/// when no word is selected or every tile already holds its right letter.
	/// </summary>
	public bool UseHint()
	{
		bool usedHint = false;
		if(m_selectedWord != null)
		{
			ForEachLetterInWord(m_selectedWord, delegate(BoardTile tile)
			{
				if(tile.GetState() == BoardTile.BoardTileState.Unfilled)
				{
					tile.FillFromHint();
					Singleton<BoardManager>.Instance.GetKeyboard().ExternalTypeLetter(tile.GetLetter());
					usedHint = true;
					return false;
				}
				else
				{
					if(tile.GetLetter() != tile.GetFilledLetter())
					{
						// A wrong letter is given back to the keyboard before the correct one is
						// taken from it, keeping the key states in step with the tiles.
						char oldLetter = tile.GetFilledLetter();
						tile.UnFill();
						Singleton<BoardManager>.Instance.GetKeyboard().ReactivateLetter(oldLetter);
						Singleton<BoardManager>.Instance.GetKeyboard().ExternalTypeLetter(tile.GetLetter());
						tile.FillFromHint();
						usedHint = true;
						return false;
					}
				}

				return true;
			});

			bool correct = IsWordCorrect(m_selectedWord);
			if(correct)
			{
				
				// Same staggered lock as in InputLetter, but without the word-complete sound.
				float delay = 0f;
				ForEachLetterInWord(m_selectedWord, delegate(BoardTile tile)
				{
					delay += m_completeBetweenLettersDelay;
					tile.LockComplete(delay);
					return true;
				});

				HighlightWord(m_selectedWord, false);
				m_selectedWord = null;
				Singleton<BoardManager>.Instance.GetKeyboard().Hide();
			}
			else
			{
				HighlightWord(m_selectedWord, true);
			}
		}

		// Always save, so that if the user unselects and comes back in then set stuff will still be there
		SaveLevelProgress(false, 0);

		if(AllSolutionsCorrect())
		{
			Singleton<GameState>.Instance.OnLevelComplete();
		}

		return usedHint;
	}

	/// <summary>
	/// Only deactivates the board root; the tiles and texture stay loaded until Unload.
	/// </summary>
	public void HideBoard()
	{
		m_boardRoot.CustomActivate(false);
	}
}
