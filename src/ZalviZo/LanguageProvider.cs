using System.Collections.Generic;

namespace ZalviZo
{
	// Named texts of the selected language. The LanguageData JSON maps each export group to its
	// rows, one row per TextItem: { "<group>": [ { "key": "...", "value": "...", "tag": "...", "notes": "..." } ] }.
	public class LanguageProvider : Singleton<LanguageProvider>
	{
		private Dictionary<string, string> m_namedTexts = new Dictionary<string, string>();

		// Replaces the previous language; a key in several groups keeps its last value.
		public void SetUpFromJSON(Dictionary<string, List<Dictionary<string, string>>> data)
		{
			m_namedTexts.Clear();
			foreach (List<Dictionary<string, string>> group in data.Values)
			{
				foreach (Dictionary<string, string> row in group)
				{
					string key;
					string value;
					if (row.TryGetValue("key", out key) && row.TryGetValue("value", out value))
					{
						m_namedTexts[key] = value;
					}
				}
			}
			DebugLog.Log("[LanguageProvider] Loaded " + m_namedTexts.Count + " named texts");
		}

		// Never null, since callers format or upper-case the result: an unknown key gives itself.
		public string GetNamedTextImmediate(string key)
		{
			string text;
			if (key != null && m_namedTexts.TryGetValue(key, out text))
			{
				return text;
			}
			return key ?? string.Empty;
		}
	}
}
