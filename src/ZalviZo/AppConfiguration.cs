using System.Collections.Generic;
using System.Globalization;

namespace ZalviZo
{
	// Named configuration values from the AppConfig's m_gameConclusionData. Each value is an
	// EligibilityConclusionString, evaluated each time it is read, so its answer follows the
	// player's current eligibility.
	public class AppConfiguration : Singleton<AppConfiguration>
	{
		private Dictionary<string, EligibilityConclusionString> m_values = new Dictionary<string, EligibilityConclusionString>();

		public bool Initialised { get; private set; }

		// A newer AppConfig replaces every value of the previous one.
		public void LoadAppConfiguration(List<EligibilityConclusionStringPairing> pairings)
		{
			m_values.Clear();
			foreach (EligibilityConclusionStringPairing pairing in pairings)
			{
				m_values[pairing.m_keyName] = pairing.m_eligibilityConclusion;
			}
			Initialised = true;
			DebugLog.Log("[AppConfiguration] Loaded " + m_values.Count + " values");
		}

		// Key names come from serialized fields, which may be left empty.
		public bool ContainsConfigurationValue(string key)
		{
			return key != null && m_values.ContainsKey(key);
		}

		public string GetConfigurationString(string key)
		{
			EligibilityConclusionString conclusion;
			if (key != null && m_values.TryGetValue(key, out conclusion))
			{
				return conclusion.GetValue();
			}
			return null;
		}

		public int? GetConfigurationInteger(string key)
		{
			int result;
			if (int.TryParse(GetConfigurationString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
			{
				return result;
			}
			return null;
		}

		public bool? GetConfigurationBool(string key)
		{
			bool result;
			if (bool.TryParse(GetConfigurationString(key), out result))
			{
				return result;
			}
			return null;
		}
	}
}
