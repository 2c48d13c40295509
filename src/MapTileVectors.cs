/*
 * Holds one map tile's nodes and ways, loaded from a cached ".vec" file beside the tile path or
 * from downloaded bytes that are then saved to that file. The constructor tries the disk cache at
 * once. If the tile is still invalid, a caller downloads its data and passes the bytes to
 * VectorsDownloaded, which deserialises them with TanksProtobufSerializer and writes them out.
 * ReadFromDisk and WriteToDisk must keep one binary layout: a version byte, a node count with id,
 * latitude and longitude per node, then a way count with an id per way followed by MapWay's own
 * data.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using DalvoVik.OSM;

public class MapTileVectors : MapTileData
{
	private const byte FILE_VERSION = 1;
	
	private string m_filepath = null;
	private bool m_valid = false;
	private Dictionary<int, MapCoord> m_nodes = new Dictionary<int, MapCoord>();
	private Dictionary<int, MapWay> m_ways = new Dictionary<int, MapWay> ();

	public Dictionary<int, MapCoord> Nodes
	{
		get {return m_nodes;}
	}
	public Dictionary<int, MapWay> Ways
	{
		get {return m_ways;}
	}

	public MapTileVectors(int x, int y, int zoom) : base(x, y, zoom)
	{
		LoadVectorsFromDisk();
	}
	
	private void LoadVectorsFromDisk()
	{
		string xPath = MapSettings.GetXPath( X, Zoom, MapServices.Instance().GetName() );
		string yPath = MapSettings.GetYPath( xPath, Y );
		m_filepath = yPath + ".vec";
		// A missing X folder means no cached file can exist, so the folder is made and the tile
		// stays invalid until a download arrives.
		if(Directory.Exists( xPath ) == false)
		{
			Directory.CreateDirectory( xPath );
		}
		else if(File.Exists( m_filepath ) == true)
		{
			var timeDelta = DateTime.Now - File.GetLastWriteTime( m_filepath );
			if( timeDelta.TotalMinutes <= MapSettings.CacheExpiryTime() )
			{	// Don't load if older than the cache time.
				ReadFromDisk();
			}
		}
	}
	
	public bool IsValid()
	{
		return m_valid;
	}

	public void VectorsDownloaded(bool success, byte[] vectorData)
	{
		if( success == true && vectorData != null)
		{
			// The flag is set before parsing, so IsValid reports true even when the payload holds
			// no nodes or ways.
			m_valid = true;
			
			DeserialiseVectors(vectorData);
			
			// Resolve zoom level
			string zoomPath = MapSettings.GetZoompath( Zoom, MapServices.Instance().GetName() );
			// Create folder if needed.
			if(Directory.Exists( zoomPath ) == false)
			{
				Directory.CreateDirectory( zoomPath );
			}
			// Write tile to disk
			WriteToDisk();
		}
		else
		{
			Debug.LogWarning("Failed to download vector tile: " + m_filepath);
		}
	}

	void DeserialiseVectors(byte[] data)
	{
		using (MemoryStream stream = new MemoryStream(data))
		{
			TanksProtobufSerializer serialiser = new TanksProtobufSerializer();
			vector_data.Data pmd = serialiser.Deserialize( stream, null, typeof(vector_data.Data) ) as vector_data.Data;
			if(pmd != null)
			{
				foreach (vector_data.NodeData node in pmd.node_data)
				{
					// A node id already held keeps its first coordinate. Nodes are stored before
					// ways because CreateMapWay is handed this node table.
					if (m_nodes.ContainsKey(node.node_id) == false)
					{
						m_nodes[node.node_id] = new MapCoord ((float)(node.loc_lat), (float)(node.loc_lon));
					}
				}
				
				foreach (vector_data.WayData way in pmd.way_data)
				{
					MapWay mapWay = MapWay.CreateMapWay (way, m_nodes, way.way_id);
					if(mapWay != null)
					{
						m_ways [way.way_id] = mapWay;
					}
				}
			}
		}
	}
	
	private void ReadFromDisk()
	{
		m_nodes.Clear();
		m_ways.Clear();

		using (var input = new FileStream(m_filepath, FileMode.Open))
		using (var reader = new BinaryReader(input))
		{
			// A file with another version leaves the tile empty and invalid, since both tables
			// were just cleared; a later successful download overwrites it through WriteToDisk.
			if(reader.ReadByte () != FILE_VERSION)
			{
				return;
			}
			
			int nodeCount = reader.ReadInt32 ();
			for (int i = 0; i < nodeCount; ++i) {
				int nodeID = reader.ReadInt32 ();
				float lat = reader.ReadSingle ();
				float lon = reader.ReadSingle ();
				m_nodes [nodeID] = new MapCoord (lat, lon);
			}
			
			int wayCount = reader.ReadInt32 ();
			for (int iWay = 0; iWay < wayCount; iWay++) {
				int wayID = reader.ReadInt32 ();
				MapWay mapWay = new MapWay(wayID);
				mapWay.Read(reader, m_nodes);
				m_ways [wayID] = mapWay;
			}
		}
		m_valid = true;
	}
	
	private void WriteToDisk()
	{
		using (var output = new FileStream(m_filepath, FileMode.Create))
		using (var writer = new BinaryWriter(output))
		{
			writer.Write( FILE_VERSION );

			writer.Write (m_nodes.Count);
			foreach(KeyValuePair<int, MapCoord> pair in m_nodes)
			{
				writer.Write( pair.Key );
				writer.Write( pair.Value.Latitude );
				writer.Write( pair.Value.Longitude );
			}
			
			writer.Write (m_ways.Count);
			foreach(KeyValuePair<int, MapWay> pair in m_ways)
			{
				writer.Write( pair.Key );
				pair.Value.Write (writer);
			}
		}
	}
}
