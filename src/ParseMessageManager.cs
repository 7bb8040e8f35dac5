/*
 * Fetches this client's messages from the "fetchMessages" cloud function, filters out dismissed
 * ones and notifies listeners through OnAllMessagesRefreshed. Dismissal adds the message to the
 * serialized list, then runs the same cleanup, which also asks the server to delete dismissed
 * messages addressed to the current user.
 */
using Newtonsoft.Json;
using Parse;
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using ZalviZo;
using Prime31;

public class ParseMessageManager : Singleton<ParseMessageManager> {

	public event Action OnAllMessagesRefreshed;
	
	[SerializeField] private ParseMessageList m_dismissedMessages;
	
	private List<ParseMessage> m_messages;
	private bool m_isRefreshing = false;
	
	public List<ParseMessage> AllMessages {
		get {
			return m_messages;
		}
	}

	/// <summary>
	/// Check the messages queued up for this client.
	/// </summary>
	public IEnumerator RefreshMessages() {
		// A refresh that starts while another is running does nothing, so overlapping fetches
		// cannot replace the list mid-cleanup.
		if (m_isRefreshing == false) {
			m_isRefreshing = true;

			var cloudParams = new Dictionary<string,object>();
			cloudParams.Add("versionNumber", VersionNumber.Instance.GetVersionFloatingPointNumber());
			
			
			var cloudCall = new ParseCloudCallWaiter<List<object>>("fetchMessages", cloudParams);
			while (cloudCall.IsDone () == false) {
				yield return null;
			}
			
			// On error the previous list is kept, and cleanup and the event still run.
			if (cloudCall.IsError() == false) {
				m_messages = new List<ParseMessage>();
				
				var receivedParseMessages = cloudCall.GetResult();
				
				foreach (var receivedObject in receivedParseMessages) {
					// The cast depends on the ParseMessage subclass having been registered in
					// Start.
					var pm = (ParseMessage)receivedObject;
					DebugLog.Log("[ParseMessageManager] Got Message: "+pm);
					
					m_messages.Add(pm);
				}
			}
			
			yield return StartCoroutine( CleanUpMessages() );

			if (OnAllMessagesRefreshed != null) {
				OnAllMessagesRefreshed();
			}
			m_isRefreshing = false;
		}
	}

	public IEnumerator DismissMessage( ParseMessage pm ) {
		m_dismissedMessages.AddMessageToList( pm );
		yield return StartCoroutine( CleanUpMessages() );

		if (OnAllMessagesRefreshed != null) {
			OnAllMessagesRefreshed();
		}
	}
	
	private IEnumerator CleanUpMessages() {
		var deletedMessages = new List<string>();
		var dismissedMessages = new List<ParseMessage>();
		// Matches are gathered first and removed in a second loop, because removing from a List
		// while enumerating it throws.
		foreach( var pm in m_messages ) {
			if( m_dismissedMessages.ContainsMessage( pm ) ) {
				// Only messages sent directly to the current user are deleted on the server.
				// Others are only hidden locally.
				if( string.IsNullOrEmpty( pm.ToUserId ) == false && pm.ToUserId == ParseUser.CurrentUser.ObjectId ) {
					deletedMessages.Add( pm.ObjectId );
				}
				
				dismissedMessages.Add( pm );
			}
		}
		foreach( var pm in dismissedMessages ) {
			m_messages.Remove( pm );
		}
		
		#region Delete messages with @me that have been dismissed
		if (deletedMessages.Count > 0) {
			var cloudParams = new Dictionary<string, object>();
			cloudParams.Add("toDelete", deletedMessages);
			var cloudCall = new ParseCloudCallWaiter<Dictionary<string, object>>("deleteParseMessages", cloudParams);
			while (cloudCall.IsDone() == false) {
				yield return null;
			}
		}
		#endregion
	}
	
	
	#region Unity Lifecycle
	private void Awake() {
		// The list is created in Awake so cleanup and AllMessages never see null before the first
		// refresh.
		m_messages = new List<ParseMessage>();
	}
	private void Start () {
		ParseObject.RegisterSubclass<ParseMessage>();		
	}
	#endregion
}
