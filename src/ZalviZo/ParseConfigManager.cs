/*
 * Keeps the Parse config cached by fetching it at startup and again on each new session, and
 * offers typed lookups into the current config. IsBusy stops a new-session refresh from starting
 * while a fetch is still running.
 */
using Parse;
using System.Collections;
using UnityEngine;
using ZalviZo;
using Prime31;

namespace ZalviZo {
	public class ParseConfigManager : Singleton<ParseConfigManager> {
		
		public ParseConfigManager () {
		}

		public bool IsBusy {
			get;
			private set;
		}
		
		/// <summary>
		/// Returns false without touching result when no config has been fetched yet.
		/// </summary>
		public bool TryGetConfigValue<T>( string configKey, ref T result ) {
			if( ParseConfig.CurrentConfig != null ) {
				return ParseConfig.CurrentConfig.TryGetValue<T>( configKey, out result );
			} else {
				DebugLog.LogWarning("[ParseConfigManager] No CachedConfig available to query.");
				return false;
			}
		}
		
		void Start() {

			NewSessionDetector.Instance.OnNewSessionStart += HandleOnNewSessionStart;

			StartCoroutine(RefreshConfig());
		}

		void HandleOnNewSessionStart() {
			if (IsBusy == false) {
				StartCoroutine (RefreshConfig ());
			}
		}

		IEnumerator RefreshConfig() {
			IsBusy = true;
			var fetch = ParseConfig.GetAsync();
			while (!fetch.IsCompleted) {
				yield return null;
			}
			IsBusy = false;
		}
	}
}
