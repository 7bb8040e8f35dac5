/*
 * One grid cell of a board. Initialise binds it to a template square, a board and a grid
 * reference, and clicks are forwarded to the board's PressTile. Fill, FillFromHint, UnFill, Lock
 * and LockComplete move it between unfilled, filled and locked states. Every change goes through
 * ToState, which records state and lock type, picks one of four background objects from the state
 * and highlight flag, then updates the comma. Update swaps between small and big fonts as the
 * tile's world scale crosses a threshold.
 */
using UnityEngine;

public class BoardTile : MonoBehaviour {
	
	/// <summary>
	/// FilledLocked covers starting letters, hints and completed words; LockType records which of
	/// these applies.
	/// </summary>
	public enum BoardTileState {
		Unfilled,
		FilledNormal,
		FilledLocked,
	}
	
	public enum LockType {
		None,
		StartingLetter,
		Hint,
		WordComplete,
		WordCompleteHint,
	}
	
	[SerializeField] private tk2dTextMesh m_textMesh;
	[SerializeField] private tk2dFontData m_smallFont;
	[SerializeField] private tk2dFontData m_bigFont;
	[SerializeField] private GameObject m_mainHierarchy;
	[SerializeField] private GameObject m_highlightNormal;
	[SerializeField] private GameObject m_highlightFilled;
	[SerializeField] private GameObject m_backgroundEmpty;
	[SerializeField] private GameObject m_backgroundEmptySelected;
	[SerializeField] private GameObject m_backgroundFull;
	[SerializeField] private GameObject m_backgroundFullSelected;
	[SerializeField] private GameObject m_comma;
	
	[SerializeField] private tk2dUIItem m_tilePressItem;
	[SerializeField] private GameObject m_nextToEnterHierarchy;
	[SerializeField] private Animation m_fillAnimation;
	[SerializeField] private AnimationClip m_fillAnimationClip;
	[SerializeField] private AnimationClip m_hintAnimationClip;
	[SerializeField] private AnimationClip m_correctAnimationClip;
	[SerializeField] private AnimationClip m_correctAnimationClipInstant;
	
	[SerializeField] private Vector3 m_smallFontScale = new Vector3(0.75f, 0.75f, 1.0f);
	[SerializeField] private Vector3 m_bigFontScale = new Vector3(0.5f, 0.5f, 1.0f);
	/// <summary>
	/// World x scale above which the big font is used; at or below it the small font returns.
	/// </summary>
	[SerializeField] private float m_lossyScaleThreshold = 192.0f;
	
	private BoardTileState m_boardTileState;
	private LockType m_lockType;
	private BoardTemplate.GridSquare m_gridSquare;
	
	private bool m_isHighlighted;
	
	private bool m_isSmallFont;
	private LoadedBoard m_loadedBoard;
	private BoardTemplate.GridRef m_gridRef;
	
	private char m_filledLetter;
	
	private bool m_hasComma;
	
	/// <summary>
	/// Chooses which comma flag SetComma reads: the horizontal one when true, the vertical one when
	/// false.
	/// </summary>
	private bool m_highlightedAlong;
	
	public BoardTileState GetState () {
	
		return m_boardTileState;
	
	}
	
	public LockType GetLockType () {
	
		return m_lockType;
		
	}
	
	public char GetLetter () {
	
		// Returns the template's answer letter upper-cased, not the one the player entered (see
		// GetFilledLetter).
		return m_gridSquare.m_letter.ToString().ToUpper()[0];
	
	}
	
	public char GetFilledLetter () {
	
		return m_filledLetter;
	
	}
	
	public void Lock (LockType lockType) {
	
		// Only a player-filled tile is locked; unfilled or already locked tiles keep their state.
		if(m_boardTileState == BoardTileState.FilledNormal) {
			m_fillAnimation.Play(m_correctAnimationClip.name);
			ToState(BoardTileState.FilledLocked, lockType, true);
		}
		
	}
	
	public void LockComplete (float delay, bool instant = false) {
	
		// A hint-filled tile keeps its hint origin as WordCompleteHint; any other lock type
		// becomes WordComplete. The state changes now, and the correct animation plays after the
		// delay.
		if(m_lockType == LockType.Hint) {
			ToState(BoardTileState.FilledLocked, LockType.WordCompleteHint, true);
		} else {
			ToState(BoardTileState.FilledLocked, LockType.WordComplete, true);
		}
		
		if(instant) { 
			// Invoke finds methods by name, so renaming PlayCorrectAnim or PlayCorrectAnimInstant
			// stops these calls without a compile error.
			Invoke("PlayCorrectAnimInstant", delay);
		} else {
			Invoke("PlayCorrectAnim", delay);
		}
	
	}
	
	private void PlayCorrectAnim () {
	
		m_fillAnimation.Play(m_correctAnimationClip.name);
	
	}
	
	private void PlayCorrectAnimInstant () {
	
		m_fillAnimation.Play(m_correctAnimationClipInstant.name);
	
	}
	
	private void Awake () {

		// Subscribed once in Awake and never removed.
		m_tilePressItem.OnClick += OnClick;
		
	}
	
	public BoardTemplate.GridRef GetGridReference () {
	
		return m_gridRef;
	
	}
	
	private void OnClick () {
	
		m_loadedBoard.PressTile(this);
		
	}
	
	public void Highlight (bool highlight, bool along) {
	
		m_isHighlighted = highlight;
		m_highlightedAlong = along;
		ToState(m_boardTileState, m_lockType, true);
	
	}
	
	public void SetIsNextToBeEntered (bool isNext) {
	
		m_nextToEnterHierarchy.SetActive(isNext);
	
	}
	
