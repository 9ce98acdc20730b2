// Stand-in for UnityEngine (networking): WWW and WWWForm over System.Net.Http.HttpClient, asynchronous.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public class WWWForm
	{
		StringBuilder body = new StringBuilder();
		public void AddField(string fieldName, string value)
		{
			body.Append(body.Length > 0 ? "&" : "").Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value ?? ""));
		}
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public Dictionary<string, string> headers
		{
			get { Dictionary<string, string> h = new Dictionary<string, string>(); h["Content-Type"] = "application/x-www-form-urlencoded"; return h; }
		}
		public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }
	}

	public class WWW : IDisposable
	{
		static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		readonly string m_url;
		volatile bool m_done;
		string m_error;
		byte[] m_bytes = new byte[0];
		CancellationTokenSource cts = new CancellationTokenSource();

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_url = url;
			if (url != null && url.StartsWith("file://"))
			{
				try { m_bytes = File.ReadAllBytes(new Uri(url).LocalPath); }
				catch (Exception e) { m_error = e.Message; }
				m_done = true;
				return;
			}
			HttpRequestMessage req;
			try { req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url); }
			catch (Exception e) { m_error = e.Message; m_done = true; return; }
			if (postData != null)
			{
				req.Content = new ByteArrayContent(postData);
				req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			if (headers != null)
				foreach (KeyValuePair<string, string> h in headers)
				{
					if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase) && req.Content != null)
					{
						req.Content.Headers.Remove("Content-Type");
						req.Content.Headers.TryAddWithoutValidation("Content-Type", h.Value);
					}
					else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			Run(req);
		}

		async void Run(HttpRequestMessage req)
		{
			try
			{
				using (HttpResponseMessage res = await client.SendAsync(req, cts.Token))
				{
					byte[] b = await res.Content.ReadAsByteArrayAsync();
					m_bytes = b;
					if (!res.IsSuccessStatusCode) m_error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			}
			catch (Exception e) { m_error = e is OperationCanceledException ? "Request timeout" : e.Message; }
			finally { m_done = true; }
		}

		public string url { get { return m_url; } }
		public bool isDone { get { return m_done; } }
		public float progress { get { return m_done ? 1f : 0f; } }
		public string error { get { return m_done ? m_error : null; } }
		public byte[] bytes { get { return m_done ? m_bytes : new byte[0]; } }
		public string text { get { return m_done ? Encoding.UTF8.GetString(m_bytes) : ""; } }
		// Each access allocates a new texture, as in Unity.
		public Texture2D texture
		{
			get
			{
				Texture2D tex = new Texture2D(8, 8);
				if (m_done) tex.LoadImage(m_bytes);
				return tex;
			}
		}
		public void Dispose() { if (!m_done) cts.Cancel(); }

		public static string EscapeURL(string s) { return s == null ? null : WebUtility.UrlEncode(s); }
	}
}
