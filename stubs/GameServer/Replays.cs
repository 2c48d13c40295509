// Stand-in for the replay storage AmazonS3 reaches: PUT keeps a file's bytes under state/replays (or in memory), GET returns them, a missing one is 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;

internal class Replays
{
	/// <summary>
	/// 16 &lt;&lt; 20 is 16,777,216 bytes (16 MiB); a larger PUT body gets 413 here, a far lower
	/// limit than Amazon S3 sets on a single PUT, which takes objects of up to 5 GB.
	/// </summary>
	private const int MAX_BYTES = 16 << 20;
	private static readonly Regex VALID_NAME = new Regex("^[A-Za-z0-9_-][A-Za-z0-9_.-]{0,127}$");

	private string m_dir;		// null: kept in memory only
	private Dictionary<string, byte[]> m_memory = new Dictionary<string, byte[]>();
	private object m_lock = new object();

	public Replays(string dir)
	{
		m_dir = dir;
	}

	// Answers a request for /replays/<name> and returns the HTTP status sent.
	public int Serve(HttpListenerContext context, string name)
	{
		HttpListenerRequest request = context.Request;
		HttpListenerResponse response = context.Response;
		byte[] bytes = null;
		int status = 200;
		if (!VALID_NAME.IsMatch(name))
		{
			status = 400;
		}
		else if (request.HttpMethod == "PUT")
		{
			using (MemoryStream body = new MemoryStream())
			{
				request.InputStream.CopyTo(body);
				if (body.Length > MAX_BYTES)
				{
					status = 413;
				}
				else
				{
					Put(name, body.ToArray());
				}
			}
		}
		else if (request.HttpMethod == "GET")
		{
			bytes = Get(name);
			status = (bytes != null) ? 200 : 404;
		}
		else
		{
			status = 405;
		}
		response.StatusCode = status;
		response.ContentType = "application/octet-stream";
		response.ContentLength64 = (status == 200 && bytes != null) ? bytes.Length : 0;
		if (status == 200 && bytes != null)
		{
			response.OutputStream.Write(bytes, 0, bytes.Length);
		}
		response.Close();
		return status;
	}

	private void Put(string name, byte[] bytes)
	{
		lock (m_lock)
		{
			if (m_dir == null)
			{
				m_memory[name] = bytes;
				return;
			}
			Directory.CreateDirectory(m_dir);
			string path = Path.Combine(m_dir, name);
			File.WriteAllBytes(path + ".tmp", bytes);
			File.Move(path + ".tmp", path, true);
		}
	}

	private byte[] Get(string name)
	{
		lock (m_lock)
		{
			byte[] bytes;
			if (m_dir == null)
			{
				return m_memory.TryGetValue(name, out bytes) ? bytes : null;
			}
			string path = Path.Combine(m_dir, name);
			return File.Exists(path) ? File.ReadAllBytes(path) : null;
		}
	}
}