	public bool IsFromHint () {
	
		// Returns true for every FilledLocked tile, whatever its lock type.
		return m_boardTileState == BoardTileState.FilledLocked;
	
	}
	
	public void SetComma (bool commaOn) {
	
		// A comma shows only if the square has one on the side matching the highlight direction.
		// For example, a square with only a vertical comma hides it while highlighted along.
		if(m_gridSquare.m_hasCommaHorizontal && m_highlightedAlong || m_gridSquare.m_hasCommaVertical && !m_highlightedAlong) {
	
			m_comma.SetActive(commaOn);
			
		} else {
			
			m_comma.SetActive(false);
			
		}
	
	}
	
	private void ToState (BoardTileState state, LockType lockType, bool instant) {
	
		m_boardTileState = state;
		m_lockType = lockType;
	
		// Unfilled and FilledNormal show the same empty backgrounds, and only FilledLocked uses
		// the full ones; the highlight picks the selected variant of either.
		switch(state) {
			case BoardTileState.FilledNormal:
				if(m_isHighlighted) {
					m_backgroundEmpty.SetActive(false);
					m_backgroundEmptySelected.SetActive(true);
					m_backgroundFull.SetActive(false);
					m_backgroundFullSelected.SetActive(false);
				} else {
					m_backgroundEmpty.SetActive(true);
					m_backgroundEmptySelected.SetActive(false);
					m_backgroundFull.SetActive(false);
					m_backgroundFullSelected.SetActive(false);
				}
				break;
				
			case BoardTileState.Unfilled :
				if(m_isHighlighted) {
					m_backgroundEmpty.SetActive(false);
					m_backgroundEmptySelected.SetActive(true);
					m_backgroundFull.SetActive(false);
					m_backgroundFullSelected.SetActive(false);
				} else {
					m_backgroundEmpty.SetActive(true);
					m_backgroundEmptySelected.SetActive(false);
					m_backgroundFull.SetActive(false);
					m_backgroundFullSelected.SetActive(false);
				}
				break;
				
			case BoardTileState.FilledLocked :
				if(m_isHighlighted) {
					m_backgroundEmpty.SetActive(false);
					m_backgroundEmptySelected.SetActive(false);
					m_backgroundFull.SetActive(false);
					m_backgroundFullSelected.SetActive(true);
				} else {
					m_backgroundEmpty.SetActive(false);
					m_backgroundEmptySelected.SetActive(false);
					m_backgroundFull.SetActive(true);
					m_backgroundFullSelected.SetActive(false);
				}
				break;
		}
		
		SetComma(m_isHighlighted);
	
	}

	public BoardTemplate.GridSquare GetSquareInfo () {
	
		return m_gridSquare;
	
	}

	public void Initialise (BoardTemplate.GridSquare gridSquareDetails, LoadedBoard loadedBoard, BoardTemplate.GridRef gridRef)  {
		
		m_mainHierarchy.SetActive(true);
		
		m_gridSquare = gridSquareDetails;
		m_gridRef = gridRef;
		m_loadedBoard = loadedBoard;
		// A tile from the pool still shows its last board's state, so it starts over as empty.
		m_isHighlighted = false;
		m_nextToEnterHierarchy.SetActive(false);
		ToState(BoardTileState.Unfilled, LockType.None, true);
		
		// Starts from the small font with its flag set, so the Update call below switches to the
		// big font if the scale already exceeds the threshold.
		m_isSmallFont = true;
		m_textMesh.font = m_smallFont;
		m_textMesh.scale = m_smallFontScale;
		m_textMesh.text = string.Empty;
		
		m_comma.SetActive(false);
		
		// Shown squares are filled with their answer and locked as starting letters; Fill's
		// animation plays here too.
		if(m_gridSquare.m_isShown) {
			Fill(gridSquareDetails.m_letter);
			ToState(BoardTileState.FilledLocked, LockType.StartingLetter, true);
		}
		
		Update();

	}
	
	public void Fill (char c) {
	
		// The letter is stored and displayed upper-cased, and the state becomes FilledNormal with
		// no lock, replacing any earlier lock type.
		m_filledLetter = c.ToString().ToUpper()[0];
		m_textMesh.text = c.ToString().ToUpper();
		m_fillAnimation.Play(m_fillAnimationClip.name);
		ToState(BoardTileState.FilledNormal, LockType.None, true);
	
	}
	
	public void FillFromHint() {
		
		// Takes the answer letter from the template square instead of player input and locks it as
		// a hint.
		m_filledLetter = m_gridSquare.m_letter.ToString().ToUpper()[0];
		m_textMesh.text = m_filledLetter.ToString().ToUpper();
		m_fillAnimation.Play(m_hintAnimationClip.name);
		ToState(BoardTileState.FilledLocked, LockType.Hint, true);
		
	}
	
	public void UnFill () {
		
		m_textMesh.text = string.Empty;
		ToState(BoardTileState.Unfilled, LockType.None, true);
	
	}
	
	private void Start () {
	
		
	
	}
	
	private void Update () {
	
		// The flag makes the swap happen only when the threshold is crossed. At scale 200 the
		// small font switches to big once, and later frames do nothing until the scale drops to
		// 192 or less.
		float lossyScaleX = transform.lossyScale.x;
		
		if(lossyScaleX > m_lossyScaleThreshold && m_isSmallFont) {
			m_textMesh.font = m_bigFont;
			m_textMesh.scale = m_bigFontScale;
			m_isSmallFont = false;
		} else if(lossyScaleX <= m_lossyScaleThreshold && !m_isSmallFont) {
			m_textMesh.font = m_smallFont;
			m_textMesh.scale = m_smallFontScale;
			m_isSmallFont = true;
		}
	
	}
	
}
