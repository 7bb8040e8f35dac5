/*
 * Groups board groups into a category with a title and icon colour, and answers completion checks.
 * A category is complete when its save-data progress says so, when every board group is complete
 * for the current game-data language, or when the build profile unlocks all levels. The Fast
 * variants run the same logic through the board groups' IsCompleteFast. Board groups are looked up
 * by their save-game string.
 */
using UnityEngine;
using System;
using ZalviZo;

public class CategoryGroup : ScriptableObject
{
	[SerializeField]
	private BoardGroup[] m_groups;

	[SerializeField]
	private string m_categoryTitle;

	[SerializeField]
	private Color m_iconBGColor;

	public BoardGroup[] BoardGroups
	{
		get
		{
			return m_groups;
		}
	}

	public string CategoryTitle
	{
		get
		{
			return m_categoryTitle;
		}
	}

	public string CategoryID
	{
		get
		{
			return name;
		}
	}

	public bool IsComplete()
	{
		var sd = Singleton<SaveDataManager>.Instance.GetSaveDataModel();

		// Checks run left to right and stop at the first true result, so the board groups are
		// walked only when the saved progress is not complete.
		return sd.GetCategoryGroupProgress( this ).Complete || AllBoardGroupsComplete() || Singleton<BuildConfig>.Instance.GetCurrentBuildProfile().m_unlockAllLevels;
	}

	public bool IsCompleteFast()
	{
		var sd = Singleton<SaveDataManager>.Instance.GetSaveDataModel();

		return sd.GetCategoryGroupProgress( this ).Complete || AllBoardGroupsCompleteFast() || Singleton<BuildConfig>.Instance.GetCurrentBuildProfile().m_unlockAllLevels;
	}

	/// <summary>
	/// True as soon as any board group is valid for the language; an empty array gives false.
	/// </summary>
	public bool IsValidForLanguage( string languageId )
	{
		foreach( var g in m_groups )
		{
			if( g.IsValidForLanguage( languageId ) )
			{
				return true;
			}
		}

		return false;
	}

	public bool AllBoardGroupsComplete()
	{
		var languageId = Singleton<GameState>.Instance.GetGameDataLanguageCode();

		// Starts true and ANDs in each group, so an empty array counts as complete; every group is
		// checked even after one fails.
		bool ret = true;

		foreach( var g in m_groups )
		{
			ret &= g.IsComplete( languageId );
		}

		return ret ||  Singleton<BuildConfig>.Instance.GetCurrentBuildProfile( ).m_unlockAllLevels;
	}

	public bool AllBoardGroupsCompleteFast()
	{
		var languageId = Singleton<GameState>.Instance.GetGameDataLanguageCode();

		bool ret = true;

		foreach( var g in m_groups )
		{
			ret &= g.IsCompleteFast( languageId );
		}

		return ret || Singleton<BuildConfig>.Instance.GetCurrentBuildProfile( ).m_unlockAllLevels;
	}

	public bool ContainsBoardGroup( BoardGroup group )
	{
		return ContainsBoardGroup( group.GetSaveGameString() );
	}

	public bool ContainsBoardGroup( string boardGroupId )
	{
		return GetBoardGroup( boardGroupId ) != null;
	}

	public BoardGroup GetBoardGroup( string boardGroupId )
	{
		// Array.Find returns null when no group matches, which ContainsBoardGroup turns into
		// false.
		return Array.Find( m_groups, ( BoardGroup bg ) =>
		                   {
			                   return bg.GetSaveGameString() == boardGroupId;
		                   } );
	}

	public Color GetCategoryColor()
	{
		return m_iconBGColor;
	}
}
