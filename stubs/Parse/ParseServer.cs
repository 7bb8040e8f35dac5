// Stand-in for the Parse server and the game's cloud code: an in-process object store and the cloud functions the game calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Parse
{
	public static class ParseServer
	{
		static readonly object s_lock = new object();
		static Dictionary<string, Dictionary<string, JObject>> s_classes;
		static readonly HashSet<long> s_dismissedPayments = new HashSet<long>();
		static JObject s_rates;
		static int s_nextId;
		static string s_userId;
		static readonly JObject s_config = new JObject();

		// The data files of stubs/Parse, embedded in the assembly.
		static string DataFile(string name)
		{
			using (var reader = new StreamReader(typeof(ParseServer).Assembly.GetManifestResourceStream("Parse." + name)))
				return reader.ReadToEnd();
		}

		// The store, with the downloadable assets of assets.json loaded on first use.
		static Dictionary<string, Dictionary<string, JObject>> Classes
		{
			get
			{
				if (s_classes == null)
				{
					s_classes = new Dictionary<string, Dictionary<string, JObject>>();
					foreach (JObject asset in ParseCodec.Parse(DataFile("assets.json")))
						Store("DownloadableAsset", (string)asset["objectId"], asset);
				}
				return s_classes;
			}
		}

		static string Store(string className, string objectId, JObject fields)
		{
			Dictionary<string, JObject> table;
			if (!Classes.TryGetValue(className, out table))
				Classes[className] = table = new Dictionary<string, JObject>();
			objectId = objectId ?? "obj" + (++s_nextId).ToString("D7");
			fields.Remove("objectId");
			table[objectId] = fields;
			return objectId;
		}

		static IEnumerable<JObject> Objects(string className)
		{
			Dictionary<string, JObject> table;
			if (!Classes.TryGetValue(className, out table))
				yield break;
			foreach (KeyValuePair<string, JObject> kv in table)
			{
				var json = new JObject { ["__type"] = "Object", ["className"] = className, ["objectId"] = kv.Key };
				json.Merge(kv.Value);
				yield return json;
			}
		}

		public static string CurrentUserId
		{
			get
			{
				lock (s_lock)
					return s_userId = s_userId ?? Store("_User", null, new JObject());
			}
		}

		// Test hook: a message waiting on the server (toUserId null for every user).
		public static string AddMessage(string toUserId, string fromUserId, Dictionary<string, object> messageData)
		{
			lock (s_lock)
				return Store("ParseMessage", null, new JObject { ["toUserId"] = toUserId, ["fromUserId"] = fromUserId, ["messageData"] = ParseCodec.Encode(messageData) });
		}

		// Test hook: a value of the app's config, as set on the Parse dashboard.
		public static void SetConfig(string key, object value)
		{
			lock (s_lock)
				s_config[key] = ParseCodec.Encode(value);
		}

		internal static string GetConfig()
		{
			lock (s_lock)
			{
				Debug.Log("[Parse] Config fetched: " + s_config.ToString(Newtonsoft.Json.Formatting.None));
				return s_config.ToString(Newtonsoft.Json.Formatting.None);
			}
		}

		internal static string Save(string className, string objectId, string fieldsJson)
		{
			lock (s_lock)
				return Store(className, objectId, (JObject)ParseCodec.Parse(fieldsJson));
		}

		internal static string Fetch(string className, string objectId)
		{
			lock (s_lock)
			{
				JObject json = Objects(className).FirstOrDefault(o => (string)o["objectId"] == objectId);
				if (json == null)
					throw new InvalidOperationException("Object not found: " + className + " " + objectId);
				return json.ToString(Newtonsoft.Json.Formatting.None);
			}
		}

		// Answers {"result": ...}; an unknown function or bad arguments throw, as a failed call.
		internal static string CallFunction(string name, string parametersJson)
		{
			var args = (JObject)ParseCodec.Parse(parametersJson);
			Debug.Log("[Parse] Cloud function " + name + " " + parametersJson);
			JToken result;
			lock (s_lock)
			{
				switch (name)
				{
					case "getItemsToDownloadSpecifyAB": result = ItemsToDownload(args); break;
					case "convertCurrency": result = ConvertCurrency((double)args["cost"], (string)args["currencyCode"]); break;
					case "fetchMessages": result = new JArray(Objects("ParseMessage").Where(ForCurrentUser)); break;
					case "deleteParseMessages": result = DeleteMessages(args["toDelete"].Select(t => (string)t)); break;
					case "verifyFacebookPayment": result = new JObject { ["verified"] = CompletedPayment((long)args["paymentId"], (string)args["productUrl"]) != null }; break;
					case "waitForPaymentCompletion": result = WaitForPayment((long)args["paymentId"], (string)args["productId"]); break;
					case "dismissTransactionUpdate": result = DismissTransactionUpdate((long)args["paymentId"]); break;
					default: throw new InvalidOperationException("Invalid function: " + name);
				}
			}
			return new JObject { ["result"] = result }.ToString(Newtonsoft.Json.Formatting.None);
		}

		// Every asset outside an A/B test, and those of the groups the player is in, followed by the names of those groups.
		static JToken ItemsToDownload(JObject args)
		{
			var groups = args["abGroupsSet"].Select(t => (string)t).ToList();
			var result = new JArray();
			var usedGroups = new List<string>();
			foreach (JObject asset in Objects("DownloadableAsset"))
			{
				string tag = (string)asset["abTestTag"];
				if (string.IsNullOrEmpty(tag) || groups.Contains(tag))
				{
					result.Add(asset);
					if (!string.IsNullOrEmpty(tag) && !usedGroups.Contains(tag))
						usedGroups.Add(tag);
				}
			}
			foreach (string tag in usedGroups)
				result.Add(tag);
			return result;
		}

		// rates.json holds the units of each currency to one US dollar.
		static JToken ConvertCurrency(double cost, string currencyCode)
		{
			s_rates = s_rates ?? (JObject)ParseCodec.Parse(DataFile("rates.json"));
			JToken rate = s_rates[currencyCode];
			if (rate == null)
				throw new InvalidOperationException("Unknown currency: " + currencyCode);
			return cost / (double)rate;
		}

		static bool ForCurrentUser(JObject message)
		{
			string to = (string)message["toUserId"];
			return string.IsNullOrEmpty(to) || to == CurrentUserId;
		}

		static JToken DeleteMessages(IEnumerable<string> ids)
		{
			Dictionary<string, JObject> table;
			int deleted = 0;
			if (Classes.TryGetValue("ParseMessage", out table))
				foreach (string id in ids)
					if (table.ContainsKey(id) && (string)table[id]["toUserId"] == CurrentUserId && table.Remove(id))
						deleted++;
			return new JObject { ["deleted"] = deleted };
		}

		// A payment the Facebook stand-in took as completed, for this product when one is given.
		static FB.Canvas.Payment CompletedPayment(long paymentId, string product)
		{
			return FB.Canvas.Payments.Find(p => p.Id == paymentId && p.Status == "completed" && (product == null || p.Product == product));
		}

		static JToken WaitForPayment(long paymentId, string product)
		{
			if (CompletedPayment(paymentId, product) == null)
				throw new InvalidOperationException("Payment " + paymentId + " did not complete");
			return new JObject { ["status"] = "completed" };
		}

		// A completed payment leaves one transaction update until it is dismissed.
		static JToken DismissTransactionUpdate(long paymentId)
		{
			return new JObject { ["dismissed"] = CompletedPayment(paymentId, null) != null && s_dismissedPayments.Add(paymentId) };
		}
	}
}
