/*
 * Requests run first in, first out. Enqueue adds an entry, first writing it to persistence when
 * its API attribute is persisted. Update, called repeatedly, finishes the one request in flight
 * before starting the next. Complete parses the reply, passes cacheable responses through Cache,
 * then tells the entry's receiver and afterwards the listeners for that request type. The queue
 * list is locked wherever it is read or changed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace TorroVel
{
	// Sends queued requests one at a time from Update: host + [API] uri, the request's properties plus the
	// client's facts as JSON in the form field "data", signed with the shared key in "signature".
	// Persisted requests stay in persistence until the server has answered them.
	public class QueueExecutor
	{
		/// <summary>
		/// QueuePersistedRequests picks keys by this prefix, so no other stored value may start
		/// with it.
		/// </summary>
		private const string PersistedPrefix = "request_";

		private class Entry
		{
			public Request request;
			public Action<Response, Exception> receiver;
			/// <summary>
			/// Null for requests that are not persisted; otherwise the key Complete removes once
			/// the server answers.
			/// </summary>
			public string persistenceKey;
		}

		private class PersistedRequest
		{
			/// <summary>
			/// The full type name, a comma and the assembly name, as Enqueue builds it, so
			/// Type.GetType can find the type again.
			/// </summary>
			public string type;
			public JObject request;
		}

		/// <summary>
		/// DoCache is generic, so Complete closes it over each response's runtime type.
		/// </summary>
		private static readonly MethodInfo doCache = typeof(Cache).GetMethod("DoCache");

		private string host;
		private string applicationKey;
		private IPersistence persistence;
		private UnityHttpExecutor http;
		private byte[] sharedKey;
		private Cache cache;
		private List<Entry> queue = new List<Entry>();
		/// <summary>
		/// The entry whose WWW is in flight; there is at most one.
		/// </summary>
		private Entry current;
		private WWW currentWWW;
		private Dictionary<Type, List<Action<Type, Response>>> listeners = new Dictionary<Type, List<Action<Type, Response>>>();
		/// <summary>
		/// Separates requests enqueued in the same tick, so persisted keys stay unique.
		/// </summary>
		private int persistedCount;

		public string Version { get; set; }
		public string Locale { get; set; }
		public string Platform { get; set; }
		public string UserAgent { get; set; }
		public string DeviceModel { get; set; }
		public string OSVersion { get; set; }
		public long UserId { get; set; }
		public string Session { get; set; }

		public QueueExecutor(string host, string applicationKey, IPersistence persistence, UnityHttpExecutor http, byte[] sharedKey)
		{
			this.host = host;
			this.applicationKey = applicationKey;
			this.persistence = persistence;
			this.http = http;
			this.sharedKey = sharedKey;
			cache = new Cache(persistence);
		}

		public void QueueRequest(Request request)
		{
			Enqueue(request, null);
		}

		public void QueueRequest<T>(Request<T> request, RequestReceiver<T> receiver) where T : Response
		{
			Enqueue(request, (response, error) => receiver.Receive((T)response, error));
		}

		public void ListenToRequests(Action<Type, Response> listener, params Type[] requestTypes)
		{
			foreach (Type requestType in requestTypes)
			{
				if (!listeners.ContainsKey(requestType))
				{
					listeners[requestType] = new List<Action<Type, Response>>();
				}
				listeners[requestType].Add(listener);
			}
		}

		// Queues the persisted requests still waiting for an answer, oldest first, unless already queued.
		public void QueuePersistedRequests()
		{
			List<string> keys = new List<string>();
			foreach (string key in persistence.Keys())
			{
				if (key.StartsWith(PersistedPrefix))
				{
					keys.Add(key);
				}
			}
			// Keys are 19-digit ticks then a 6-digit counter, so ordinal order is enqueue order;
			// without padding, ticks 100 would sort before 99.
			keys.Sort(StringComparer.Ordinal);
			lock (queue)
			{
				foreach (string key in keys)
				{
					// Skips keys in flight or queued, so calling this more than once sends nothing
					// twice.
					if ((current != null && current.persistenceKey == key) || queue.Exists(entry => entry.persistenceKey == key))
					{
						continue;
					}
					PersistedRequest stored = persistence.Get<PersistedRequest>(key, null);
					// Rebuilt entries have no receiver, so only listeners hear their replies; an
					// unresolvable type name throws here.
					Request request = (Request)stored.request.ToObject(Type.GetType(stored.type, true));
					queue.Add(new Entry { request = request, persistenceKey = key });
				}
			}
		}

		public void Update()
		{
			// One Update can both complete a finished request and start the next.
			if (current != null)
			{
				if (!currentWWW.isDone)
				{
					return;
				}
				Entry done = current;
				WWW www = currentWWW;
				// Cleared before Complete, so if Complete or a receiver throws, the next Update
				// does not complete this entry again.
				current = null;
				currentWWW = null;
				Complete(done, www);
			}
			lock (queue)
			{
				if (queue.Count == 0)
				{
					return;
				}
				current = queue[0];
				queue.RemoveAt(0);
			}
			string data = Body(current.request);
			Dictionary<string, string> fields = new Dictionary<string, string>();
			fields["data"] = data;
			// The HMAC-SHA256 covers exactly the data string sent, written as uppercase hex.
			fields["signature"] = Convert.ToHexString(HMACSHA256.HashData(sharedKey, Encoding.UTF8.GetBytes(data)));
			currentWWW = http.Post(host + API(current.request).uri, fields);
		}

		private void Enqueue(Request request, Action<Response, Exception> receiver)
		{
			Entry entry = new Entry { request = request, receiver = receiver };
			lock (queue)
			{
				if (API(request).persisted)
				{
					// The prefix, the UTC ticks as 19 digits, an underscore and the counter as 6
					// digits.
					entry.persistenceKey = PersistedPrefix + DateTime.UtcNow.Ticks.ToString("D19") + "_" + (persistedCount++).ToString("D6");
					Type type = request.GetType();
					// Written before queuing, so the request outlives the app ending before it is
					// sent.
					persistence.Put(entry.persistenceKey, new PersistedRequest { type = type.FullName + ", " + type.Assembly.GetName().Name, request = JObject.FromObject(request) });
				}
				queue.Add(entry);
			}
		}

		private string Body(Request request)
		{
			JObject body = JObject.FromObject(request);
			// The client facts are set after the request's properties, so a request property with
			// the same name is overwritten.
			body["userId"] = UserId;
			body["session"] = Session;
			body["applicationKey"] = applicationKey;
			body["platform"] = Platform;
			body["version"] = Version;
			body["locale"] = Locale;
			body["userAgent"] = UserAgent;
			body["deviceModel"] = DeviceModel;
			body["osVersion"] = OSVersion;
			return body.ToString(Formatting.None);
		}

		// A reply that never came (no connection, or an HTTP error such as a missing session) leaves a
		// persisted request in persistence; any answer from the server removes it.
		private void Complete(Entry entry, WWW www)
		{
			Response response = null;
			Exception error = null;
			if (!string.IsNullOrEmpty(www.error))
			{
				error = new Exception(www.error);
			}
			else
			{
				if (entry.persistenceKey != null)
				{
					// Removed as soon as any HTTP answer comes, before parsing, so a reply with
					// status ERROR or one that cannot be parsed is not resent.
					persistence.Remove(entry.persistenceKey);
				}
				JObject reply = JObject.Parse(www.text);
				if ("ERROR".Equals((string)reply["status"]))
				{
					error = new ServerError((string)reply["message"]);
				}
				else
				{
					response = (Response)reply.ToObject(entry.request.ResponseType);
					if (response is CachedResponse)
					{
						// The value DoCache returns replaces the parsed response for the receiver
						// and listeners.
						response = (Response)doCache.MakeGenericMethod(response.GetType()).Invoke(cache, new object[] { response });
					}
				}
			}
			if (error != null)
			{
				Debug.LogWarning("[QueueExecutor] " + API(entry.request).uri + ": " + error.Message);
			}
			if (entry.receiver != null)
			{
				entry.receiver(response, error);
			}
			List<Action<Type, Response>> heard;
			// Listeners hear successes only; the copy lets a listener add listeners while the list
			// is walked.
			if (response != null && listeners.TryGetValue(entry.request.GetType(), out heard))
			{
				foreach (Action<Type, Response> listener in heard.ToArray())
				{
					listener(entry.request.GetType(), response);
				}
			}
		}

		private static APIAttribute API(Request request)
		{
			// Every sent request type needs APIAttribute, since callers read uri and persisted
			// from this result directly.
			return (APIAttribute)Attribute.GetCustomAttribute(request.GetType(), typeof(APIAttribute));
		}
	}
}
