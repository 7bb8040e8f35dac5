// Stands in for UnityEngine.PlayerPrefs: typed key/values kept in PlayerPrefs.json in the data folder, written on Save.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_values;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_values == null)
				{
					s_values = new Dictionary<string, object>();
					if (File.Exists(FilePath))
						foreach (KeyValuePair<string, object> kv in JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)))
							s_values[kv.Key] = kv.Value is long l ? (int)l : kv.Value is double d ? (float)d : kv.Value;
				}
				return s_values;
			}
		}

		// Drops what is in memory, so the next access reads the file again (a restart of the app).
		public static void Reload()
		{
			s_values = null;
		}

		public static void DeleteAll() => Values.Clear();
		public static void DeleteKey(string key) => Values.Remove(key);
		public static bool HasKey(string key) => Values.ContainsKey(key);

		public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

		public static void SetFloat(string key, float value) => Values[key] = value;
		public static void SetInt(string key, int value) => Values[key] = value;
		public static void SetString(string key, string value) => Values[key] = value;

		/// <summary>
		/// Changes reach the file only through this call in this stub; Unity also writes them
		/// automatically when the application quits.
		/// </summary>
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
		}
	}
}
