// Stand-in for the Unity engine's WWW and WWWForm: real HTTP through HttpClient, run in the background and seen as done from the next frame on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Each request starts on a background task as soon as it is constructed; Poll copies its
	/// finished flag into m_done at a frame's start, and until then isDone is false and the result
	/// getters give empty values.
	/// </summary>
	public class WWW : IDisposable
	{
		static readonly HttpClient s_client = new HttpClient();
		static readonly List<WWW> s_running = new List<WWW>();

		readonly string m_url;
		volatile bool m_finished;
		bool m_done;
		byte[] m_bytes = new byte[0];
		string m_error;
		Dictionary<string, string> m_responseHeaders = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_url = url;
			lock (s_running)
			{
				s_running.Add(this);
			}
			Task.Run(() => Fetch(postData, headers));
		}

		async Task Fetch(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				using HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, m_url);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
				}
				foreach (KeyValuePair<string, string> h in headers ?? new Dictionary<string, string>())
				{
					if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value))
					{
						request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
				using HttpResponseMessage response = await s_client.SendAsync(request);
				m_bytes = await response.Content.ReadAsByteArrayAsync();
				Dictionary<string, string> rh = new Dictionary<string, string>();
				rh["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
				foreach (var h in response.Headers)
				{
					rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				}
				foreach (var h in response.Content.Headers)
				{
					rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				}
				m_responseHeaders = rh;
				if (!response.IsSuccessStatusCode)
				{
					m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_error = e.InnerException?.Message ?? e.Message;
			}
			m_finished = true;
		}

		// Called by the player loop at the start of each frame.
		internal static void Poll()
		{
			lock (s_running)
			{
				foreach (WWW w in s_running)
				{
					w.m_done = w.m_finished;
				}
				s_running.RemoveAll(w => w.m_done);
			}
		}

		public bool isDone { get { return m_done; } }
		/// <summary>
		/// Unity's progress rises as the download goes; here it jumps from 0 to 1 once Poll has
		/// seen the request finish.
		/// </summary>
		public float progress { get { return m_done ? 1f : 0f; } }
		public string error { get { return m_done ? m_error : null; } }
		public byte[] bytes { get { return m_done ? m_bytes : new byte[0]; } }
		public Dictionary<string, string> responseHeaders { get { return m_done ? m_responseHeaders : new Dictionary<string, string>(); } }

		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		/// <summary>
		/// Unity's Dispose aborts a running request; this does nothing, and the fetch runs on until
		/// it ends.
		/// </summary>
		public void Dispose()
		{
		}
	}

	public class WWWForm
	{
		readonly List<(string name, byte[] data, string fileName, string mimeType)> m_fields = new List<(string, byte[], string, string)>();
		readonly string m_boundary = "----" + Guid.NewGuid().ToString("N");
		bool m_multipart;

		public void AddField(string fieldName, string value)
		{
			m_fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			m_multipart = true;
			m_fields.Add((fieldName, contents ?? new byte[0], fileName ?? "file.dat", mimeType ?? "application/octet-stream"));
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = m_multipart ? "multipart/form-data; boundary=" + m_boundary : "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				MemoryStream s = new MemoryStream();
				if (!m_multipart)
				{
					for (int i = 0; i < m_fields.Count; i++)
					{
						Write(s, (i > 0 ? "&" : "") + WebUtility.UrlEncode(m_fields[i].name) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(m_fields[i].data)));
					}
					return s.ToArray();
				}
				foreach (var f in m_fields)
				{
					Write(s, "--" + m_boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"" + (f.fileName != null ? "; filename=\"" + f.fileName + "\"" : ""));
					Write(s, "\r\nContent-Type: " + (f.mimeType ?? "text/plain; charset=\"utf-8\"") + "\r\n\r\n");
					s.Write(f.data, 0, f.data.Length);
					Write(s, "\r\n");
				}
				Write(s, "--" + m_boundary + "--\r\n");
				return s.ToArray();
			}
		}

		static void Write(Stream s, string text)
		{
			byte[] b = Encoding.UTF8.GetBytes(text);
			s.Write(b, 0, b.Length);
		}
	}
}
