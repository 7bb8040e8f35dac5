/*
 * Starts saving a batch of Parse objects and exposes finished and success flags that a coroutine
 * can poll until the save task completes.
 */
using Parse;
using System.Threading.Tasks;

namespace ZalviZo {

	public class ParseBatchSendWaiter<T> where T : ParseObject {
		
		private bool m_finished;
		private bool m_successful;
		
		public ParseBatchSendWaiter( System.Collections.Generic.List<T> objectsToSend ) {
			ParseObject.SaveAllAsync<T>(objectsToSend).ContinueWith(SaveComplete);
		}
		
		public bool IsFinished() {
			return m_finished;
		}
		
		public bool WasSuccessful() {
			return m_successful;
		}
		
		void SaveComplete(Task complete) {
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
