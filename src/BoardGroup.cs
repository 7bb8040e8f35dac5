/*
 * Groups board templates by language id and answers progress questions about them using the save
 * data model from the SaveDataManager singleton. Every per-language lookup goes through
 * GetLanguageGroup, a linear scan that returns the first group whose id matches. An unknown
 * language therefore yields null, an empty array, zero, -1, false or true, depending on the
 * caller. The completion checks combine per-template progress records from the save model.
 * IsComplete and IsCompleteFast also short-circuit on a received group reward or on the build
 * profile's unlock-all flag.
 */
using UnityEngine;
using System;
using ZalviZo;

public class BoardGroup : ScriptableObject 
{
	/// <summary>
	/// Pairs a language id with the templates shown for that language. Array slots may be null,
	/// which IsValidForLanguage tolerates.
	/// </summary>
	[Serializable]
	public class LanguageGroup
	{
		[SerializeField] public string m_languageId;
		[SerializeField] public BoardTemplate[] m_boardTemplates;
	}

	[SerializeField] private Color m_color;
	[SerializeField] private ColorGroup m_colorGroupToUse;
	[SerializeField] LanguageGroup[] m_languageGroups;
	[SerializeField] int m_imageOffset;

	public int GetImageOffset()
	{
		return m_imageOffset;
	}

	/// <summary>
	/// Returns true only when some group with this id holds at least one non-null template. Every
	/// group with a matching id is checked, so a later duplicate id that has templates still
	/// counts.
	/// </summary>
	public bool IsValidForLanguage(string language)
	{
		bool hasSomething = false;
		foreach(LanguageGroup lg in m_languageGroups)
		{
			if(lg.m_languageId == language)
			{
				int templateCount = 0;
				foreach(BoardTemplate bt in lg.m_boardTemplates)
				{
					if(bt != null)
						templateCount++;
				}

				if(templateCount > 0)
				{
					hasSomething = true;
					break;
				}
			}
		}

		return hasSomething;
	}

	/// <summary>
	/// Returns the asset name with a trailing underscore; for example, a group named Group1 gives
	/// "Group1_".
	/// </summary>
	public string GetSaveGameString()
	{
		return name + "_";
	}
	
	public Color GetColor()
	{
		return m_color;
	}
	
	public void SetColor(Color color)
	{
		m_color = color;
	}
	
	public ColorGroup GetColorGroup()
	{
		return m_colorGroupToUse;
	}

	/// <summary>
	/// Uses ordinal string equality. Later groups with the same id are never reached.
	/// </summary>
	public LanguageGroup GetLanguageGroup(string languageId)
	{
		foreach(LanguageGroup lg in m_languageGroups)
		{
			if(lg.m_languageId == languageId)
				return lg;
		}

		return null;
	}

	/// <summary>
	/// The index is not bounds-checked, so an out-of-range index throws, while an unknown language
	/// returns null.
	/// </summary>
	public BoardTemplate GetBoard(string languageId, int index)
	{
		LanguageGroup lg = GetLanguageGroup(languageId);
		if(lg != null)
			return lg.m_boardTemplates[index];
		
		return null;
	}

	public BoardTemplate[] GetBoardTemplates(string languageId)
	{
		LanguageGroup lg = GetLanguageGroup(languageId);
		if(lg != null)
			return lg.m_boardTemplates;

		return new BoardTemplate[0];
	}

	public void SetLanguageGroups(LanguageGroup[] lg)
	{
		m_languageGroups = lg;
	}

	public LanguageGroup[] GetLanguageGroups()
	{
		return m_languageGroups;
	}

	/// <summary>
	/// Returns one past the highest complete index and scans every template rather than stopping at
	/// the first incomplete one. For example, with four templates where only 0 and 2 are complete,
	/// it returns 3 even though 1 is not complete.
	/// </summary>
	public int GetLastBoardIndexUnlocked(string languageId)
	{
		LanguageGroup lg = GetLanguageGroup(languageId);
		SaveDataModel model = Singleton<SaveDataManager>.Instance.GetSaveDataModel();
		if(lg != null)
		{
			// Find the last one that's completed, if so, we count as a match for == and
			// don't if not this we move on
			int lastUnlocked = 0;
			for(int i = 0; i < lg.m_boardTemplates.Length; ++i)
			{
				BoardTemplate template = lg.m_boardTemplates[i];
				BoardTemplateProgress prog = model.GetLevelProgress(this, template);
				if(prog.IsComplete(template))
				{
					lastUnlocked = i+1;
				}
			}
			
			return lastUnlocked;
		}

		return 0;
	}

