// Stand-in for the Facebook SDK's FB class: init, the stand-in player's login and logout, Graph calls, app requests, app events and Canvas payments.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.MiniJSON;
using StandIns;
using UnityEngine;

namespace Facebook.Unity
{
	public class AppEvent
	{
		public string Name;
		public Dictionary<string, object> Parameters;
	}

	public static class FB
	{
		static long s_nextId = 1000;

		/// <summary>
		/// AppId starts as a fixed number here, whereas the SDK takes it from the project's
		/// Facebook settings.
		/// </summary>
		public static string AppId { get; set; } = "100000000000001";
		public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;
		public static readonly List<AppEvent> LoggedEvents = new List<AppEvent>();

		internal static string NextId() => (++s_nextId).ToString();

		// The phone keeps the login, its token and permissions, in the data folder until logout.
		static string LoginFile => Path.Combine(Application.persistentDataPath, "FacebookLogin.json");

		public static void Init(InitDelegate onInitComplete)
		{
			AccessToken.CurrentAccessToken = null;
			if (File.Exists(LoginFile))
			{
				var kept = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(LoginFile));
				AccessToken.CurrentAccessToken = new AccessToken((string)kept["token"]);
				StandInPlayer.GrantedPermissions.Clear();
				StandInPlayer.GrantedPermissions.AddRange(((List<object>)kept["permissions"]).Cast<string>());
			}
			Later.Run(() => onInitComplete());
		}

		public static void ActivateApp()
		{
			LogAppEvent(AppEventName.ActivatedApp);
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			LogIn(permissions, callback);
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			LogIn(permissions, callback);
		}

		// The stand-in player accepts the dialog: every asked permission is granted and a new token is made.
		static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			foreach (string p in new[] { "public_profile" }.Concat(permissions ?? Enumerable.Empty<string>()))
				if (!StandInPlayer.GrantedPermissions.Contains(p))
					StandInPlayer.GrantedPermissions.Add(p);
			AccessToken.CurrentAccessToken = new AccessToken(Guid.NewGuid().ToString("N"));
			File.WriteAllText(LoginFile, Json.Serialize(new Dictionary<string, object>
			{
				{ "token", AccessToken.CurrentAccessToken.TokenString }, { "permissions", StandInPlayer.GrantedPermissions },
			}));
			Debug.Log("[Facebook] Logged in as " + StandInPlayer.Me.Name + " (" + string.Join(",", StandInPlayer.GrantedPermissions) + ")");
			string raw = Json.Serialize(new Dictionary<string, object>
			{
				{ "user_id", StandInPlayer.Me.Id },
				{ "access_token", AccessToken.CurrentAccessToken.TokenString },
				{ "granted_permissions", string.Join(",", StandInPlayer.GrantedPermissions) },
			});
			Later.Run(() => callback(new Result(raw)));
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
			File.Delete(LoginFile);
			Debug.Log("[Facebook] Logged out");
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData)
		{
			Graph.Call(query, method, formData, null, callback);
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData)
		{
			Graph.Call(query, method, null, formData, callback);
		}

		public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			SendRequest(message, to, data, title, callback);
		}

		public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			SendRequest(message, to, data, title, callback);
		}

		// With no recipients given, the stand-in player picks all their friends; with none to pick, the dialog is cancelled.
		// A recipient who is not a friend fails the request with a plain text error, as the SDK's dialogs do.
		static void SendRequest(string message, IEnumerable<string> to, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			List<string> recipients = to != null ? to.ToList() : StandInPlayer.Friends.ConvertAll(f => f.Id);
			if (recipients.Exists(r => !StandInPlayer.Friends.Exists(f => f.Id == r)))
			{
				Later.Run(() => callback(new Result(null, "Invalid recipient")));
				return;
			}
			if (recipients.Count == 0)
			{
				Later.Run(() => callback(new Result("{\"cancelled\":true}", null, true)));
				return;
			}
			string id = NextId();
			Debug.Log("[Facebook] App request " + id + " \"" + title + "\": \"" + message + "\" to " + string.Join(",", recipients));
			string raw = Json.Serialize(new Dictionary<string, object> { { "request", id }, { "to", recipients } });
			Later.Run(() => callback(new Result(raw)));
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			LoggedEvents.Add(new AppEvent { Name = logEvent, Parameters = parameters });
			Debug.Log("[Facebook] App event " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : "") + (parameters != null ? " " + Json.Serialize(parameters) : ""));
		}

		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
		{
			var all = parameters != null ? new Dictionary<string, object>(parameters) : new Dictionary<string, object>();
			all[AppEventParameterName.Currency] = currency;
			LogAppEvent(AppEventName.Purchased, logPurchase, all);
		}

		public static class Canvas
		{
			public class Payment
			{
				public long Id;
				public string Product;
				public string Status;
			}

			// Test hook: the next Pay is paid (completed) instead of cancelled by the player.
			public static bool NextPayPaid;
			public static readonly List<Payment> Payments = new List<Payment>();

			public static void Pay(string product, string action, int quantity, int? quantityMin, int? quantityMax, string requestId, string pricepointId, string testCurrency, FacebookDelegate<IPayResult> callback)
			{
				Debug.Log("[Facebook] Canvas.Pay " + action + " " + quantity + " x " + product + (NextPayPaid ? ": paid" : ": cancelled"));
				if (!NextPayPaid)
				{
					Later.Run(() => callback(new Result("{\"cancelled\":true}", null, true)));
					return;
				}
				NextPayPaid = false;
				var payment = new Payment { Id = long.Parse(NextId()), Product = product, Status = "completed" };
				Payments.Add(payment);
				string raw = Json.Serialize(new Dictionary<string, object>
				{
					{ "payment_id", payment.Id }, { "quantity", quantity.ToString() }, { "status", payment.Status },
				});
				Later.Run(() => callback(new Result(raw)));
			}
		}
	}
}
