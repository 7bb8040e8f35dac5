/*
 * Builds an on-screen letter keyboard for the word selected on a LoadedBoard, taking key objects
 * from the PoolManager and returning them when rebuilt or hidden. SetUp must run before
 * PressLetter, because presses are forwarded to the board stored there. The board in turn calls
 * ExternalTypeLetter and ReactivateLetter to keep key states in step with the tiles it fills or
 * clears. Two child hierarchies switch between the keyboard view and an idle view, and both are
 * hidden when the current level is already complete.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ZalviZo;

public class InputKeyboard : MonoBehaviour 
{
	[SerializeField] private GameObject m_letterPrefab;
	[SerializeField] private Transform m_letterHierarchy;
	[SerializeField] private GameObject m_activeHieararchy;
	[SerializeField] FixedLayout m_fixedLayout;
	[SerializeField] tk2dTextMesh m_descriptionText;
	[NamedText][SerializeField] string m_singleWord;
	[SerializeField][NamedText] string m_multipleWords;
	[SerializeField] GameObject m_inactiveHierarchy;

	/// <summary>
	/// Keys currently taken from the pool. Each entry is returned to the pool before the list is
	/// cleared.
	/// </summary>
	List<InputLetter> m_createdLetters = new List<InputLetter>();
	/// <summary>
	/// Board that receives key presses. It is set by SetUp, and PressLetter relies on it.
	/// </summary>
	LoadedBoard m_loadedBoard;
	int m_cost;
	
	void Awake()
	{
		m_activeHieararchy.SetActive(false);
		m_inactiveHierarchy.SetActive(true);
	}
	
	/// <summary>
	/// Reads the save record for the group and template selected in GameState. A complete level
	/// hides both views; anything else, including a missing record, shows the idle view.
	/// </summary>
	void OnEnable()
	{
		BoardTemplateProgress progress = Singleton<SaveDataManager>.Instance.GetSaveDataModel().GetLevelProgress(Singleton<GameState>.Instance.GetCurrentlySelectedBoardGroup(), Singleton<GameState>.Instance.GetCurrentlySelectedBoardTemplate());
		if(progress != null && progress.IsComplete(Singleton<GameState>.Instance.GetCurrentlySelectedBoardTemplate()))
		{
			m_activeHieararchy.SetActive(false);
			m_inactiveHierarchy.SetActive(false);
		}
		else
		{
			m_activeHieararchy.SetActive(false);
			m_inactiveHierarchy.SetActive(true);
		}
	}

	/// <summary>
	/// lettersActive become pressable keys and lettersInactive are shown deactivated. Both sets are
	/// merged, shuffled and laid out with a column count of half the key count, rounded up.
	/// </summary>
	public void SetUp(string lettersActive, string lettersInactive, LoadedBoard forBoard, BoardTemplate.Word forWord)
	{
		if (!m_activeHieararchy.activeInHierarchy) m_activeHieararchy.CustomActivate(true);
		if (m_inactiveHierarchy.activeInHierarchy) m_inactiveHierarchy.CustomActivate(false);

		m_loadedBoard = forBoard;
		// Previous keys go back to the pool first, so repeated SetUp calls do not leave stray
		// objects behind.
		foreach(InputLetter letter in m_createdLetters)
			Singleton<PoolManager>.Instance.ReturnToPool(letter.gameObject);
		
		m_createdLetters.Clear();
		
		List<ToBuild> lettersToCreate = new List<ToBuild>();
		foreach(char c in lettersActive)
		{
			ToBuild tb = new ToBuild();
			tb.m_character = c;
			tb.m_isActive = true;
			lettersToCreate.Add(tb);
		}

		foreach(char c in lettersInactive)
		{
			ToBuild tb = new ToBuild();
			tb.m_character = c;
			tb.m_isActive = false;
			lettersToCreate.Add(tb);
		}
		
		// Without a split description, the single-word text receives 1 and the word length as
		// arguments. Otherwise the multi-word text receives the comma-separated part count and the
		// raw description; for example, "3,4" gives 2 words.
		if(string.IsNullOrEmpty(forWord.m_splitDescription))
		{
			m_descriptionText.text = string.Format(Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_singleWord), 1, forWord.GetWord().Length);
		}
		else
		{
			string [] parts = forWord.m_splitDescription.Split(",".ToCharArray());
			int numWords = parts.Length;
			m_descriptionText.text = string.Format(Singleton<LanguageProvider>.Instance.GetNamedTextImmediate(m_multipleWords), numWords, forWord.m_splitDescription);
		}

		// Shuffles the keys by a random key drawn once for each, so the order is consistent.
		lettersToCreate = lettersToCreate.OrderBy(tb => Random.Range(0, int.MaxValue)).ToList();

		foreach(ToBuild tb in lettersToCreate)
		{ 
			GameObject gInstance = Singleton<PoolManager>.Instance.GetFromPool(m_letterPrefab);
			gInstance.transform.parent = m_letterHierarchy;
			// Setting transform.parent keeps world scale, which changes localScale, so localScale
			// is reset to one afterwards.
			gInstance.transform.localScale = Vector3.one;
			InputLetter inputLetter = gInstance.GetComponent<InputLetter>();
			m_createdLetters.Add(inputLetter);
			inputLetter.SetUp(tb.m_character, this);
			// Applied after SetUp so the key shows whether its letter is still free to press.
			inputLetter.Activate(tb.m_isActive);
		}

		// For example, 5 active plus 2 inactive letters give 7 keys and CeilToInt(7 / 2) = 4
		// columns.
		m_fixedLayout.SetNumberOfColumns(Mathf.CeilToInt((float)lettersToCreate.Count/2f));
		m_fixedLayout.RepositionChildren();
	}
	
	/// <summary>
	/// Returns every key to the pool and switches back to the idle view. The list is cleared last,
	/// after the return loop has used it.
	/// </summary>
	public void Hide()
	{
		foreach(InputLetter letter in m_createdLetters)
			Singleton<PoolManager>.Instance.ReturnToPool(letter.gameObject);

		if (m_activeHieararchy.activeInHierarchy) m_activeHieararchy.CustomActivate(false);
		if (!m_inactiveHierarchy.activeInHierarchy) m_inactiveHierarchy.CustomActivate(true);
		m_createdLetters.Clear();
	}

	/// <summary>
	/// The key is deactivated and the sound plays only when the board placed the letter in an
	/// unfilled tile. The layout is refreshed either way.
	/// </summary>
	public void PressLetter(InputLetter letter)
	{
		if(m_loadedBoard.InputLetter(letter.GetCharacter()))
		{
			WingroveAudio.WingroveRoot.Instance.PostEvent("LetterInput");
			letter.Activate(false);
		}

		m_fixedLayout.RepositionChildren();
	}

	/// <summary>
	/// Deactivates only the first active key with this character, so duplicate letters are used up
	/// one at a time. No sound is played.
	/// </summary>
	public void ExternalTypeLetter(char letter)
	{
		foreach(InputLetter inputLetter in m_createdLetters)
		{
			if(inputLetter.GetCharacter() == letter && inputLetter.IsActivated())
			{
				inputLetter.Activate(false);
				break;
			}
		}

		m_fixedLayout.RepositionChildren();
	}

	/// <summary>
	/// Reactivates the first inactive key with this character. If there is none, nothing changes
	/// and no sound plays.
	/// </summary>
	public void ReactivateLetter(char letter)
	{
		foreach(InputLetter inputLetter in m_createdLetters)
		{
			if(inputLetter.GetCharacter() == letter && !inputLetter.IsActivated())
			{
				WingroveAudio.WingroveRoot.Instance.PostEvent("LetterRemove");
				inputLetter.Activate(true);
				break;
			}
		}

		m_fixedLayout.RepositionChildren();
	}

	/// <summary>
	/// Pairs a character with its starting active state until the shuffled list is turned into
	/// keys.
	/// </summary>
	private class ToBuild
	{
		public char m_character;
		public bool m_isActive;
	}
}
