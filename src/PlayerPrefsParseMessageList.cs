/*
 * A ParseMessageList storing message ObjectIds as one JSON array under a single PlayerPrefs key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

// Keeps the ids of dismissed messages in PlayerPrefs, so they stay dismissed across runs.
public class PlayerPrefsParseMessageList : ParseMessageList
{
	private static string s_playerPrefsKey = "DismissedParseMessages";

	private List<string> m_dismissedIds;

	/// <summary>
	/// False if the id is already stored; otherwise it is added to the cached list and the whole
	/// list is rewritten and saved.
	/// </summary>
	public override bool AddMessageToList(ParseMessage pm)
	{
		List<string> dismissedIds = GetDismissedIds();
		if(dismissedIds.Contains(pm.ObjectId))
		{
			return false;
		}

		dismissedIds.Add(pm.ObjectId);
		PlayerPrefsWrapper.SetString(s_playerPrefsKey, JsonConvert.SerializeObject(dismissedIds));
		PlayerPrefsWrapper.Save();
		return true;
	}

	public override bool ContainsMessage(ParseMessage pm)
	{
		return GetDismissedIds().Contains(pm.ObjectId);
	}

	/// <summary>
	/// PlayerPrefs is read only on the first call; later calls return the cached list.
	/// </summary>
	private List<string> GetDismissedIds()
	{
		if(m_dismissedIds == null)
		{
			m_dismissedIds = new List<string>();
			if(PlayerPrefsWrapper.HasKey(s_playerPrefsKey))
			{
				m_dismissedIds = JsonConvert.DeserializeObject<List<string>>(PlayerPrefsWrapper.GetString(s_playerPrefsKey));
			}
		}
		return m_dismissedIds;
	}
}
