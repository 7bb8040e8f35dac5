// Stand-in for BestHTTP's HTTPRequest and HTTPResponse: a GET over HttpClient to the URL map's target, waitable as a coroutine.
using System;
using System.Collections;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
	public class HTTPRequest : IEnumerator, IDisposable
	{
		static readonly HttpClient s_http = new HttpClient();
		readonly Uri m_uri;
		readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
		Task m_task;

		public HTTPRequest(Uri uri)
		{
			m_uri = uri;
		}

		// Null until the request has finished, and after a failure to connect.
		public HTTPResponse Response { get; private set; }

		public void Send()
		{
			EngineLoop.RequestSent();
			m_task = Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage message = await s_http.GetAsync(Server.UrlMap.Resolve(m_uri.AbsoluteUri), m_cancel.Token))
						Response = new HTTPResponse((int)message.StatusCode, await message.Content.ReadAsByteArrayAsync(m_cancel.Token));
				}
				finally
				{
					EngineLoop.AnswerIn();
				}
			});
		}

		// True while the request is running.
		public bool MoveNext() => m_task != null && !m_task.IsCompleted;
		public object Current => null;
		public void Reset() { }

		public void Dispose()
		{
			m_cancel.Cancel();
		}
	}

	public class HTTPResponse
	{
		internal HTTPResponse(int statusCode, byte[] data)
		{
			StatusCode = statusCode;
			Data = data;
		}

		internal int StatusCode { get; }
		public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;
		public byte[] Data { get; }

		public Texture2D DataAsTexture2D
		{
			get
			{
				var texture = new Texture2D(0, 0);
				texture.LoadImage(Data);
				return texture;
			}
		}
	}
}
