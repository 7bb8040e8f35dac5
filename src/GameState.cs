/*
 * Tracks the player's current category group, board group and level, and runs a level from load
 * through completion or quit. SaveCurrentSolution stores board progress only while IsRoundRunning
 * is true, so the end-of-round methods save before they clear the flag. A timer runs during a
 * round and is saved with the progress. When GameData reports newly downloaded levels, the refresh
 * waits until the player is on a category or level select screen.
 */
using UnityEngine;
using ZalviZo;

public class GameState : Singleton<GameState>
{
    [SerializeField]
    private GameObject m_newLevelsPopup;

    private CategoryGroup m_categoryGroup;
    private BoardGroup m_boardGroup;
    private BoardTemplate m_template;
	private double m_timeSpentStaringAtCurrentBoard;
    /// <summary>
    /// Set when new levels arrive. It stays set until NewLevelDownloadProcess runs, either right
    /// away on a select screen or later through GoToLowestSelectable.
    /// </summary>
    private bool m_newLevelDownloadedProcessRequired = false;

	public double TimeSpentStaringAtCurrentBoardRightNow
	{
		get
		{
			return m_timeSpentStaringAtCurrentBoard;
		}
	}

	public BoardTemplate SelectedBoardTemplate
	{
		get
		{
			return m_template;
		}
	}

    public bool IsRoundRunning
    {
        get;
        private set;
    }

    public string GetGameDataLanguageCode()
    {
        return Singleton<LanguagePackSelection>.Instance.GetSelectedLanguageGameData();
    }

    public BoardGroup GetCurrentlySelectedBoardGroup()
    {
        return m_boardGroup;
    }

    public CategoryGroup GetCurrentlySelectedCategoryGroup()
    {
        return m_categoryGroup;
    }

    public BoardTemplate GetCurrentlySelectedBoardTemplate()
    {
        return m_template;
    }

    /// <summary>
    /// Choosing a new category clears the board group, so a board group from another category is
    /// never kept.
    /// </summary>
    public void SelectCategoryGroup(CategoryGroup cg)
    {
        m_categoryGroup = cg;
        m_boardGroup = null;
    }

    /// <summary>
    /// Called by GameData when new level bundles appear after the first load. From any screen other
    /// than the two select screens, the flag alone is kept for later.
    /// </summary>
    public void OnNewLevelsDownloaded()
    {
        m_newLevelDownloadedProcessRequired = true;

        //we don't want to process this new data mid-game, wait until we're back on the main screen, either triggered by this function or by triggered by game completing after you downloaded
        if (Singleton<UIScreenManager>.Instance.ActiveScreen != null)
        {
            if (Singleton<UIScreenManager>.Instance.ActiveScreen.name == "CategorySelectScreen" || Singleton<UIScreenManager>.Instance.ActiveScreen.name == "LevelSelectScreen")
            {
                NewLevelDownloadProcess();
            }
        }
    }

    /// <summary>
    /// Clears both selections, because they may refer to groups the new data has replaced. It then
    /// shows the new-levels popup and returns the player to category select.
    /// </summary>
    private void NewLevelDownloadProcess()
    {
        if (Singleton<UIScreenManager>.Instance.ActiveScreen != null)
        {
                m_newLevelDownloadedProcessRequired = false;

                Singleton<UIPopupManager>.Instance.DisplayPopup(m_newLevelsPopup);

                m_boardGroup = null;
                m_categoryGroup = null;

            //just re-trigger this screen
            if (Singleton<UIScreenManager>.Instance.ActiveScreen.name == "CategorySelectScreen")
            {
                // Going through StartScreen leaves the category screen and then opens it again, so
                // it is rebuilt with the new categories.
                Singleton<UIScreenManager>.Instance.ShowScreen("StartScreen");
                Singleton<UIScreenManager>.Instance.ShowScreen("CategorySelectScreen");
            }
            else
            {
                    Singleton<UIScreenManager>.Instance.ShowScreen("CategorySelectScreen");
            }
        }
    }

        /// <summary>
        /// Returns the player to level select if a board group is chosen, and to category select
        /// otherwise. Pending new-level processing takes priority and skips the interruptions pass.
        /// </summary>
        public void GoToLowestSelectable(bool instant = false)
    {
        if(m_newLevelDownloadedProcessRequired)
        {
            NewLevelDownloadProcess();
        }
        else
        {
            DebugLog.Log("Going to lowest: " + m_categoryGroup + " " + m_boardGroup);
            if (m_categoryGroup != null && m_boardGroup != null)
            {
                Singleton<UIScreenManager>.Instance.ShowScreen("LevelSelectScreen", null, instant);
            }
            else if (m_categoryGroup != null)
            {
                Singleton<UIScreenManager>.Instance.ShowScreen("CategorySelectScreen", null, instant);
            }
            else
            {
                Singleton<UIScreenManager>.Instance.ShowScreen("CategorySelectScreen", null, instant);
            }
            Singleton<InterruptionManager>.Instance.DoInterruptions();
        }
    }

