// Stand-in for the HTTP library's WebSocket: a ClientWebSocket run on worker tasks; text received is handed out on the main thread by Dispatcher.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
	public class WebSocket
	{
		public event Action<string> OnTextMessageRecv;

		private ClientWebSocket m_socket = new ClientWebSocket();
		private ConcurrentQueue<string> m_outgoing = new ConcurrentQueue<string>();
		private SemaphoreSlim m_outgoingCount = new SemaphoreSlim(0);
		// Text as strings, failures as exceptions, in the order they happened.
		private ConcurrentQueue<object> m_incoming = new ConcurrentQueue<object>();
		private volatile bool m_closed;

		public void Connect(string uri)
		{
			Uri parsed;
			if (!Uri.TryCreate(uri, UriKind.Absolute, out parsed))
			{
				throw new HTTPException("Invalid URI: " + uri);
			}
			UriBuilder builder = new UriBuilder(parsed);
			switch (parsed.Scheme)
			{
			case "http":
			case "ws":
				builder.Scheme = "ws";
				break;
			case "https":
			case "wss":
				builder.Scheme = "wss";
				break;
			default:
				throw new HTTPException("Unsupported URI scheme: " + parsed.Scheme);
			}
			Uri target = builder.Uri;
			Task.Run(() => Run(target));
		}

		// Messages sent before the connection is up wait in the queue.
		public void Send(string message)
		{
			m_outgoing.Enqueue(message);
			m_outgoingCount.Release();
		}

		public IEnumerator Dispatcher()
		{
			while (true)
			{
				object item;
				while (m_incoming.TryDequeue(out item))
				{
					string text = item as string;
					if (text == null)
					{
						Debug.LogWarning("WebSocket: " + item);
					}
					else if (OnTextMessageRecv != null)
					{
						OnTextMessageRecv(text);
					}
				}
				if (m_closed && m_incoming.IsEmpty)
				{
					yield break;
				}
				yield return null;
			}
		}

		private async Task Run(Uri target)
		{
			try
			{
				await m_socket.ConnectAsync(target, CancellationToken.None);
				Task sending = SendLoop();
				await ReceiveLoop();
			}
			catch (Exception e)
			{
				m_incoming.Enqueue(e);
			}
			m_closed = true;
			m_outgoingCount.Release();
		}

		private async Task SendLoop()
		{
			try
			{
				while (true)
				{
					await m_outgoingCount.WaitAsync();
					string message;
					if (m_closed || m_socket.State != WebSocketState.Open || !m_outgoing.TryDequeue(out message))
					{
						return;
					}
					await m_socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(message)), WebSocketMessageType.Text, true, CancellationToken.None);
				}
			}
			catch (Exception e)
			{
				m_incoming.Enqueue(e);
			}
		}

		private async Task ReceiveLoop()
		{
			byte[] buffer = new byte[8192];
			MemoryStream message = new MemoryStream();
			while (m_socket.State == WebSocketState.Open)
			{
				WebSocketReceiveResult result = await m_socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
				if (result.MessageType == WebSocketMessageType.Close)
				{
					await m_socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
					return;
				}
				message.Write(buffer, 0, result.Count);
				if (result.EndOfMessage)
				{
					// Only text has a listener; binary frames are dropped.
					if (result.MessageType == WebSocketMessageType.Text)
					{
						m_incoming.Enqueue(Encoding.UTF8.GetString(message.ToArray()));
					}
					message.SetLength(0);
				}
			}
		}
	}
}
