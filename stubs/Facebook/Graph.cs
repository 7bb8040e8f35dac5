// Stand-in for the Graph API behind FB.API: the stand-in player's nodes and the app's scores answered in-process, any other node sent by HTTP to graph.facebook.com through the URL map.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Facebook.MiniJSON;
using StandIns;
using UnityEngine;

namespace Facebook.Unity
{
	static class Graph
	{
		const string Host = "https://graph.facebook.com/";
		static readonly HttpClient s_http = new HttpClient();

		internal static void Call(string query, HttpMethod method, IDictionary<string, string> form, WWWForm wwwForm, FacebookDelegate<IGraphResult> callback)
		{
			if (!FB.IsLoggedIn)
			{
				Later.Run(() => callback(Error("not logged in")));
				return;
			}
			string path = query.TrimStart('/');
			var args = new Dictionary<string, string>();
			int at = path.IndexOf('?');
			if (at >= 0)
			{
				foreach (string pair in path.Substring(at + 1).Split('&'))
				{
					string[] kv = pair.Split(new[] { '=' }, 2);
					args[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
				}
				path = path.Substring(0, at);
			}
			string[] parts = path.Split('/');
			StandInUser user = StandInPlayer.Find(parts[0]);
			if (user == null && parts[0] != FB.AppId)
			{
				Send(query, method, form, wwwForm, callback);
				return;
			}
			Result result;
			string token;
			if (args.TryGetValue("access_token", out token) && token != AccessToken.CurrentAccessToken.TokenString)
				result = Error("invalid access token");
			else
				result = Answer(user, parts, args, method, form, wwwForm);
			Later.Run(() => callback(result));
		}

		static Result Answer(StandInUser user, string[] parts, Dictionary<string, string> args, HttpMethod method, IDictionary<string, string> form, WWWForm wwwForm)
		{
			StandInUser me = StandInPlayer.Me;
			string edge = parts.Length > 1 ? parts[1] : null;
			string fields;
			args.TryGetValue("fields", out fields);
			if (user != null && edge == null && method == HttpMethod.GET)
			{
				string bad;
				var node = Node(user, fields, out bad);
				return bad == null ? Ok(node) : Error("unknown field " + bad);
			}
			if (user == me && edge == "friends" && method == HttpMethod.GET)
			{
				var data = new List<object>();
				foreach (StandInUser friend in StandInPlayer.Friends)
				{
					string bad;
					var node = Node(friend, fields, out bad);
					if (bad != null)
						return Error("unknown field " + bad);
					data.Add(node);
				}
				return Ok(new Dictionary<string, object> { { "data", data } });
			}
			if (user != null && edge == "picture" && method == HttpMethod.GET)
			{
				string w, h;
				return Ok(new Dictionary<string, object> { { "data", Picture(user, args.TryGetValue("width", out w) ? int.Parse(w) : 50, args.TryGetValue("height", out h) ? int.Parse(h) : 50) } });
			}
			// A posted photo is only measured in bytes and logged, and nothing is uploaded, unlike
			// a Graph API photo post.
			if (user == me && (edge == "scores" || edge == "photos") && method == HttpMethod.POST)
			{
				if (!StandInPlayer.GrantedPermissions.Contains("publish_actions"))
					return Error("publish_actions not granted");
				if (edge == "scores")
				{
					me.Score = int.Parse(form["score"]);
					Debug.Log("[Facebook] Score posted: " + me.Score);
					return Ok(new Dictionary<string, object> { { "success", true } });
				}
				string id = FB.NextId();
				Debug.Log("[Facebook] Photo " + id + " posted (" + wwwForm.data.Length + " bytes)");
				return Ok(new Dictionary<string, object> { { "id", id } });
			}
			if (user == null && edge == "scores" && method == HttpMethod.GET)
			{
				var players = new List<StandInUser> { me };
				players.AddRange(StandInPlayer.Friends);
				var data = players.Where(p => p.Score.HasValue).OrderByDescending(p => p.Score.Value).Select(ScoreEntry).ToList<object>();
				return Ok(new Dictionary<string, object> { { "data", data } });
			}
			// Any other edge or method on these nodes ends in this error, though the Graph API
			// serves many more of them.
			return Error("unsupported request");
		}

		// The fields asked for (the id always); the first unknown field is given back in bad.
		static Dictionary<string, object> Node(StandInUser user, string fields, out string bad)
		{
			bad = null;
			var node = new Dictionary<string, object> { { "id", user.Id } };
			foreach (string field in (fields ?? "name").Split(',').Where(f => f.Length > 0))
			{
				switch (field)
				{
					case "id": break;
					case "name": node[field] = user.Name; break;
					case "gender": node[field] = user.Gender; break;
					case "picture": node[field] = new Dictionary<string, object> { { "data", Picture(user, 50, 50) } }; break;
					case "scores": node[field] = new Dictionary<string, object> { { "data", user.Score.HasValue ? new List<object> { ScoreEntry(user) } : new List<object>() } }; break;
					case "permissions" when user == StandInPlayer.Me:
						node[field] = new Dictionary<string, object> { { "data", StandInPlayer.GrantedPermissions.ConvertAll(p => (object)new Dictionary<string, object> { { "permission", p }, { "status", "granted" } }) } };
						break;
					case "currency" when user == StandInPlayer.Me:
						// currency_offset is fixed at 100 here whatever StandInPlayer.Currency is,
						// whereas Facebook sets it per currency.
						node[field] = new Dictionary<string, object> { { "user_currency", StandInPlayer.Currency }, { "currency_offset", 100 } };
						break;
					default:
						bad = bad ?? field;
						break;
				}
			}
			return node;
		}

		static object ScoreEntry(StandInUser user)
		{
			return new Dictionary<string, object>
			{
				{ "score", user.Score.Value },
				{ "user", new Dictionary<string, object> { { "id", user.Id }, { "name", user.Name } } },
			};
		}

		// The image itself is served by the stand-in server at the url.
		static object Picture(StandInUser user, int width, int height)
		{
			return new Dictionary<string, object>
			{
				{ "height", height }, { "width", width },
				{ "url", Host + user.Id + "/picture?width=" + width + "&height=" + height },
			};
		}

		static Result Ok(object answer)
		{
			return new Result(Json.Serialize(answer));
		}

		static Result Error(string message)
		{
			return new Result(null, message);
		}

		static void Send(string query, HttpMethod method, IDictionary<string, string> form, WWWForm wwwForm, FacebookDelegate<IGraphResult> callback)
		{
			string url = Host + query.TrimStart('/');
			url += (url.Contains('?') ? "&" : "?") + "access_token=" + Uri.EscapeDataString(AccessToken.CurrentAccessToken.TokenString);
			var request = new HttpRequestMessage(new System.Net.Http.HttpMethod(method.ToString()), Server.UrlMap.Resolve(url));
			if (wwwForm != null)
			{
				request.Content = new ByteArrayContent(wwwForm.data);
				foreach (KeyValuePair<string, string> header in wwwForm.headers)
					request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
			}
			else if (form != null)
			{
				request.Content = new FormUrlEncodedContent(form);
			}
			Task<Result> answer = s_http.SendAsync(request).ContinueWith(t =>
			{
				try
				{
					HttpResponseMessage response = t.Result;
					string body = response.Content.ReadAsStringAsync().Result;
					var error = (Json.Deserialize(body) as Dictionary<string, object>)?.GetValueOrDefault("error") as Dictionary<string, object>;
					return response.IsSuccessStatusCode && error == null ? new Result(body) : new Result(body, error != null ? (string)error["message"] : response.ReasonPhrase);
				}
				catch (Exception e)
				{
					return new Result(null, e.GetBaseException().Message);
				}
			});
			Later.When(answer, () => callback(answer.Result));
		}
	}
}
