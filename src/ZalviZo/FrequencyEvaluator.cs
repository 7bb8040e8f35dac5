/*
 * Counts how many times each named action has been completed and keeps the counts as JSON in
 * player prefs. From configured frequency, delay and limit values, it decides whether an action
 * should fire at its current count. Start loads the stored counts and writes them straight back.
 * CompleteAction increments a count and saves it, while EvaluateAction only reads.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalviZo {
	public class FrequencyEvaluator : Singleton<FrequencyEvaluator>
	{
		[SerializeField]
		private bool m_debug;

		public static string s_playerPrefKey = "FrequencyData";
		private Dictionary<string, int> m_frequencyData;

		// Use this for initialization
		void Start () {
			m_frequencyData = GetFrequencyData();
			
			SaveFrequencyProgress();
		}
		
		public Dictionary<string, int> GetFrequencyData() {	
			if(PlayerPrefsWrapper.HasKey(s_playerPrefKey)){
				string rawValue = PlayerPrefsWrapper.GetString(s_playerPrefKey);
				
				// An empty or literal "null" string, as left by DeleteProgress or by serialising a
				// null map, yields an empty map.
				if(string.IsNullOrEmpty( rawValue ) || string.Compare(rawValue, "null")==0) {					
					return new Dictionary<string, int>();
				}
				else { 
					Dictionary<string, int> deserilizedObject = JsonConvert.DeserializeObject<Dictionary<string, int>> ( rawValue );
					
					if(deserilizedObject == null) {
						deserilizedObject = new Dictionary<string, int>();
					}
					
					return deserilizedObject;
				}
			}
			
			
			return new Dictionary<string, int>();
		}
		
		public void DeleteProgress() {
			if(PlayerPrefsWrapper.HasKey(s_playerPrefKey)){
				PlayerPrefsWrapper.SetString(s_playerPrefKey, string.Empty);
				PlayerPrefsWrapper.Save();
			}

			m_frequencyData = GetFrequencyData();
		}
		
		public void SaveFrequencyProgress() {
			string rawValue = JsonConvert.SerializeObject(m_frequencyData);
			
			PlayerPrefsWrapper.SetString(s_playerPrefKey, rawValue);
			PlayerPrefsWrapper.Save();
		}
		
		public void CompleteAction(string action) {
			int currentValue = -1;
			// TryGetValue sets the out value to 0 when the action is missing, so the first
			// completion stores 1.
			m_frequencyData.TryGetValue(action, out currentValue);
			
			currentValue++;

			if(m_debug) {
				DebugLog.Log("[FrequencyEvaluator] CompleteAction:\"" + action + "\" == " + currentValue);
			}

			m_frequencyData[action] = currentValue;
			SaveFrequencyProgress();
		}
		
		public bool EvaluateAction(string action) {
			//config values
			int frequency = 0;
			if(Singleton<AppConfiguration>.Instance.GetConfigurationInteger( action + "_FREQ")!=null)
				frequency = Singleton<AppConfiguration>.Instance.GetConfigurationInteger( action + "_FREQ").Value ;
			int delay = 0;
			if(Singleton<AppConfiguration>.Instance.GetConfigurationInteger( action + "_DELAY")!=null)
				delay = Singleton<AppConfiguration>.Instance.GetConfigurationInteger( action + "_DELAY").Value ;
			// A missing _FREQ leaves frequency at 0, which makes the result false; a missing
			// _DELAY or _LIMIT means no delay and no cap.
			int limit = int.MaxValue;
			if(Singleton<AppConfiguration>.Instance.GetConfigurationInteger( action + "_LIMIT")!=null)
				limit = Singleton<AppConfiguration>.Instance.GetConfigurationInteger( action + "_LIMIT").Value ;
			
			//user info
			int userValue = 0;
			m_frequencyData.TryGetValue(action, out userValue);
	
			if(m_debug) {
				DebugLog.Log("[FrequencyEvaluator] EvaluateAction(" + action + ") (" 
				             + userValue + " >= " + delay + ") && ((" 
				             + userValue + "-" + delay + ") % " + frequency + " == 0) && (" 
				             + userValue + " < " + limit + ") == " + (frequency > 0 && userValue >= delay && (userValue - delay) % frequency == 0 && userValue < limit) );
			}

			// Example: delay 2, frequency 3 and limit 10 give true at counts 2, 5 and 8 and false
			// at 11; checking frequency first avoids a modulo by zero.
			return (frequency>0)?(userValue >= delay && (userValue - delay) % frequency == 0 && userValue < limit):false;
		}
	}
}
