using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Text;
using UnityEngine;

/// <summary>
/// Object to cache map points of interest
/// </summary>
public class MapTilePOI : MapTileData
{
	/// <summary>
	/// Files whose first byte differs are ignored on read; change this whenever the record layout
	/// in WriteToDisk changes.
	/// </summary>
	const byte FILE_VERSION = 10;

	string m_filepath;
	bool m_valid;

	Dictionary<string, MapPOI> m_pois = new Dictionary<string, MapPOI>();
	double m_lastStateTime;

	/// <summary>
	/// Constructor
	/// </summary>
	public MapTilePOI(int x, int y) : base(x, y, 11)
	{
		// load poi data from disk if it's there
		LoadPOIsFromDisk();
	}

	/// <summary>
	/// Missing directories are created and the method returns, since a new directory cannot hold a
	/// file. Files older than CacheExpiryTime minutes are ignored.
	/// </summary>
	void LoadPOIsFromDisk()
	{
		// get filepaths
		string poiPath = MapSettings.GetPoiPath();

		string xPath = Path.Combine(poiPath, X.ToString());
		string yPath = Path.Combine(xPath, Y.ToString());

		// Path is poiPath/x/y/x_y.poi, e.g. poiPath/5/7/5_7.poi.
		m_filepath = Path.Combine(yPath, X + "_" + Y + ".poi");

		// make sure the directory exits
		if (!Directory.Exists(xPath))
		{
			Directory.CreateDirectory(xPath);
			Directory.CreateDirectory(yPath);
			return;
		}

		if (!Directory.Exists(yPath))
		{
			Directory.CreateDirectory(yPath);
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
			}
		}
		
	}

	/// <summary>
	/// Returns true if the object has valid data
	/// </summary>
	public bool IsValid()
	{
		return m_valid;
	}

	/// <summary>
	/// Adds or replaces a poi and saves the tile
	/// </summary>	
	public void AddPOI(MapPOI poi)
	{
		// Rewrites the whole tile file on every single add.
		m_pois[poi.id] = poi;

		WriteToDisk();
	}

	/// <summary>
	/// Sets the data from the poi requests
	/// </summary>
	/// <param name="poiData"></param>
	public void SetSRData(MapPOI[] poiData)
	{
		if (poiData != null)
		{
			// Marked valid even when the array is empty, so an empty server reply still counts as
			// data.
			m_valid = true;
			foreach (MapPOI poi in poiData)
			{
				m_pois[poi.id] = poi;
			}
            WriteToDisk();
        }
	}

	/// <summary>
	/// States for ids not in the tile are dropped; POIs without a state get a default, non-immune
	/// one. The timestamp is refreshed even if nothing matched.
	/// </summary>
	public void SetSRStateData(Dictionary<string, MapPOIState> poiStates)
	{
		// apply the states that came back

        foreach (KeyValuePair<string, MapPOIState> desc in poiStates)
        {
            MapPOI poi;
            if (m_pois.TryGetValue(desc.Key, out poi))
            {
				poi.m_state = desc.Value;
			}
        }

        // make sure all pois have a valid state
        foreach (KeyValuePair<string, MapPOI> desc in m_pois)
		{
			MapPOI poi = desc.Value;

			if(poi.m_state == null)
			{
				poi.m_state = new MapPOIState();
			}
		}

		m_lastStateTime = ServerTime.GetCurrentTimeInSeconds();
	}

	public void SetR2Data(bool success, ArrayList poiData)
	{
		if (success && poiData != null)
		{
			m_valid = true;
			ParseR2Data(poiData);
			WriteToDisk();
		}
		else if(!success) 
		{
			Debug.LogWarning("Failed to download poi tile: " + m_filepath);
		}
	}

	public void SetOsmData(bool success, byte[] poiData)
	{
		if (success && poiData != null)
		{
			m_valid = true;
			DeserialiseOsmData(poiData);
			WriteToDisk();
		}
		else
		{
			Debug.LogWarning("Failed to download poi tile: " + m_filepath);
		}
	}

	public bool HasValidStateData(){
		// check and see if the tile center state has been refreshed recently
		return (ServerTime.GetCurrentTimeInSeconds() - m_lastStateTime) < 300d;
	}

	void DeserialiseOsmData(byte[] data)
	{
		XmlSerializer ser = new XmlSerializer(typeof(OsmTree));

		try
		{
			using (StringReader reader = new StringReader(Encoding.UTF8.GetString(data)))
			{
				OsmTree root = (OsmTree)ser.Deserialize(reader);

				// cache the poi nodes
				if (root.Nodes != null)
				{
					foreach (OsmNode node in root.Nodes)
					{
						// Existing POIs are kept, so data from disk or the server wins over OSM
						// nodes with the same id.
						if (!m_pois.ContainsKey(node.Id.ToString()))
						{
							MapPOI poi = new MapPOI();
							poi.coord = new MapCoord((float)node.Lat, (float)node.Lon);

							foreach (OsmTag tag in node.Tags)
							{
								if (tag.Key == "name")
									poi.name = tag.Value;
							}

							poi.id = node.Id.ToString();

							Assert.Test(!m_pois.ContainsKey(poi.id), "Duplicate POI read from DeserialiseOsmData");

							m_pois[poi.id] = poi;
						}
					}
				}
			}
		}
		catch (InvalidOperationException ex)
		{
			Debug.LogWarning("Invalid poi data format: " + ex.Message);
		}
	}

	/// <summary>
	/// Entries with "location" are event venues keyed by "token"; all others use numeric lat, lon,
	/// kind and id, which the JSON gives as doubles, so they are unboxed as double before
	/// narrowing.
	/// </summary>
	void ParseR2Data(ArrayList poiList)
	{
		foreach (Hashtable poiDesc in poiList)
		{
			MapPOI poi = new MapPOI();

			if (poiDesc.ContainsKey("location"))
			{
				Hashtable coordDesc = poiDesc["location"] as Hashtable;
				poi.coord = new MapCoord((float)(double)coordDesc["latitude"], (float)(double)coordDesc["longitude"]);
				poi.name = poiDesc["name"] as string;
				poi.kind = (byte)MapPOI.eType.EventVenue;
				poi.id = poiDesc["token"] as string;
			}
			else
			{
				poi.coord = new MapCoord((float)(double)poiDesc["lat"], (float)(double)poiDesc["lon"]);
				poi.name = poiDesc["name"] as string;
				poi.kind = (byte)(double)poiDesc["kind"];
				poi.id = ((double)poiDesc["id"]).ToString();
			}

			Assert.Test(!m_pois.ContainsKey(poi.id), "Duplicate POI read from R2Data");

			m_pois[poi.id] = poi; 
		}
	}


	void ReadFromDisk()
	{
		// Cleared before the version check, so an old-version file leaves the tile empty but still
		// marked valid.
		m_pois.Clear();

		using (FileStream fs = new FileStream(m_filepath, FileMode.Open))
		{
			using (BinaryReader reader = new BinaryReader(fs))
			{
				// Check the version, dont read in old files
				byte version = reader.ReadByte();
				if (version != FILE_VERSION)
					return;

				// read pois
				int poiCount = reader.ReadInt32();
				for (int i = 0; i < poiCount; i++)
				{
					MapPOI poi = new MapPOI();

					poi.id = reader.ReadString();
					float lat = reader.ReadSingle();
					float lon = reader.ReadSingle();

					poi.coord = new MapCoord(lat, lon);
					poi.name = reader.ReadString();
					poi.kind = reader.ReadByte();
					

					Assert.Test(!m_pois.ContainsKey(poi.id), "Duplicate poi read from disk");
					m_pois[poi.id] = poi;
				}


			}
			
		}

		m_valid = true;
	}

	/// <summary>
	/// Creates the zoom directory but writes to m_filepath under the POI path set in
	/// LoadPOIsFromDisk.
	/// </summary>
	void WriteToDisk()
	{
		// make sure the filepath exists
		string zoomPath = MapSettings.GetZoompath(Zoom, MapServices.Instance().GetName());

		if (!Directory.Exists(zoomPath))
		{
			Directory.CreateDirectory(zoomPath);
		}

		// Write the tile data
		using (FileStream fs = new FileStream(m_filepath, FileMode.Create))
		{
			using (BinaryWriter writer = new BinaryWriter(fs))
			{
				// Write out the version
				writer.Write(FILE_VERSION);

				// Write out the poi's
				writer.Write(m_pois.Count);
				foreach (KeyValuePair<string, MapPOI> desc in m_pois)
				{
					writer.Write(desc.Key);
					writer.Write(desc.Value.coord.Latitude);
					writer.Write(desc.Value.coord.Longitude);
					// BinaryWriter throws on a null string, so a missing name is saved as empty.
					writer.Write(desc.Value.name ?? string.Empty);
					writer.Write(desc.Value.kind);
				}
			}
		}
	}

	public Dictionary<string, MapPOI> POIs
	{
		get { return m_pois; }
	}
}
