// The engine stand-in: WWW, real HTTP (System.Net) or a local file read on a background thread; what it got is
// seen from the next EngineHost.Frame on (isDone, text, bytes, error), so the game observes it deterministically.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		readonly string m_Url;
		readonly byte[] m_PostData;
		readonly Dictionary<string, string> m_Headers;
		volatile bool m_Finished;
		bool m_Done;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		HttpWebRequest m_Request;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_Url = url;
			m_PostData = postData;
			m_Headers = headers;
			EngineHost.s_Requests.Add(this);
			new Thread(Run) { IsBackground = true, Name = "WWW" }.Start();
		}

		// Unity's cache is not kept: the source is read each time.
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		void Run()
		{
			byte[] bytes = null;
			string error = null;
			try
			{
				Uri uri;
				bool web = Uri.TryCreate(m_Url, UriKind.Absolute, out uri) && (uri.Scheme == "http" || uri.Scheme == "https");
				if (!web)
				{
					string path = m_Url.StartsWith("file://") ? m_Url.Substring(7) : m_Url;
					if (File.Exists(path)) bytes = File.ReadAllBytes(path);
					else error = "Couldn't open file " + path;
				}
				else bytes = Http(uri, out error);
			}
			catch (Exception e) { error = e.Message; }
			lock (this) { m_Bytes = bytes ?? new byte[0]; m_Error = error; }
			m_Finished = true;
		}

		byte[] Http(Uri uri, out string error)
		{
			error = null;
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create(uri);
			m_Request = req;
			req.ServicePoint.Expect100Continue = false;
			if (uri.IsLoopback) req.Proxy = null;
			req.Method = m_PostData != null ? "POST" : "GET";
			if (m_Headers != null)
				foreach (KeyValuePair<string, string> h in m_Headers)
				{
					switch (h.Key.ToLowerInvariant())
					{
						case "content-type": req.ContentType = h.Value; break;
						case "user-agent": req.UserAgent = h.Value; break;
						case "accept": req.Accept = h.Value; break;
						case "content-length": case "host": case "connection": break;
						default: req.Headers[h.Key] = h.Value; break;
					}
				}
			if (m_PostData != null)
			{
				if (req.ContentType == null) req.ContentType = "application/x-www-form-urlencoded";
				req.ContentLength = m_PostData.Length;
				using (Stream s = req.GetRequestStream()) s.Write(m_PostData, 0, m_PostData.Length);
			}
			HttpWebResponse res;
			try { res = (HttpWebResponse)req.GetResponse(); }
			catch (WebException e)
			{
				res = e.Response as HttpWebResponse;
				if (res == null) throw;
				error = (int)res.StatusCode + " " + res.StatusDescription;
			}
			using (res)
			using (Stream s = res.GetResponseStream())
			{
				MemoryStream m = new MemoryStream();
				s.CopyTo(m);
				return m.ToArray();
			}
		}

		// Called at the start of each frame.
		internal void Poll()
		{
			if (!m_Finished) return;
			m_Done = true;
			EngineHost.s_Requests.Remove(this);
		}

		public bool isDone { get { return m_Done; } }
		/// <summary>
		/// Only 0 before the result is seen and 1 after, with no partial values, unlike Unity's
		/// download progress.
		/// </summary>
		public float progress { get { return m_Done ? 1f : 0f; } }
		public string error { get { lock (this) return m_Done ? m_Error : null; } }
		public byte[] bytes { get { lock (this) return m_Done ? m_Bytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public AssetBundle assetBundle { get { return m_Done ? AssetBundle.FromBytes(bytes) : null; } }

		public void Dispose()
		{
			EngineHost.s_Requests.Remove(this);
			HttpWebRequest r = m_Request;
			if (r != null && !m_Finished) try { r.Abort(); } catch (WebException) { }
		}

		// Like Unity: letters, digits and -_. stay, a space becomes '+', the rest is %xx of its UTF-8 bytes.
		public static string EscapeURL(string s)
		{
			StringBuilder b = new StringBuilder();
			foreach (byte c in Encoding.UTF8.GetBytes(s))
			{
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.') b.Append((char)c);
				else if (c == ' ') b.Append('+');
				else b.Append('%').Append(c.ToString("x2"));
			}
			return b.ToString();
		}
	}
}
