using System;
using UnityEngine;

namespace ZalviZo
{
	/// <summary>
	/// Allows the client to listen to logs called from Unity Debug.Log,Debug.LogWarning,Debug.LogError.
	/// </summary>
	public class DebugLogDelegator : Singleton<DebugLogDelegator> {
		public event Action<string,string,LogType> OnLog;

		void Awake()
		{
			// The threaded event may be raised off the main thread, so OnLog handlers can run
			// there too.
			Application.logMessageReceivedThreaded += LogCallback;
		}

		void OnDestroy()
		{
			// Unsubscribing stops the static event from calling into a destroyed object.
			Application.logMessageReceivedThreaded -= LogCallback;
		}

		void LogCallback(string condition,string stackTrace, LogType type)
		{
			if (OnLog != null)
				OnLog(condition,stackTrace,type);
		}
	}
}
