/*
 * Holds one notification rule, serialized to JSON through its opted-in fields, and supplies the
 * eligibility check, exclusivity mask, delay and localized texts that the scheduler reads. Body
 * text can have either the player's hard-currency amount or a word from the current level
 * substituted into its {0} placeholder.
 */
using ZalviZo;
using System;
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

[Serializable, JsonObject(MemberSerialization.OptIn)]
public class LocalNotificationWithEligibility {

	public enum Substitutions {
		None = 0,
		Coins = 1,
		HintWord = 2
	}

	[SerializeField, JsonProperty] private string m_name;
	[SerializeField, JsonProperty] private EligibilityCondition[] m_conditions;
	[SerializeField, NamedText, JsonProperty] private string m_namedTextKey;
	[SerializeField, NamedText, JsonProperty] private string m_namedTextTitleKey;
	[SerializeField, JsonProperty] private Substitutions m_namedTextSubstitutionType;
	[SerializeField, JsonProperty] private int m_scheduleTimeInMinutes;
	[SerializeField, JsonProperty] private int m_exclusivityMask;

	/// <summary>
	/// Searches groups and boards in order for the first word that the player has not finished,
	/// meaning that at least one of its squares is either not recorded as completed or is recorded
	/// with LockType None. It returns an empty string when every word in every incomplete board is
	/// fully locked.
	/// </summary>
	public string GetAWordFromCurrentLevel(){
		var allGroups = GameData.Instance.GetAllCategoryGroups();
		
		var languageCode = GameState.Instance.GetGameDataLanguageCode();
		foreach (CategoryGroup categoryGroup in allGroups)
		{
			var groupSaveDataModel = SaveDataManager.Instance.GetSaveDataModel().GetCategoryGroupProgress(categoryGroup);
			if (groupSaveDataModel.Complete == true) {
				continue;
			}
			
			foreach (var boardGroup in categoryGroup.BoardGroups) {
				foreach (var boardTemplate in boardGroup.GetBoardTemplates (languageCode)) {
					var boardSaveDataModel = SaveDataManager.Instance.GetSaveDataModel().GetLevelProgress(boardGroup, boardTemplate);
					if (boardSaveDataModel.IsComplete( boardTemplate )) {
						continue;
					}

					//loop through the saved squares, and figure out all the usable words...
					List<BoardTemplateProgress.CompletedSquare> completedSquares = boardSaveDataModel.CompletedSquares;
					// The grid reference starts at the word's first square and steps one cell
					// right for across words or down otherwise, once per letter.
					foreach( BoardTemplate.Word w in boardTemplate.GetWords() ) {
						BoardTemplate.GridRef gr = new BoardTemplate.GridRef();
						gr.m_x = w.m_startLocation.m_x;
						gr.m_y = w.m_startLocation.m_y;
						bool wordComplete = true;
						for( int i = 0; i < w.GetWord().Length; i++ ) {
							bool completedSquareFound = false;
							foreach( BoardTemplateProgress.CompletedSquare cs in completedSquares ) {
								if( cs.m_x == gr.m_x && cs.m_y == gr.m_y ) {
									completedSquareFound = true;
									if( cs.m_lockType == BoardTile.LockType.None ){
										// An unlocked square marks the word as unfinished, but the
										// walk goes on to the next letter, and only a missing
										// square stops it early.
										wordComplete = false;
									}
									break;
								}
							}
							if( completedSquareFound == false ) {
								wordComplete = false;
								break;
							}
							if( w.m_along ) {
								gr.m_x++;
							} else {
								gr.m_y++;
							}
						}
						if( wordComplete == false) {
							return w.GetWord();
						}
					}
				}
			}
		}
		return string.Empty;
	}

	public string GetResultingText() {
		string returnText = ZalviZo.Singleton<LanguageProvider>.Instance.GetNamedTextImmediate( m_namedTextKey );

		switch(m_namedTextSubstitutionType) {
		case Substitutions.Coins:
			// The named text is used as a format string, so it needs a {0} placeholder to show the
			// substituted value.
			returnText = string.Format (returnText, SaveDataManager.Instance.GetSaveDataModel().GetHardCurrency ());
			break;
		case Substitutions.HintWord:
			var word = GetAWordFromCurrentLevel ().ToUpper ();
			returnText = string.Format(returnText, word);
			break;
		case Substitutions.None:
		default:
			break;
		}

		return returnText;
	}

	public string GetTitleText() {
		return ZalviZo.Singleton<LanguageProvider>.Instance.GetNamedTextImmediate( m_namedTextTitleKey );
	}

	public int GetFlags() {
		return m_exclusivityMask;
	}
	/// <summary>
	/// Every condition is evaluated, with no early exit. A null or empty array passes.
	/// </summary>
	public bool PassesAllConditions() {
		bool checkPassed = true;

		if( m_conditions != null ) {
			foreach( EligibilityCondition condition in m_conditions ) {
				checkPassed &= condition.GetIsValid();
			}
		}

		return checkPassed;
	}
	/// <summary>
	/// A negative minute count gives a time in the past.
	/// </summary>
	public DateTime GetCurrentUtcTimeWithOffset() {
		return DateTime.UtcNow + TimeSpan.FromMinutes( m_scheduleTimeInMinutes );
	}
}
