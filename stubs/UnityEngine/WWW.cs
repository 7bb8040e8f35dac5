// Stands in for UnityEngine.WWW: a real HTTP GET, or POST of a WWWForm, sent to Server.UrlMap.Resolve(url) on a background task.
using System;
using System.Collections;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IEnumerator, IDisposable
	{
		static readonly HttpClient s_client = new HttpClient();

		readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
		volatile bool m_isDone;
		byte[] m_bytes = new byte[0];
		string m_error;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, Server.UrlMap.Resolve(url));
			if (form != null)
				request.Content = form.Content();
			EngineLoop.RequestSent();
			Task.Run(() => Send(request));
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await s_client.SendAsync(request, m_cancel.Token))
				{
					m_bytes = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode)
						m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_error = e.Message;
			}
			m_isDone = true;
			EngineLoop.AnswerIn();
		}

		public string url { get; }

		public bool isDone => m_isDone;

		public string error => m_isDone ? m_error : null;

		public byte[] bytes => m_isDone ? m_bytes : new byte[0];

		public string text => Encoding.UTF8.GetString(bytes);

		// Form-URL-encoding in UTF-8, a space as '+'.
		public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

		public void Dispose() => m_cancel.Cancel();

		// Yielded in a coroutine, it waits until the request is done.
		public object Current => null;
		public bool MoveNext() => !m_isDone;
		public void Reset() { }
	}
}
