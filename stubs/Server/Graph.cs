// Stands in for the Graph API paths the game calls over raw HTTP under "graph/": the player's pending app requests and profile pictures (payment products: GraphProducts).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Server
{
	// Answers for the stand-in Facebook player (Facebook.Unity.StandInPlayer) and the token the Facebook
	// stand-in gave at login. An error is {"error": {"message": ...}}.
	public static class Graph
	{
		public const string AppName = "WordFill";
		public const string AppNamespace = "wordfill";

		// App requests sent to the player, until deleted.
		static readonly List<JObject> s_pending = new List<JObject>();

		// Test hook: a friend sends the player an app request; it waits in me/apprequests. Returns its id.
		public static string SendToPlayer(StandInUser from, string message, string data)
		{
			StandInUser me = StandInPlayer.Me;
			string id = FB.NextId() + "_" + me.Id;
			JObject request = new JObject
			{
				["application"] = new JObject { ["name"] = AppName, ["namespace"] = AppNamespace, ["id"] = FB.AppId },
				["created_time"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss+0000", CultureInfo.InvariantCulture),
				["id"] = id,
				["data"] = data,
				["message"] = message,
				["from"] = new JObject { ["id"] = from.Id, ["name"] = from.Name },
				["to"] = new JObject { ["id"] = me.Id, ["name"] = me.Name },
			};
			lock (s_pending) s_pending.Add(request);
			return id;
		}

		public static void Handle(HttpListenerContext context, string path, string body)
		{
			string method = context.Request.HttpMethod;
			string[] parts = path.Split('/');
			if (path.Length == 0 && context.Request.QueryString["id"] != null)
			{
				GraphProducts.Handle(context, path, body);
				return;
			}
			if (method == "GET" && path == "me/apprequests")
			{
				AccessToken token = AccessToken.CurrentAccessToken;
				if (token == null || context.Request.QueryString["access_token"] != token.TokenString)
				{
					Error(context, 400, "invalid access token");
					return;
				}
				JArray data;
				lock (s_pending) data = new JArray(s_pending);
				Debug.Log("[Graph] GET me/apprequests: " + data.Count + " pending");
				StandInServer.Reply(context, 200, "application/json", new JObject { ["data"] = data }.ToString());
				return;
			}
			if (method == "GET" && parts.Length == 2 && parts[1] == "picture" && StandInPlayer.Find(parts[0]) != null)
			{
				int width = int.Parse(context.Request.QueryString["width"] ?? "50");
				int height = int.Parse(context.Request.QueryString["height"] ?? "50");
				Debug.Log("[Graph] GET " + parts[0] + "/picture " + width + "x" + height);
				StandInServer.Reply(context, 200, "image/png", new Texture2D(width, height).EncodeToPNG());
				return;
			}
			Error(context, 400, "unsupported request");
		}

		internal static void Error(HttpListenerContext context, int status, string message)
		{
			StandInServer.Reply(context, status, "application/json", new JObject { ["error"] = new JObject { ["message"] = message } }.ToString());
		}
	}
}
