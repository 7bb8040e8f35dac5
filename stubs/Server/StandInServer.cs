// Stands in for the hosts the game reaches over HTTP: one loopback server for the maker's backend, Graph paths and content files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

namespace Server
{
	public static class StandInServer
	{
		// The key the game signs its backend requests with; SpitfireGameObject holds the same hex.
		public const string SharedKeyHex = "dee3723575bb0a3e23bddc6ece8e0c5dd675bc21fe5ca41deb8dd5c455c0cbb7";

		// A handler gets the path after its route prefix and the request body, and answers through Reply.
		public delegate void Route(HttpListenerContext context, string path, string body);

		// Route prefix (a path relative to the base URL) -> handler; the longest matching prefix answers.
		public static readonly Dictionary<string, Route> Routes = new Dictionary<string, Route>();

		// Files served under "content/".
		public static string ContentFolder = Path.Combine(AppContext.BaseDirectory, "Server", "content");

		// While true every request is answered 503, as by a server that is down.
		public static volatile bool Down;

		static HttpListener s_listener;
		static int s_port;
		static readonly List<KeyValuePair<string, string>> s_received = new List<KeyValuePair<string, string>>();

		static StandInServer()
		{
			Routes["api/"] = Backend.Handle;
			Routes["content/"] = ServeFile;
			Routes["graph/"] = Graph.Handle;
		}

		public static string BaseUrl
		{
			get { return "http://127.0.0.1:" + s_port + "/"; }
		}

		// Starts listening (again on the same port after Stop) and returns the base URL.
		public static string Start()
		{
			lock (Routes)
			{
				if (s_listener == null)
				{
					if (s_port == 0)
					{
						TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
						probe.Start();
						s_port = ((IPEndPoint)probe.LocalEndpoint).Port;
						probe.Stop();
					}
					s_listener = new HttpListener();
					s_listener.Prefixes.Add(BaseUrl);
					s_listener.Start();
					new Thread(Serve) { IsBackground = true }.Start(s_listener);
				}
				return BaseUrl;
			}
		}

		public static void Stop()
		{
			lock (Routes)
			{
				if (s_listener != null)
				{
					s_listener.Close();
					s_listener = null;
				}
			}
		}

		// Forgets the backend's users and wallets and the requests received.
		public static void Reset()
		{
			Backend.Reset();
			lock (s_received) s_received.Clear();
		}

		// The requests answered so far: path with query, and the body (for a form post its "data" field).
		public static List<KeyValuePair<string, string>> Received()
		{
			lock (s_received) return new List<KeyValuePair<string, string>>(s_received);
		}

		public static void Reply(HttpListenerContext context, int status, string contentType, string text)
		{
			Reply(context, status, contentType, Encoding.UTF8.GetBytes(text));
		}

		public static void Reply(HttpListenerContext context, int status, string contentType, byte[] bytes)
		{
			context.Response.StatusCode = status;
			context.Response.ContentType = contentType;
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		static void Serve(object listener)
		{
			HttpListener httpListener = (HttpListener)listener;
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = httpListener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					Handle(context);
				}
				catch (Exception e)
				{
					// A fault is answered 500, unless the reply was already begun or the server is stopping.
					try
					{
						Reply(context, 500, "text/plain", e.ToString());
					}
					catch (Exception)
					{
					}
				}
			}
		}

		static void Handle(HttpListenerContext context)
		{
			if (Down)
			{
				Reply(context, 503, "text/plain", "Service Unavailable");
				return;
			}
			string path = context.Request.Url.AbsolutePath.TrimStart('/');
			string body = new StreamReader(context.Request.InputStream).ReadToEnd();
			string data = (context.Request.ContentType ?? "").StartsWith("application/x-www-form-urlencoded") ? HttpUtility.ParseQueryString(body)["data"] : null;
			lock (s_received) s_received.Add(new KeyValuePair<string, string>(context.Request.Url.PathAndQuery.TrimStart('/'), data ?? body));
			string prefix = null;
			Route route = null;
			lock (Routes)
			{
				foreach (KeyValuePair<string, Route> pair in Routes)
				{
					if (path.StartsWith(pair.Key) && (prefix == null || pair.Key.Length > prefix.Length))
					{
						prefix = pair.Key;
						route = pair.Value;
					}
				}
			}
			if (route == null)
			{
				Reply(context, 404, "text/plain", "Not Found");
				return;
			}
			route(context, path.Substring(prefix.Length), body);
		}

		static void ServeFile(HttpListenerContext context, string path, string body)
		{
			string file = Path.Combine(ContentFolder, Uri.UnescapeDataString(path));
			if (File.Exists(file))
			{
				Reply(context, 200, "application/octet-stream", File.ReadAllBytes(file));
			}
			else
			{
				Reply(context, 404, "text/plain", "Not Found");
			}
		}
	}
}
