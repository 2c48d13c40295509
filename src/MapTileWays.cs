using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Text;
using UnityEngine;

/// <summary>
/// Object to cache map ways
/// </summary>
public class MapTileWays : MapTileData
{
    string m_filepath;
	bool m_valid;

	Dictionary<int, MapCoord> m_nodes = new Dictionary<int, MapCoord>();
	Dictionary<int, MapWay> m_ways = new Dictionary<int, MapWay>();

	/// <summary>
	/// Constructor
	/// </summary>
	public MapTileWays(int x, int y, int zoom) : base(x, y, zoom) 
	{
		// load way data from disk if it's there
		LoadWaysFromDisk();
	}

	void LoadWaysFromDisk()
	{
		// get filepaths
		string xPath = MapSettings.GetXPath(X, Zoom, MapServices.Instance().GetName());

		// m_valid is set only after a fresh file is read, unlike MapTilePOI.
		m_filepath = MapSettings.GetYPath(xPath, Y) + ".way";

		// make sure the directory exits
		if (!Directory.Exists(xPath))
		{
			Directory.CreateDirectory(xPath);
			return;
		}

		// check file existance
		if (File.Exists(m_filepath))
		{
			// check expiry
			TimeSpan diff = DateTime.Now - File.GetLastWriteTime(m_filepath);
			if (diff.TotalMinutes <= MapSettings.CacheExpiryTime())
			{
				ReadFromDisk();
				m_valid = true;				
			}
		}
	}

	/// <summary>
	/// Returns true if the object has valid data
	/// </summary>
	/// <returns></returns>
	public bool IsValid()
	{
		return m_valid;
	}

	/// <summary>
	/// Handles data coming back from the web server
	/// </summary>
	public void WaysDownloaded(bool success, byte[] wayData)
	{
		if (success && wayData != null)
		{
			m_valid = true;
			DeserialiseWays(wayData);

			// make sure the filepath exists
			string zoomPath = MapSettings.GetZoompath(Zoom, MapServices.Instance().GetName());

			if (!Directory.Exists(zoomPath))
			{
				Directory.CreateDirectory(zoomPath);
			}

			// save the file to disk
			WriteToDisk();
		}
		else
		{
			Debug.LogWarning("Failed to download way tile: " + m_filepath);
		}
	}

	/// <summary>
	/// Deserialises the way data from a serialised format
	/// </summary>
	void DeserialiseWays(byte[] data)
	{
		XmlSerializer ser = new XmlSerializer(typeof(OsmTree));

		try
		{
			using (StringReader reader = new StringReader(Encoding.UTF8.GetString(data)))
			{
				OsmTree root = (OsmTree)ser.Deserialize(reader);

				// add the nodes to the cache
				if (root.Nodes != null)
				{
					foreach (OsmNode node in root.Nodes)
					{
						// The first node seen wins; duplicate ids are skipped.
						if (!m_nodes.ContainsKey(node.Id))
							m_nodes[node.Id] = new MapCoord((float)node.Lat, (float)node.Lon);
					}
				}

				// populate ways
				if (root.Ways != null)
				{
					foreach (OsmWay way in root.Ways)
					{
						if (!m_ways.ContainsKey(way.Id))
						{
							MapWay mapWay = new MapWay(way.Id);

							foreach (OsmWayNode wayNode in way.Nodes)
							{
								mapWay.nodes.Add(wayNode.Reference);
								// Throws KeyNotFoundException if a way names a node not in this
								// tile's XML; only InvalidOperationException is caught below.
								mapWay.Encapsulate(m_nodes[wayNode.Reference]);
							}

							// parse the ways tags
							string bareWayRef = string.Empty;
							string wayName = string.Empty;
							
							foreach(OsmTag tag in way.Tags)
							{
								if(tag.Key == "ref")
								{
									bareWayRef = tag.Value;
								}
								else if(tag.Key == "name")
								{
									wayName = tag.Value;
								}
								else if (tag.Key == "highway")
								{
									mapWay.areaFlag = MapWay.eAreaFlag.NONE;
								}
							}

							// The name falls back to the ref tag, e.g. ref "A1" with no name gives
							// "A1".
							mapWay.name = wayName.Length > 0 ? wayName : bareWayRef;

							m_ways[way.Id] = mapWay;
						}
					}
				}
			} // using
		}
		catch (InvalidOperationException ex)
		{
			Debug.LogWarning("Invalid way data format: " + ex.Message);
		}
	}
	

	void ReadFromDisk()
	{
		m_nodes.Clear();
		m_ways.Clear();

		using (FileStream fs = new FileStream(m_filepath, FileMode.Open))
		{
			using (BinaryReader reader = new BinaryReader(fs))
			{			
				// read nodes
				int nodeCount = reader.ReadInt32();
				for (int i = 0; i < nodeCount; i++)
				{
					// Unlike MapTilePOI files, this file has no version byte; the layout must
					// exactly mirror WriteToDisk.
					int nodeKey = reader.ReadInt32();

					float lat = reader.ReadSingle();
					float lon = reader.ReadSingle();

					m_nodes[nodeKey] = new MapCoord(lat, lon);
				}

				// read ways
				int wayCount = reader.ReadInt32();
				for (int i = 0; i < wayCount; i++)
				{
					int wayKey = reader.ReadInt32();
					MapWay way = new MapWay(wayKey);

					// read area flag and skip it
					reader.ReadString();

					way.name = reader.ReadString();

					// read pointwise info
					Vector3 lastPoint = Vector3.zero;

					nodeCount = reader.ReadInt32();
					for (int j = 0; j < nodeCount; j++)
					{
						int nodeKey = reader.ReadInt32();
						Vector3 nodePos = MapUtils.MapToLocalPos(m_nodes[nodeKey]);

						// dont add points that are closer than 2 cms
						if (j > 0 && j < nodeCount - 1)
						{
							if ((nodePos - lastPoint).magnitude < 0.02f)
								continue;
						}

						way.nodes.Add(nodeKey);
						way.Encapsulate(m_nodes[nodeKey]);

						lastPoint = nodePos;
					}

					m_ways[wayKey] = way;
				}
			}
		}
	}

	void WriteToDisk()
	{
		// Write to the serialised format
		using (FileStream fs = new FileStream(m_filepath, FileMode.Create))
		{
			using (BinaryWriter writer = new BinaryWriter(fs))
			{				
				// write nodes
				writer.Write(m_nodes.Count);
				foreach (KeyValuePair<int, MapCoord> nodeDesc in m_nodes)
				{
					writer.Write(nodeDesc.Key);
					writer.Write(nodeDesc.Value.Latitude);
					writer.Write(nodeDesc.Value.Longitude);
				}

				// write ways
				writer.Write(m_ways.Count);
				foreach (KeyValuePair<int, MapWay> wayDesc in m_ways)
				{
					MapWay wayData = wayDesc.Value;

					writer.Write(wayDesc.Key);
					writer.Write(wayData.areaFlag.ToString());
					// A null name would throw here; names from the download are never null.
					writer.Write(wayData.name);
					writer.Write(wayData.nodes.Count);

					foreach (int nodeDesc in wayData.nodes)
					{
						writer.Write(nodeDesc);
					}

				}
				
			} // using
		} // using
	}

	public Dictionary<int, MapCoord> Nodes
	{
		get { return m_nodes; }
	}

	public Dictionary<int, MapWay> Ways
	{
		get { return m_ways; }
	}
}
