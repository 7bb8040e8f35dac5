/*
 * Calls a Parse cloud function and retries failures, so a coroutine can poll IsDone and then read
 * either the result or the error text.
 */
using System.Threading.Tasks;
using Parse;
using System.Collections.Generic;
using ZalviZo;

namespace ZalviZo {
	
	public class ParseCloudCallWaiter<T> {
		
		private T m_result;
		private string m_cloudMethod;
		private Dictionary<string, object> m_cloudParams;
		private int m_attempts;

		private bool m_done;
		private bool m_errored;
		private string m_error;

		public ParseCloudCallWaiter( string cloudMethod ) : this( cloudMethod, new Dictionary<string, object>() ) {
		}

		public ParseCloudCallWaiter( string cloudMethod, Dictionary<string, object> cloudParams ) {
			// Set before the first call starts. Changing MaxAttempts afterwards still affects
			// later retries.
			MaxAttempts = 3;
			m_cloudMethod = cloudMethod;
			m_cloudParams = cloudParams;
			ParseCloud.CallFunctionAsync<T>(cloudMethod, cloudParams).ContinueWith(HandleResult);
		}

		public int MaxAttempts {
			get;
			set;
		}

		void HandleResult( Task<T> task ) {
			bool successfulResponse = task.IsCanceled == false && task.IsFaulted == false;
			if( successfulResponse == true ) {
				m_result = task.Result;
				m_done = true;
				m_errored = false;
			} else if( m_attempts < MaxAttempts ) {
				m_attempts++;
				ParseCloud.CallFunctionAsync<T>(m_cloudMethod, m_cloudParams).ContinueWith(HandleResult);
			} else {
				DebugLog.LogWarning( "ParseCloudCallWaiter<"+ typeof(T) +">("+ m_cloudMethod  + ") Call Failed. task.IsCanceled: "+task.IsCanceled+" task.IsFaulted:"+task.IsFaulted );
				DebugLog.LogWarning( task.Exception );
				// A cancelled task has no exception, so the error text is "Cancelled".
				m_error = task.Exception != null ? task.Exception.ToString() : "Cancelled";
				m_done = true;
				m_errored = true;
			}
		}

		public bool IsDone() {
			return m_done;
		}

		public bool IsError() {
			return m_errored;
		}

		public T GetResult() {
			return m_result;
		}

		public string GetError() {
			return m_error;
		}
	}
}