    public void SelectBoardGroup(BoardGroup bg)
    {
        m_boardGroup = bg;
    }

    /// <summary>
    /// The board is created inactive and handed to the in-game screen's fade, which presents it.
    /// Interruptions run only once the InGame screen has finished showing.
    /// </summary>
    public void LoadLevel(BoardTemplate template)
    {
        m_template = template;
		m_timeSpentStaringAtCurrentBoard = 0;

        Singleton<AnalyticsInterface>.Instance.OnLevelOpen();
        LoadedBoard nextBoard = Singleton<BoardManager>.Instance.CreateLoadedBoard(m_boardGroup, m_template);
        nextBoard.gameObject.SetActive(false);
        Singleton<BoardManager>.Instance.SetLoadedBoard(nextBoard);
        (Singleton<UIScreenManager>.Instance.GetScreen("InGame")).GetComponent<InGameScreen>().QueueForegroundFade(nextBoard);

        WingroveAudio.WingroveRoot.Instance.PostEvent("LevelStart");

        // Starts the time accumulation in Update and allows progress to be saved.
        IsRoundRunning = true;
		m_timeSpentStaringAtCurrentBoard = 0;

		Singleton<UIScreenManager>.Instance.ShowScreen("InGame", () => {
            Singleton<InterruptionManager>.Instance.DoInterruptions();
        }
        );
    }

    /// <summary>
    /// The IsRoundRunning guard makes repeat calls do nothing. SaveCurrentSolution must run before
    /// the flag is cleared, otherwise its own IsRoundRunning check would skip the save.
    /// </summary>
    public void OnLevelComplete()
    {
        if(IsRoundRunning)
        {
            Singleton<LevelCompleteSequenceController>.Instance.DoCompleteSequence();

            SaveCurrentSolution(true);

            IsRoundRunning = false;

            Singleton<AnalyticsInterface>.Instance.OnLevelComplete();
            Singleton<WordFillAttribution>.Instance.OnLevelComplete();
            Singleton<Achievements>.Instance.ReportLevelCompleted();

			// Starts loading an interstitial ad for the platform's ad unit, ready for use after
			// the level.
			ObvoTec.AdSupport.Interstitial.LoadPlacement(Singleton<GameData>.Instance.GetAdPlacementID());
		}
    }
    /// <summary>
    /// As with completion, progress is saved before the flag is cleared. The template is cleared
    /// only after the level select screen is shown.
    /// </summary>
    public void OnLevelQuit()
    {
        if(IsRoundRunning)
        {
            SaveCurrentSolution(false);
            Singleton<AnalyticsInterface>.Instance.OnLevelQuit();
            IsRoundRunning = false;
			Singleton<UIScreenManager>.Instance.ShowScreen("LevelSelectScreen");
            m_template = null;
        }
    }
	
	/// <summary>
	/// On pause, progress is saved and the timer reset, so time spent in the background is not
	/// counted. On resume, the interruptions pass runs.
	/// </summary>
	void OnApplicationPause(bool paused)
	{
        if(paused)
        {
            SaveCurrentSolution(false);
			m_timeSpentStaringAtCurrentBoard = 0;
        }
		else
		{
			Singleton<InterruptionManager>.Instance.DoInterruptions();
		}
	}

	void Update()
	{
		if(IsRoundRunning)
		{
			m_timeSpentStaringAtCurrentBoard += Time.deltaTime;
		}
	}

    /// <summary>
    /// Time is saved as whole seconds by truncation, so 12.9 seconds is saved as 12.
    /// </summary>
    private void SaveCurrentSolution(bool andCompleteLevel)
    {
        if (Singleton<BoardManager>.Instance != null && IsRoundRunning)
        {
            Singleton<BoardManager>.Instance.GetLoadedBoard().SaveLevelProgress(andCompleteLevel, (int)m_timeSpentStaringAtCurrentBoard);

            // Once every board in the group is complete for the selected language, the group's
            // reward flag is set.
            if (m_boardGroup.IsComplete(GetGameDataLanguageCode()))
            {
                SaveDataModel saveData = Singleton<SaveDataManager>.Instance.GetSaveDataModel();
                BoardGroupProgress boardGroupProgress = saveData.GetBoardGroupProgress(m_boardGroup);
                if(!boardGroupProgress.HasReceivedReward)
                {
                    boardGroupProgress.HasReceivedReward = true;
                }

                if (m_categoryGroup != null)
                {
                    CategoryGroupProgress categoryProgress = saveData.GetCategoryGroupProgress(m_categoryGroup);
                    if (!categoryProgress.Complete)
                        categoryProgress.Complete |= m_categoryGroup.AllBoardGroupsComplete();
                    
                }
            }
            Singleton<SaveDataManager>.Instance.Save();
        }
    }
}
