// Stand-in for the Facebook SDK's result types, delegates, enums, access token and app-event names (Facebook.Unity).
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }
	public enum OGActionType { SEND, ASKFOR, TURN }

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}
	public interface IGraphResult : IResult { }
	public interface ILoginResult : IResult { }
	public interface IAppRequestResult : IResult { }
	public interface IPayResult : IResult { }

	// One result class serves every call: the raw JSON text, its dictionary, and the error text if any.
	class Result : IGraphResult, ILoginResult, IAppRequestResult, IPayResult
	{
		public Result(string rawResult, string error = null, bool cancelled = false)
		{
			RawResult = rawResult;
			Error = error;
			Cancelled = cancelled;
			ResultDictionary = (rawResult == null ? null : MiniJSON.Json.Deserialize(rawResult) as IDictionary<string, object>) ?? new Dictionary<string, object>();
		}

		public string Error { get; }
		public IDictionary<string, object> ResultDictionary { get; }
		public string RawResult { get; }
		public bool Cancelled { get; }
	}

	public class AccessToken
	{
		internal AccessToken(string tokenString) { TokenString = tokenString; }

		// Null while logged out.
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string TokenString { get; }
	}

	public static class AppEventName
	{
		public const string ActivatedApp = "fb_mobile_activate_app";
		public const string AchievedLevel = "fb_mobile_level_achieved";
		public const string Purchased = "fb_mobile_purchase";
	}

	public static class AppEventParameterName
	{
		public const string Level = "fb_level";
		public const string Currency = "fb_currency";
	}

	public static class DictionaryExtensions
	{
		// True when the key is present and its value is a T.
		public static bool TryGetValue<T>(this IDictionary<string, object> dictionary, string key, out T value)
		{
			object obj;
			if (dictionary.TryGetValue(key, out obj) && obj is T)
			{
				value = (T)obj;
				return true;
			}
			value = default(T);
			return false;
		}
	}
}
