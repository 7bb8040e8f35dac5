// Stands in for the game maker's backend under "api/": users and sessions, the coin wallet, the catalogue and the event log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
	// Requests are form posts with the JSON request in "data" and its HMAC-SHA256 (shared key, hex) in
	// "signature". Answers are JSON with "status" "OK", or "ERROR" and a "message". A request without a
	// valid session (outside user/*) gets 401, as it has not been handled.
	public static class Backend
	{
		class Account
		{
			public long userId;
			public string deviceId;
			public string session;
			public long coins;
		}

		// Catalogue, starting coins, A/B test groups, settings, and the Facebook payment products (GraphProducts).
		public static string DataFile = Path.Combine(AppContext.BaseDirectory, "Server", "backend.json");

		static readonly Dictionary<long, Account> s_accounts = new Dictionary<long, Account>();
		static long s_lastUserId;
		static JObject s_data;
		// The store transactions the billing stand-ins issued for paid purchases, until credited.
		static readonly HashSet<string> s_paidTransactions = new HashSet<string>();
		// The Facebook payments (Canvas stand-in) credited so far.
		static readonly HashSet<long> s_creditedPayments = new HashSet<long>();

		// Where the accounts are kept between runs of the host, as a server keeps them (null: in memory only).
		public static string StateFile;

		public static void Reset()
		{
			lock (s_accounts) s_accounts.Clear();
		}

		// A billing stand-in's word that a purchase was paid, as the store would confirm it.
		public static void PaidTransaction(string transaction)
		{
			lock (s_paidTransactions) s_paidTransactions.Add(transaction);
		}

		public static void Handle(HttpListenerContext context, string path, string body)
		{
			var form = HttpUtility.ParseQueryString(body);
			string data = form["data"];
			string signature = data == null ? null : Convert.ToHexString(HMACSHA256.HashData(Convert.FromHexString(StandInServer.SharedKeyHex), Encoding.UTF8.GetBytes(data)));
			int status;
			JObject reply;
			if (signature == null || !signature.Equals(form["signature"], StringComparison.OrdinalIgnoreCase))
			{
				status = 403;
				reply = Error("bad signature");
			}
			else
			{
				lock (s_accounts)
				{
					if (StateFile != null && s_accounts.Count == 0 && File.Exists(StateFile))
					{
						foreach (Account kept in JsonConvert.DeserializeObject<List<Account>>(File.ReadAllText(StateFile)))
						{
							s_accounts[kept.userId] = kept;
							s_lastUserId = Math.Max(s_lastUserId, kept.userId);
						}
					}
					status = Answer(path, JObject.Parse(data), out reply);
					if (StateFile != null)
					{
						File.WriteAllText(StateFile, JsonConvert.SerializeObject(s_accounts.Values));
					}
				}
			}
			UnityEngine.Debug.Log("[Server] " + path + " " + status + " " + ((string)reply["message"] ?? (string)reply["status"]));
			StandInServer.Reply(context, status, "application/json", reply.ToString());
		}

		static int Answer(string path, JObject request, out JObject reply)
		{
			string deviceId = (string)request.SelectToken("user.deviceId");
			switch (path)
			{
				case "user/device":
					foreach (Account known in s_accounts.Values)
					{
						if (!string.IsNullOrEmpty(deviceId) && known.deviceId == deviceId)
						{
							reply = SessionUser(known);
							return 200;
						}
					}
					reply = Error("unknown device");
					return 200;
				case "user/autoRegister":
					Account created = new Account { userId = ++s_lastUserId, deviceId = deviceId, coins = (long)Data["initialCoins"] };
					s_accounts[created.userId] = created;
					reply = SessionUser(created);
					return 200;
				case "user/login":
					long loginId = (long?)request.SelectToken("user.userId") ?? 0;
					if (!s_accounts.ContainsKey(loginId))
					{
						reply = Error("unknown username");
						return 200;
					}
					reply = SessionUser(s_accounts[loginId]);
					return 200;
			}
			Account account;
			if (!s_accounts.TryGetValue((long?)request["userId"] ?? 0, out account) || account.session == null || account.session != (string)request["session"])
			{
				reply = Error("invalid session");
				return 401;
			}
			switch (path)
			{
				case "commerce/readDetails":
					reply = Ok(new JObject { ["products"] = Data["products"], ["awards"] = Data["awards"], ["offers"] = Data["offers"] });
					return 200;
				case "commerce/getBalance":
					reply = Ok(new JObject { ["currency"] = 1, ["amount"] = account.coins });
					return 200;
				case "commerce/purchase":
					reply = Purchase(account, request);
					return 200;
				case "game/common/settings":
					reply = Ok(new JObject { ["adConfigId"] = request["adConfigId"], ["values"] = Data["settings"] });
					return 200;
			}
			if (path.StartsWith("game/genius/") || path.StartsWith("game/common/"))
			{
				reply = Ok(new JObject());
				return 200;
			}
			reply = Error("unknown path " + path);
			return 404;
		}

		// Without a receipt the product's coin price is taken; a receipt must be of a paid store transaction not yet
		// credited. Either way the product's wallet amount is credited. Store products (type 2) need a receipt.
		static JObject Purchase(Account account, JObject request)
		{
			string name = (string)request.SelectToken("product.name");
			JObject product = null;
			foreach (JObject known in Data["products"])
			{
				if ((string)known["name"] == name)
				{
					product = known;
				}
			}
			if (product == null)
			{
				return Error("unknown product");
			}
			string receipt = (string)request["receipt"];
			if (string.IsNullOrEmpty(receipt))
			{
				if ((int)product["type"] == 2)
				{
					return Error("receipt required");
				}
				long price = 0;
				foreach (JToken productPrice in product["prices"])
				{
					if ((string)productPrice["currency"] == (string)request["currency"])
					{
						price = (long)productPrice["amount"];
					}
				}
				if (price > account.coins)
				{
					return Error("insufficient funds");
				}
				account.coins -= price;
			}
			else if (!ClaimPaidTransaction(receipt, name))
			{
				return Error("receipt not paid");
			}
			account.coins += (long?)product.SelectToken("walletAmount.amount") ?? 0;
			return Ok(new JObject { ["userId"] = account.userId });
		}

		// The receipt is the base64 of the store's signed data and signature (IAPOffers.GetVerificationString); the
		// signed data names the transaction: Google Play's orderId or Amazon's receiptId. The web store's receipt has
		// none: its transaction is a completed Facebook payment of the product's URL ("facebookProducts"). True once
		// for each paid one.
		static bool ClaimPaidTransaction(string receipt, string product)
		{
			JObject sent = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(receipt)));
			string signedData = (string)sent["SKPaymentTransactionReceiptSignedData"];
			if (signedData == null)
			{
				lock (s_creditedPayments)
				{
					Facebook.Unity.FB.Canvas.Payment payment = Facebook.Unity.FB.Canvas.Payments.Find(p => p.Status == "completed"
						&& (string)Data["facebookProducts"][p.Product]?["product"] == product && !s_creditedPayments.Contains(p.Id));
					return payment != null && s_creditedPayments.Add(payment.Id);
				}
			}
			JObject signed = JObject.Parse(signedData);
			string transaction = (string)signed["orderId"] ?? (string)signed["receiptId"];
			lock (s_paidTransactions) return transaction != null && s_paidTransactions.Remove(transaction);
		}

		static JObject SessionUser(Account account)
		{
			account.session = Guid.NewGuid().ToString("N");
			return Ok(new JObject { ["userId"] = account.userId, ["session"] = account.session, ["deviceId"] = account.deviceId, ["abTests"] = Data["abTests"] });
		}

		static JObject Ok(JObject reply)
		{
			reply["status"] = "OK";
			return reply;
		}

		static JObject Error(string message)
		{
			return new JObject { ["status"] = "ERROR", ["message"] = message };
		}

		internal static JObject Data
		{
			get
			{
				if (s_data == null)
				{
					s_data = JObject.Parse(File.ReadAllText(DataFile));
				}
				return s_data;
			}
		}
	}
}
