/*
 * Plays the level-complete screen for the board just finished, then loads whatever comes next.
 * DoCompleteSequence starts DoSequence, which waits for AnimationCoroutine to finish and only then
 * calls HandleEndOfLevelActions. Partway through the animation, TryLoadNextLevel searches the save
 * data for an incomplete board and stores in m_didLoadLevel whether it loaded one. The animation
 * branches on that return value, and HandleEndOfLevelActions reads the flag afterwards. Input is
 * disabled when the animation starts and is enabled again only in HandleEndOfLevelActions.
 */
using UnityEngine;
using System.Collections;
using ZalviZo;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class LevelCompleteSequenceController : Singleton< LevelCompleteSequenceController > {

	[ SerializeField ] private GameObject m_gameOverPopup;
	[ SerializeField ] private GameObject m_activateHierarchy;
	[ SerializeField ] private PackPictureAnimationController m_packPictureAnimatior;
	[ SerializeField ] private PackProgressAnimationController m_packProgressAnimatior;
	[ SerializeField ] private PackCompleteRewardController m_packRewardController;
	[ SerializeField ] private InGameScreen m_inGameScreen;
	[ SerializeField ] private float m_sequenceBeginDelay;
	[ SerializeField ] private float m_nextLevelDelay;
	[ SerializeField ] private float m_delayBeforeScrolling;
	/// <summary>
	/// Set on every return path of TryLoadNextLevel. When it is false, HandleEndOfLevelActions
	/// sends the player to the lowest selectable screen instead.
	/// </summary>
	private bool m_didLoadLevel;

	/*! Allow other classes to initiate the complete sequence */
	public void DoCompleteSequence () {
		StartCoroutine( DoSequence() );
	}

	void Start () {
		m_activateHierarchy.SetActive( false );
	}

	/*! Wrapper coroutine to call the animation coroutine and do end of level actions
	 *  after the animation has completed.
	 */
	private IEnumerator DoSequence () {
		yield return StartCoroutine( AnimationCoroutine() );
		HandleEndOfLevelActions();
	}

	/*! Do the whole level complete animation */
	private IEnumerator AnimationCoroutine() {
		// Input stays off for the whole animation; the matching EnableAllLayers call is in
		// HandleEndOfLevelActions.
		InputLayerInterface.Instance.DisableAllLayers();
		m_activateHierarchy.SetActive( false );

		yield return new WaitForSeconds( m_sequenceBeginDelay );
		WingroveAudio.WingroveRoot.Instance.PostEvent( "LevelComplete" );
			
		// The selection is read before TryLoadNextLevel can replace it, so every later step,
		// including the last-board check, still refers to the board that was just completed.
		BoardGroup bg = GameState.Instance.GetCurrentlySelectedBoardGroup();
		BoardTemplate bt = GameState.Instance.GetCurrentlySelectedBoardTemplate();
		CategoryGroup cg = GameState.Instance.GetCurrentlySelectedCategoryGroup();

		// Textures and progress markers are prepared while the hierarchy is still hidden, so the
		// screen is already filled when it is activated below.
		yield return StartCoroutine( m_packPictureAnimatior.PreloadImages( bg, bt ) );
		yield return StartCoroutine( m_packProgressAnimatior.BuildPackProgress( bg, bt ) );
		m_packProgressAnimatior.SetActiveState();

		m_packRewardController.Initialise();

		m_activateHierarchy.SetActive( true );

		yield return StartCoroutine( m_packPictureAnimatior.FadeInLevelCompleteScreen( bg, bt ) );

		// The finished board is unloaded only after the fade-in has covered it; when no board is
		// loaded there is nothing to release.
		if ( BoardManager.Instance.GetLoadedBoard() != null ) {
			BoardManager.Instance.GetLoadedBoard().Unload();
			BoardManager.Instance.UnlinkLoadedBoard();
		}

		yield return StartCoroutine( m_packPictureAnimatior.ScaleAndStampAnimationCoroutine( bg, bt ) );
		yield return StartCoroutine( m_packProgressAnimatior.AnimateInCoroutine() );

		yield return new WaitForSeconds( m_delayBeforeScrolling );

		bool nextLevelLoaded = TryLoadNextLevel( bg, bt, cg );
		if ( nextLevelLoaded ) {

			// Scroll the images to the next one
			Coroutine pictureMoveCoroutine = StartCoroutine( m_packPictureAnimatior.MoveAnimationCoroutine( bg, bt ) );
			Coroutine progressIncrementCoroutine = StartCoroutine( m_packProgressAnimatior.IncrementProgressAnimationCoroutine( bg, bt ) );
			yield return pictureMoveCoroutine;
			yield return progressIncrementCoroutine;

			// This fade is not awaited and runs alongside the image scale-up.
			StartCoroutine( m_inGameScreen.DoFade() );

			yield return StartCoroutine( m_packPictureAnimatior.ScaleUpImages( bg, bt ) );

			yield return new WaitForSeconds( m_nextLevelDelay );

			int currentIndex = bg.IndexOf( GameState.Instance.GetGameDataLanguageCode(), bt );
			int lastBoardIndex = bg.GetNumBoards( GameState.Instance.GetGameDataLanguageCode() ) - 1;
			// Example: a pack of 5 boards has lastBoardIndex 4. Finishing board 4 when a level in
			// another group was loaded plays the pack-complete fade-out and then the reward
			// animation.
			if ( currentIndex == lastBoardIndex ) {
				Coroutine progressMoveOut = StartCoroutine( m_packProgressAnimatior.AnimateOutCoroutine() );
				Coroutine fadeOutPictures = StartCoroutine( m_packPictureAnimatior.PackCompleteFadeOutCoroutine() );
				yield return progressMoveOut;
				yield return fadeOutPictures;
				yield return StartCoroutine( m_packRewardController.DoRewardAnimation() );
			}

		} else {
			// Nothing was loaded, so the progress bar and the pictures fade out without scrolling
			// to a next image.
			Coroutine progressMoveOut = StartCoroutine( m_packProgressAnimatior.AnimateOutCoroutine() );
			Coroutine genericFadeOut = StartCoroutine( m_packPictureAnimatior.GenericFadeOutAll() );
			yield return progressMoveOut;
			yield return genericFadeOut;
		}

		m_activateHierarchy.SetActive( false );
	}

	/*! Determined if their is another level to start on. If so the level
	 *  is loaded ready for the view to open on it.
	 *  
	 *  Return true if we load another level
	 */
	private bool TryLoadNextLevel ( BoardGroup bg, BoardTemplate bt, CategoryGroup cg ) {
		// Searches in widening steps and returns at the first incomplete board it finds: the next
		// board in this group, then the other groups in this category, then the groups of the
		// following category. Each success selects the group (and category) where the board was
		// found and calls LoadLevel.
		SaveDataModel saveData = SaveDataManager.Instance.GetSaveDataModel();

		// Look for incomplete levels in this board group 

		int currentNextIndex = bg.IndexOf( GameState.Instance.GetGameDataLanguageCode(), bt ) + 1;

		// Example: with 4 boards and the current board at index 1, next index 2 alone decides the
		// result, and false is returned here if board 2 is complete. From index 3, next index 4 is
		// out of range and the wider search runs.
		if ( currentNextIndex < bg.GetNumBoards( GameState.Instance.GetGameDataLanguageCode() ) ) {
			BoardTemplate nextBoardTemplate = bg.GetBoard( GameState.Instance.GetGameDataLanguageCode(), currentNextIndex );

			bool isComplete = saveData.GetLevelProgress( bg, nextBoardTemplate ).IsComplete( nextBoardTemplate );
			if ( !isComplete ) {
				GameState.Instance.LoadLevel( nextBoardTemplate );
				m_didLoadLevel = true;
				return true;
			}  else {
				m_didLoadLevel = false;
				return false;
			}
		}

		// Look through the other boards to find an incomplete one

		if ( bg.IsComplete( GameState.Instance.GetGameDataLanguageCode() )) {

			// Reached only when this group is complete. Groups are tried in category order,
			// skipping the current one, and boards are tried in template order.
			foreach ( BoardGroup boardGroup in cg.BoardGroups ) {

				if ( boardGroup != bg ) {

					foreach ( BoardTemplate boardTemplate in boardGroup.GetBoardTemplates( GameState.Instance.GetGameDataLanguageCode() ) ) {

						bool isComplete = saveData.GetLevelProgress( boardGroup, boardTemplate ).IsComplete( boardTemplate );

						if ( !isComplete ) {
							GameState.Instance.SelectBoardGroup( boardGroup );
							GameState.Instance.LoadLevel( boardTemplate );
							m_didLoadLevel = true;
							return true;
						}
					}
				}
			}

			// Are all the board groups complete in this category?
			if (cg.IsComplete()) {

				// Display game over, and jump to the next category
				List<CategoryGroup> categoryGroups = GameData.Instance.GetAllCategoryGroups();

				// The position is found by CategoryID and stays -1 if the category is not in the
				// list, in which case nothing further is searched.
				int categoryIndex = -1;
				for ( int i = 0; i < categoryGroups.Count; ++i ) {
					if (categoryGroups [i].CategoryID == cg.CategoryID) {
						categoryIndex = i;
						break;
					}
				}

				if (categoryIndex > -1) {

					// Only a category that is not last has a successor to search. Finishing the
					// final category shows the game-over popup instead, and every path that loads
					// nothing falls through to clearing the selection.
					if (categoryIndex < categoryGroups.Count - 1) {
						CategoryGroup nextCategory = categoryGroups [categoryIndex + 1];
						foreach ( BoardGroup boardGroup in nextCategory.BoardGroups ) {

							foreach ( BoardTemplate boardTemplate in boardGroup.GetBoardTemplates( GameState.Instance.GetGameDataLanguageCode() ) ) {

								bool isComplete = saveData.GetLevelProgress( boardGroup, boardTemplate ).IsComplete( boardTemplate );

								if ( !isComplete ) {
									GameState.Instance.SelectCategoryGroup(nextCategory);
									GameState.Instance.SelectBoardGroup( boardGroup );
									GameState.Instance.LoadLevel( boardTemplate );
									m_didLoadLevel = true;
									return true;
								}
							}
						}

					} else {
						UIPopupManager.Instance.DisplayPopup(m_gameOverPopup);
					}
				}

			}
			
		} 

		// There are no incomplete board templates to load
		GameState.Instance.SelectCategoryGroup(null);
		GameState.Instance.SelectBoardGroup( null );
		m_didLoadLevel = false;

		return false;
	}

	/*! Any actions that are to occur once the animation has been completed. Also, marketing
	 *  exceptions can happen in here. **/
	private void HandleEndOfLevelActions () {

		// The value is nullable, so the interstitial is shown only when the key is present and
		// true. The show time is stored before the placement is requested.
		bool? shouldShowInterstitial = AppConfiguration.Instance.GetConfigurationBool( "SHOULD_SHOW_INTERSTITIAL" );
		if ( shouldShowInterstitial != null && shouldShowInterstitial.Value ) {
			SaveDataManager.Instance.GetSaveDataModel().InterstitialLastShownAt = DateTime.UtcNow;
			ObvoTec.AdSupport.Interstitial.ShowPlacement( GameData.Instance.GetAdPlacementID() );
			AnalyticsInterface.Instance.OnInterstitial();
		}

		RateGame.Instance.OnLevelComplete();
		ShowNotificationOnboarding.Instance.OnLevelComplete();

		InputLayerInterface.Instance.EnableAllLayers();
		if (!m_didLoadLevel) 
		{
			GameState.Instance.GoToLowestSelectable(true);
		}
	}
}
