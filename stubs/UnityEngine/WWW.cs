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
		List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();
		List<string> fileNames = new List<string>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, "file.dat", null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			files.Add(new KeyValuePair<string, byte[]>(fieldName, contents)); fileNames.Add(fileName);
		}
		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = files.Count > 0 ? "multipart/form-data; boundary=\"standin-boundary\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}
		public byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				if (files.Count == 0)
				{
					foreach (KeyValuePair<string, string> f in fields)
						sb.Append(sb.Length > 0 ? "&" : "").Append(WWW.EscapeURL(f.Key)).Append('=').Append(WWW.EscapeURL(f.Value));
					return Encoding.UTF8.GetBytes(sb.ToString());
				}
				MemoryStream ms = new MemoryStream();
				foreach (KeyValuePair<string, string> f in fields)
					Write(ms, "--standin-boundary\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
				for (int i = 0; i < files.Count; i++)
				{
					Write(ms, "--standin-boundary\r\nContent-Disposition: form-data; name=\"" + files[i].Key + "\"; filename=\"" + fileNames[i]
						+ "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
					ms.Write(files[i].Value, 0, files[i].Value.Length);
					Write(ms, "\r\n");
				}
				Write(ms, "--standin-boundary--\r\n");
				return ms.ToArray();
			}
		}
		static void Write(MemoryStream ms, string s) { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
	}

	public class WWW : IDisposable
	{
		static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		readonly string m_url;
		volatile bool m_done;
		string m_error;
		byte[] m_bytes = new byte[0];
		Dictionary<string, string> m_headers = new Dictionary<string, string>();
		CancellationTokenSource cts = new CancellationTokenSource();
		Texture2D m_texture;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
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
					Dictionary<string, string> h = new Dictionary<string, string>();
					h["STATUS"] = "HTTP/1.1 " + (int)res.StatusCode + " " + res.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> p in res.Headers) h[p.Key.ToUpperInvariant()] = string.Join(", ", p.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> p in res.Content.Headers) h[p.Key.ToUpperInvariant()] = string.Join(", ", p.Value);
					m_headers = h;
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
		public float uploadProgress { get { return m_done ? 1f : 0f; } }
		public string error { get { return m_done ? m_error : null; } }
		public byte[] bytes { get { return m_done ? m_bytes : new byte[0]; } }
		public string text { get { return m_done ? Encoding.UTF8.GetString(m_bytes) : ""; } }
		public Dictionary<string, string> responseHeaders { get { return m_headers; } }
		public Texture2D texture
		{
			get
			{
				if (m_texture == null) { m_texture = new Texture2D(8, 8); if (m_done) m_texture.LoadImage(m_bytes); }
				return m_texture;
			}
		}
		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
		public void Dispose() { if (!m_done) cts.Cancel(); }

		public static string EscapeURL(string s) { return s == null ? null : WebUtility.UrlEncode(s); }
		public static string UnEscapeURL(string s) { return s == null ? null : WebUtility.UrlDecode(s); }
	}
}
