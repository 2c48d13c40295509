/*
 * Holds the nodes and ways for one point of interest. When disk caching is on, the constructor
 * reads a versioned binary cache file if it is recent enough. Otherwise the data comes from
 * protobuf bytes passed to VectorsDownloaded, which also writes the cache when enabled. A
 * timestamp above zero marks the data as loaded. Separately, each node can be marked as inside or
 * outside a play area.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// We deliberately don't define this as a Component, so it cannot
// be attached to GameObjects, because this prevents construction

public class PoiVectors
{
	public bool m_cleaned = false;

	/// <summary>
	/// Stored as the first byte of the cache file; a file with any other value is ignored.
	/// </summary>
	const byte FILE_VERSION = 2;

	// Where the vector data is stored if we use disk caching
	string	m_filepath;
	string	m_poiID;
	bool	m_useDiskCache;
	float	m_timeStamp;
	/// <summary>
	/// Kept until data arrives so that a failed download can ask PoiVectorCacher to fetch it again;
	/// it is set to null once the data is loaded.
	/// </summary>
	MapPOI  m_sourcePOI;
	public MapBounds m_playAreaBounds;

	Dictionary<int, MapCoord> m_nodes = new Dictionary<int, MapCoord>();
	Dictionary<int, MapWay> m_ways = new Dictionary<int, MapWay>();

	Dictionary<int, bool> m_isNodeInPlayArea = new Dictionary<int, bool>();

	public PoiVectors(MapPOI poi, bool useDiskCache)
	{
		m_poiID = poi.id;
		m_sourcePOI = poi;
		m_useDiskCache = useDiskCache;
		if (m_useDiskCache)
		{
			LoadVectorsFromDisk();
		}
	}

	/// <summary>
	/// m_filepath is set only here, so without disk caching it stays null. A missing directory is
	/// created and nothing is read. An existing file is read only if its last write lies within
	/// CacheExpiryTime minutes.
	/// </summary>
	void LoadVectorsFromDisk()
	{
		string vectorPath = MapSettings.GetVectorPath();
		m_filepath = vectorPath + m_poiID + ".vec";
		if (!Directory.Exists(vectorPath))
		{
			Directory.CreateDirectory(vectorPath);
			return;
		}

		if (File.Exists(m_filepath))
		{
			// Is cache valid time?
			System.TimeSpan deltaTime = System.DateTime.Now - File.GetLastWriteTime(m_filepath);
			if (deltaTime.TotalMinutes <= MapSettings.CacheExpiryTime())
			{
				ReadFromDisk();
			}
		}
	}

	public bool IsValid()
	{
		return m_timeStamp > 0;
	}

	public float GetTimestamp()
	{
		return m_timeStamp;
	}

	/// <summary>
	/// Only refreshes data that is already loaded, so it cannot mark empty data as valid.
	/// </summary>
	public void UpdateTimestamp()
	{
		if(IsValid())
		{
			m_timeStamp = Time.realtimeSinceStartup;
		}
	}

	/// <summary>
	/// The dictionaries are not cleared first. Downloaded nodes are added only for ids not already
	/// present, while ways replace any existing way with the same id.
	/// </summary>
	public void VectorsDownloaded(bool success, byte[] vectorData)
	{
		if (success && vectorData != null)
		{
			

			m_timeStamp = Time.realtimeSinceStartup;

			DeserialiseVectors(vectorData);

			string vectorPath = MapSettings.GetVectorPath();
			if (!Directory.Exists(vectorPath))
			{
				Directory.CreateDirectory(vectorPath);
			}

			if(m_useDiskCache)
			{
				WriteToDisk();
			}

			m_sourcePOI = null; // done cancel callback
		}
		else
		{
			Debug.LogWarning("VectorsDownloaded: Failed: " + m_filepath);
			if(m_sourcePOI != null)
			{
				PoiVectorCacher.Instance().CacheVectors(m_sourcePOI);
			}
		}
	}

	private void DeserialiseVectors(byte[] data) {
		using (MemoryStream ms = new MemoryStream(data)) {
			TanksProtobufSerializer serializer = new TanksProtobufSerializer();
			vector_data.Data vectorData = serializer.Deserialize
				(ms, null, typeof(vector_data.Data)) as vector_data.Data;

			if(vectorData != null) {
				foreach(var node in vectorData.node_data) {
					MapCoord coord;
					if(!m_nodes.ContainsKey(node.node_id)) {
						coord = new MapCoord((float)node.loc_lat, (float)node.loc_lon);
						m_nodes[node.node_id] = coord;
					}
				}

				foreach(var way in vectorData.way_data) {
					// Ways are built after all nodes are added so they can look up their node ids
					// in m_nodes; a null result leaves the way out.
					MapWay mapWay = MapWay.CreateMapWay(way, m_nodes, way.way_id);
					if(mapWay != null) {
						m_ways[way.way_id] = mapWay;
					}
				}
			}
		}
	}

	/// <summary>
	/// The dictionaries are cleared before the version check. A mismatched file therefore leaves
	/// them empty and the timestamp unchanged, so IsValid stays false. Layout: a version byte, a
	/// node count, then an id, latitude and longitude for each node, then a way count, then an id
	/// and MapWay payload for each way.
	/// </summary>
	void ReadFromDisk()
	{
		m_nodes.Clear();
		m_ways.Clear();
		using (FileStream filestream = new FileStream(m_filepath, FileMode.Open))
		using (BinaryReader reader = new BinaryReader(filestream))
		{
			// First byte is version
			byte version = reader.ReadByte();
			if (version != FILE_VERSION)
			{
				// No backwards compat so just return
				return;
			}

			int numNodes = reader.ReadInt32();
			for (int i = 0; i < numNodes; ++i)
			{
				int nodeID  = reader.ReadInt32();
				float lat = reader.ReadSingle();
				float lon = reader.ReadSingle();
				m_nodes[nodeID] = new MapCoord(lat, lon);
			}

			int numWays = reader.ReadInt32();
			for (int i = 0; i < numWays; ++i)
			{
				int wayID = reader.ReadInt32();
				MapWay way = new MapWay(wayID);
				way.Read(reader, m_nodes);
				m_ways[wayID] = way;
			}
		}
		m_timeStamp = Time.realtimeSinceStartup;
		m_sourcePOI = null; // done cancel callback
	}

	void WriteToDisk()
	{
		// FileMode.Create overwrites any existing cache file. Values are written in the same order
		// that ReadFromDisk reads them.
		using (FileStream filestream = new FileStream(m_filepath, FileMode.Create))
		using (BinaryWriter writer = new BinaryWriter(filestream))
		{
			// First byte is version
			writer.Write(FILE_VERSION);
			
			writer.Write(m_nodes.Count);
			foreach (KeyValuePair<int, MapCoord> n in m_nodes)
			{
				writer.Write(n.Key);
				writer.Write(n.Value.Latitude);
				writer.Write(n.Value.Longitude);
			}

			writer.Write(m_ways.Count);
			foreach(KeyValuePair<int, MapWay> w in m_ways)
			{
				writer.Write(w.Key);
				w.Value.Write(writer);
			}
		}
	}

	public Dictionary<int, MapCoord> Nodes { get { return m_nodes; } }
	public Dictionary<int, MapWay> Ways { get { return m_ways; } }
	public bool UseDiskCache { get { return m_useDiskCache; } }

	public void SetNodeInsidePlayArea(int node, bool isInside)
	{
		m_isNodeInPlayArea[node] = isInside;
	}

	/// <summary>
	/// A node that was never marked returns false and logs a warning.
	/// </summary>
	public bool IsNodeInsidePlayArea(int node)
	{
		if (!m_isNodeInPlayArea.ContainsKey(node))
		{
			Debug.LogWarning("Node wasn't checked agsint play area bounds: " + node);
			return false;
		}
		return m_isNodeInPlayArea[node];
	}

	/// <summary>
	/// A copy of the bounds is stored, while each current node is tested against the bounds passed
	/// in. Nodes added after this call have no entry until it runs again.
	/// </summary>
	public void MarkNodesInPlayArea(MapBounds playAreaBounds)
	{
		m_playAreaBounds = new MapBounds(playAreaBounds.WorldCentre, playAreaBounds.WorldSize);
		m_playAreaBounds.Recalculate();
		foreach(var n in m_nodes)
		{
			m_isNodeInPlayArea[n.Key] = playAreaBounds.Contains(n.Value);
		}
	}
}