	/// <summary>
	/// Evaluated left to right, so the per-template scan in AllLevelsComplete runs only when this
	/// group has no received reward.
	/// </summary>
	public bool IsComplete(string languageId)
	{
		SaveDataModel model = Singleton<SaveDataManager>.Instance.GetSaveDataModel();
		return model.GetBoardGroupProgress(this).HasReceivedReward || AllLevelsComplete(languageId) || Singleton<BuildConfig>.Instance.GetCurrentBuildProfile().m_unlockAllLevels;
	}

	/// <summary>
	/// Same as IsComplete, but each record is checked with the parameterless IsCompleteFast, which
	/// is not given the template.
	/// </summary>
	public bool IsCompleteFast(string languageId)
	{
		SaveDataModel model = Singleton<SaveDataManager>.Instance.GetSaveDataModel();
		return model.GetBoardGroupProgress(this).HasReceivedReward || AllLevelsCompleteFast(languageId) || Singleton<BuildConfig>.Instance.GetCurrentBuildProfile().m_unlockAllLevels;
	}

	/// <summary>
	/// Starts true and ANDs in each template's state, so an unknown language or an empty template
	/// list counts as complete. The &amp;= does not short-circuit, so every template is still
	/// queried.
	/// </summary>
	public bool AllLevelsComplete(string languageId)
	{
		LanguageGroup lg = GetLanguageGroup(languageId);
		SaveDataModel model = Singleton<SaveDataManager>.Instance.GetSaveDataModel();
		bool complete = true;
		
		if(lg != null)
		{
			foreach(BoardTemplate template in lg.m_boardTemplates)
			{
				BoardTemplateProgress prog = model.GetLevelProgress(this, template);
				complete &= prog.IsComplete(template);
			}
		}
		
		return complete;
	}

	public bool AllLevelsCompleteFast(string languageId)
	{
		LanguageGroup lg = GetLanguageGroup(languageId);
		SaveDataModel model = Singleton<SaveDataManager>.Instance.GetSaveDataModel();
		bool complete = true;
		
		if(lg != null)
		{
			foreach(BoardTemplate template in lg.m_boardTemplates)
			{
				BoardTemplateProgress prog = model.GetLevelProgress(this, template);
				complete &= prog.IsCompleteFast();
			}
		}
		
		return complete;
	}

	/// <summary>
	/// Matches by checksum rather than by reference, so a different template object with the same
	/// checksum is found.
	/// </summary>
	public int IndexOf(string languageId, BoardTemplate bt)
	{
		LanguageGroup lg = GetLanguageGroup(languageId);
		if(lg != null)
		{
			for(int i = 0; i < lg.m_boardTemplates.Length; ++i)
			{
				if(lg.m_boardTemplates[i].GetChecksum() == bt.GetChecksum())
				{
					return i;
				}
			}
		}

		return -1;
	}

	/// <summary>
	/// Unlike IndexOf, this compares with == instead of by checksum.
	/// </summary>
	public bool ContainsBoard(string languageId, BoardTemplate template)
	{
		LanguageGroup lg = GetLanguageGroup(languageId);
		if(lg != null)
		{
			return Array.Exists(lg.m_boardTemplates, delegate(BoardTemplate bt) {return template == bt;});
		}

		return false;
	}

	/// <summary>
	/// Counts array slots, including null entries that IsValidForLanguage would ignore.
	/// </summary>
	public int GetNumBoards(string languageId)
	{
		LanguageGroup lg = GetLanguageGroup(languageId);
		if(lg != null)
		{
			return lg.m_boardTemplates.Length;
		}

		return 0;
	}
}
