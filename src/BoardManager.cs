/*
 * Singleton that owns the board on display. CreateLoadedBoard instantiates the board prefab and
 * loads it from a template plus its saved progress. SetLoadedBoard unloads any previous board and
 * parents the new one under the display node. Hint use goes through the current board and is
 * recorded in save data and analytics. It also runs one shared pad sound loop that stops 1.5
 * seconds after the last StartPadSFXTimeout call.
 */
using UnityEngine;
using System.Collections;
using ZalviZo;

public class BoardManager : Singleton<BoardManager> {

	[SerializeField] private Camera m_camera;
	[SerializeField] private tk2dCamera m_tk2dCamera;
	[SerializeField] private ColorGroup m_colorGroup;
	[SerializeField] private GameObject m_loadedBoardPrefab;
	[SerializeField] private Transform m_displayNode;
	[SerializeField] private float m_maxMovementLength = 16.0f;
	[SerializeField] private InputKeyboard m_keyboard;
	
	private LoadedBoard m_currentLoadedBoard;
	
	private float m_sfxTimer;
	private bool m_sfxRoutineActive;
	
	public InputKeyboard GetKeyboard () {
	
		return m_keyboard;
	
	}

	public LoadedBoard CreateLoadedBoard (BoardGroup boardGroup, BoardTemplate boardTemplate) {
	
		GameObject loadedBoardGameObject = GameObject.Instantiate(m_loadedBoardPrefab);
		BoardTemplateProgress progress = Singleton<SaveDataManager>.Instance.GetSaveDataModel().GetLevelProgress(boardGroup, boardTemplate);
		
		LoadedBoard loadedBoard = loadedBoardGameObject.GetComponent<LoadedBoard>();
		loadedBoard.LoadFromTemplate(boardGroup, boardTemplate, progress);
		
		return loadedBoard;
		
	}
	
	public void SetLoadedBoard (LoadedBoard lb) {
	
		// Unloading first means at most one board is held here; UnlinkLoadedBoard drops the
		// reference without unloading.
		if(m_currentLoadedBoard != null) {
		
			m_currentLoadedBoard.Unload();
			m_currentLoadedBoard = null;
		
		}
		
		m_currentLoadedBoard = lb;
		
		lb.transform.parent = m_displayNode; 
		lb.transform.localPosition = Vector3.zero;
	
	}
	
	public LoadedBoard GetCurrentLoadedBoard () {
	
		return m_currentLoadedBoard;
	
	}
	
	public void HideLoadedBoard () {
	
		if(m_currentLoadedBoard != null) {
			m_currentLoadedBoard.HideBoard();
		}
		
	}
	
	public void UnlinkLoadedBoard () {
	
		m_currentLoadedBoard = null;
	
	}

	public LoadedBoard GetLoadedBoard () {
	
		return m_currentLoadedBoard;
	
	}

	public bool UseHint () {
	
		// Requires a current board. Save data and analytics are updated only when the board
		// reports that the hint took effect.
		bool hintOn = m_currentLoadedBoard.UseHint();
		if(hintOn) {
			
			Singleton<SaveDataManager>.Instance.GetSaveDataModel().AddUsedHint();
			Singleton<AnalyticsInterface>.Instance.UseHint();
			
		}
		
		return hintOn;
	
	}
	
	public ColorGroup GetDefaultColorGroup () {
	
		return m_colorGroup;
	
	}
	
	public void StartPadSFXTimeout () {
	
		// Each call resets the timer, so repeated calls extend the running sound rather than
		// starting a second routine.
		m_sfxTimer = 0.0f;
		if(!m_sfxRoutineActive) {
		
			StartCoroutine(SFXTimeoutRoutine());
			
		}
	
	}
	
	private IEnumerator SFXTimeoutRoutine () {
	
		m_sfxRoutineActive = true;
		
		WingroveAudio.WingroveRoot.Instance.PostEvent("PadStart");
		
		while(m_sfxTimer < 1.5f) {
		
			m_sfxTimer += Time.deltaTime;
			yield return null;
		
		}
		
		WingroveAudio.WingroveRoot.Instance.PostEvent("PadStop");
		
		m_sfxRoutineActive = false;
	
	}
}
