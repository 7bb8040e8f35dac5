/*
 * Starts a batch fetch of Parse objects and exposes polling flags for coroutines. With force set,
 * every object is fetched; otherwise only those that need it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Parse;
using ZalviZo;

namespace ZalviZo {
	public class ParseBatchFetchWaiter<T> where T : ParseObject {
		
		/// <summary>
		/// Volatile because the continuation writes these flags on another thread while the caller
		/// polls them.
		/// </summary>
		private volatile bool m_finished;
		private volatile bool m_successful;
		
		public ParseBatchFetchWaiter( List<T> objectsToFetch, bool force ) {
			if (force == true) {
				ParseObject.FetchAllAsync (objectsToFetch).ContinueWith (FetchComplete);
			} else {
				ParseObject.FetchAllIfNeededAsync(objectsToFetch).ContinueWith(FetchComplete);
			}
		}
		
		public bool IsFinished() {
			return m_finished;
		}
		
		public bool WasSuccessful() {
			return m_successful;
		}
		
		void FetchComplete(Task complete) {
			if( complete.IsFaulted == true || complete.IsCanceled == true ) {
				m_successful = false;
				DebugLog.Log( complete.Exception );
			}else {
				m_successful = true;
			}
			m_finished = true;
		}
	}
}
