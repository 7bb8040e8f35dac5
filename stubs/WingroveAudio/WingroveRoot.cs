// Stands in for WingroveAudio's WingroveRoot: the scene's audio root, recording and printing the events posted to it.
using System.Collections.Generic;
using UnityEngine;

namespace WingroveAudio
{
	// The host puts one in the scene. Every event other than the two mixer events is a sound effect, and
	// after "MuteSFX" sound effects are not played (nor recorded) until "UnmuteSFX".
	public class WingroveRoot : MonoBehaviour
	{
		public static readonly List<string> Told = new List<string>();
		static WingroveRoot s_instance;
		bool m_sfxMuted;

		public static WingroveRoot Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = (WingroveRoot)FindObjectOfType(typeof(WingroveRoot));
				}
				return s_instance;
			}
		}

		public void PostEvent(string eventName)
		{
			if (eventName == "MuteSFX" || eventName == "UnmuteSFX")
			{
				m_sfxMuted = eventName == "MuteSFX";
			}
			else if (m_sfxMuted)
			{
				return;
			}
			Told.Add(eventName);
			Debug.Log("[WingroveAudio] " + eventName);
		}
	}
}
