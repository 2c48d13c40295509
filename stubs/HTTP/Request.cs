// Stand-in for the HTTP library's Request: one HTTP request sent on a worker task with HttpClient, polled through isDone.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
	public class Request
	{
		private static readonly HttpClient g_client = new HttpClient();

		public Response response;
		public Exception exception;

		private volatile bool m_isDone;
		private string m_method;
		private Uri m_uri;
		private byte[] m_body;
		private Dictionary<string, string> m_headers;

		public bool isDone { get { return m_isDone; } }

		public Request(string method, string uri)
		{
			m_method = method;
			if (!Uri.TryCreate(uri, UriKind.Absolute, out m_uri))
			{
				throw new HTTPException("Invalid URI: " + uri);
			}
			if (m_uri.Scheme != Uri.UriSchemeHttp && m_uri.Scheme != Uri.UriSchemeHttps)
			{
				throw new HTTPException("Unsupported URI scheme: " + m_uri.Scheme);
			}
		}

		public Request(string uri, WWWForm form) : this("POST", uri)
		{
			m_body = form.data;
			m_headers = form.headers;
		}

		public void Send()
		{
			m_isDone = false;
			response = null;
			exception = null;
			Task.Run(Run);
		}

		private async Task Run()
		{
			try
			{
				using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(m_method), m_uri))
				{
					if (m_body != null)
					{
						message.Content = new ByteArrayContent(m_body);
					}
					if (m_headers != null)
					{
						foreach (KeyValuePair<string, string> header in m_headers)
						{
							// Content-Type and the like belong to the body, not the request.
							if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
							{
								message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
							}
						}
					}
					using (HttpResponseMessage reply = await g_client.SendAsync(message))
					{
						// Only the reply's body goes into the Response, so its status code and
						// headers are lost, unlike the HTTP library's Request, whose Response
						// carries the status and headers it read.
						response = new Response(await reply.Content.ReadAsByteArrayAsync());
					}
				}
			}
			catch (TaskCanceledException)
			{
				exception = new HTTPException("Request timed out");
			}
			catch (Exception e)
			{
				exception = e;
			}
			m_isDone = true;
		}
	}
}
