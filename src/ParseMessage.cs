/*
 * Maps a server-side message object with sender, recipient and a free-form data dictionary. It
 * also offers typed lookups into that data and an optional eligibility check stored as JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

using Parse;
using ZalviZo;

/// <summary>
/// *Parse* Message.
/// </summary>
[ParseClassName("ParseMessage")]
public class ParseMessage : ParseObject
{
	public ParseMessage ()
	{
	}

	[ParseFieldName("toUserId")]
	public string ToUserId {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}

	[ParseFieldName("fromUserId")]
	public string FromUserId {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	
	[ParseFieldName("messageData")]
	public Dictionary<string, object> MessageData {
		get { return GetProperty<Dictionary<string, object>>(); }
		set { SetProperty<Dictionary<string, object>>(value); }
	}

	/// <summary>
	/// Returns true only when the key exists and its value is already of type T. Otherwise value is
	/// default(T), and a null dictionary is also logged.
	/// </summary>
	public bool TryGetMessageData<T>( string key, out T value ) {
		if (MessageData != null) {
			if (MessageData.ContainsKey (key) && MessageData[key] is T ) {
				value = (T)MessageData [key];
				return true;
			}
		} else {
			DebugLog.LogWarning("[ParseMessage] Warning: MessageData is null.");
		}
		value = default(T);
		return false;
	}

	public void DismissMessage()
	{
		// The dismissal runs as a coroutine on the manager singleton, because this object cannot
		// start coroutines itself.
		Singleton<ParseMessageManager>.Instance.StartCoroutine(Singleton<ParseMessageManager>.Instance.DismissMessage(this));
	}

	public bool PassesEligibilityIfExists() {

		string jsonStringValue;
		bool checkPassed = true;
		// Messages without a "MessageCondition" string are eligible. Otherwise every condition in
		// the JSON array must be valid, and a JSON null also passes.
		if (TryGetMessageData<string>("MessageCondition", out jsonStringValue)) {
			
			var conditionArray = JsonConvert.DeserializeObject<EligibilityCondition[]>( jsonStringValue );

			if (conditionArray != null) {
				foreach (var condition in conditionArray) {
					checkPassed &= condition.GetIsValid();
				}
			}
		}
		return checkPassed;
	}
	public override string ToString ()
	{
		string messageDataString = "{";
		if( MessageData != null ) {
			int keyIndex = 0;
			foreach( KeyValuePair<string, object> kvPair in MessageData ) {
				messageDataString += kvPair.Key +" : "+ kvPair.Value;
				// The separator is added after every pair except the last, so two entries give "{a
				// : 1, b : 2".
				if( keyIndex < MessageData.Count-1 ) {
					messageDataString += ", ";
				}
				keyIndex++;
			}
		}
		messageDataString += "}";
		return string.Format ("[ParseMessage: ToUserId={0}, FromUserId={1}, MessageData={2}", ToUserId, FromUserId, messageDataString);
	}

}
