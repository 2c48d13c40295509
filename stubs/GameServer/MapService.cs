// Stand-in for the game's map services: tile images (one plain placeholder), vector_data cuts and XAPI-style OSM XML of the extract.
using System;
using System.Buffers.Binary;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

internal class MapService
{
	private const int TILE_SIZE = 256;		// MapTileImage drops an image of any other width
	private static readonly Regex TILE_PATH = new Regex("^/tiles/([0-9]+)/([0-9]+)/([0-9]+)\\.png$");

	public OsmExtract m_extract;
	private byte[] m_tile = Png(TILE_SIZE, 0xEA, 0xE6, 0xDC);

	public MapService(string mapDir)
	{
		m_extract = new OsmExtract(Path.Combine(mapDir, "brightwater.osm"));
	}

	// GET /tiles/{z}/{x}/{y}.png, /vectors?minlat&minlon&maxlat&maxlon[&poi] and
	// /xapi?{key}={v1|v2..}&bbox=minlon,minlat,maxlon,maxlat; false for any other path.
	public bool Answer(HttpListenerContext context)
	{
		string path = context.Request.Url.AbsolutePath;
		NameValueCollection query = context.Request.QueryString;
		byte[] reply;
		string type;
		if (TILE_PATH.IsMatch(path))
		{
			// Every tile path gets these same bytes, because the zoom, x and y that TILE_PATH
			// captures are never read; a standard z/x/y tile server instead sends a different
			// image for each tile.
			reply = m_tile;
			type = "image/png";
		}
		else if (path == "/vectors")
		{
			double[] box = Array.ConvertAll(new string[] { "minlat", "minlon", "maxlat", "maxlon" }, k => Number(query[k]));
			if (Array.Exists(box, double.IsNaN))
			{
				return Send(context, path, 400, "text/plain", Encoding.UTF8.GetBytes("want ?minlat=..&minlon=..&maxlat=..&maxlon=..[&poi=id]"));
			}
			reply = m_extract.Vectors(box[0], box[1], box[2], box[3]);
			type = "application/octet-stream";
		}
		else if (path == "/xapi")
		{
			double[] box = Array.ConvertAll((query["bbox"] ?? string.Empty).Split(','), Number);
			string key = Array.Find(query.AllKeys, k => k != null && k != "bbox");
			if (box.Length != 4 || Array.Exists(box, double.IsNaN) || key == null)
			{
				return Send(context, path, 400, "text/plain", Encoding.UTF8.GetBytes("want ?key=v1|v2&bbox=minlon,minlat,maxlon,maxlat"));
			}
			string xml = m_extract.OsmXml(box[1], box[0], box[3], box[2], key, (query[key] ?? string.Empty).Split('|'));
			reply = Encoding.UTF8.GetBytes(xml);
			type = "text/xml";
		}
		else
		{
			return false;
		}
		return Send(context, path + context.Request.Url.Query, 200, type, reply);
	}

	private static bool Send(HttpListenerContext context, string what, int status, string type, byte[] bytes)
	{
		Console.WriteLine(DateTime.Now.ToString("HH:mm:ss ", CultureInfo.InvariantCulture) + "GET " + what + " -> " + status + ", " + bytes.Length + " bytes");
		context.Response.StatusCode = status;
		context.Response.ContentType = type;
		context.Response.ContentLength64 = bytes.Length;
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
		return true;
	}

	private static double Number(string text)
	{
		double value;
		return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : double.NaN;
	}

	// A square RGB PNG of one colour: zlib-deflated rows, each behind filter byte 0.
	internal static byte[] Png(int size, byte r, byte g, byte b)
	{
		int stride = 1 + size * 3;
		byte[] rows = new byte[size * stride];
		for (int i = 0; i < rows.Length; i++)
		{
			int x = i % stride;
			rows[i] = (x == 0) ? (byte)0 : ((x - 1) % 3 == 0) ? r : ((x - 1) % 3 == 1) ? g : b;
		}
		MemoryStream zipped = new MemoryStream();
		using (ZLibStream zlib = new ZLibStream(zipped, CompressionLevel.Optimal, true))
		{
			zlib.Write(rows, 0, rows.Length);
		}
		byte[] header = new byte[13];
		BinaryPrimitives.WriteInt32BigEndian(header, size);
		BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), size);
		header[8] = 8;		// bits per sample
		header[9] = 2;		// RGB
		MemoryStream png = new MemoryStream();
		png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
		Chunk(png, "IHDR", header);
		Chunk(png, "IDAT", zipped.ToArray());
		Chunk(png, "IEND", new byte[0]);
		return png.ToArray();
	}

	private static void Chunk(Stream png, string type, byte[] data)
	{
		byte[] body = new byte[4 + data.Length];
		Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
		data.CopyTo(body, 4);
		uint crc = 0xFFFFFFFF;
		foreach (byte value in body)
		{
			crc ^= value;
			for (int k = 0; k < 8; k++)
			{
				crc = ((crc & 1) != 0) ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
		}
		byte[] number = new byte[4];
		BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
		png.Write(number);
		png.Write(body);
		BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
		png.Write(number);
	}
}
