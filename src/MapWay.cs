/*
 * Turns tagged vector way data into a compact record of area flag, layer or road class, name and
 * node ids, plus a latitude/longitude bounding box. CreateMapWay scans the hashed tag keys and
 * values to set these fields, then copies the node ids and grows the box from the node coordinates
 * passed in. Write and Read store the same record in binary: the name, one byte for the layer
 * type, one byte for the area flag, a node count, then the node ids. Read rebuilds the box from
 * the node dictionary, so every stored node id must be present there.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapWay : System.ICloneable
{
	public enum eLayeredType
	{
		TRUNK,
		TRUNK_LINK,
		LAYER,
		BRIDGE,
		TUNNEL,
		COVERED,
		MAIN_ROAD,
		MINOR_ROAD,
		NONE
	}
	
	public enum eAreaFlag
	{
		LANDUSE,
		GRASS,
		WATER,
		COASTLINE,
		CEMETERY,
		CARPARK,
		NONE
	}
	
	public int wayId;
	public List<int> nodes = new List<int>();
	public string name = string.Empty;

	/// <summary>
	/// Min starts at the largest possible values and max at the smallest, so the first Encapsulate
	/// call sets both corners to that coordinate.
	/// </summary>
	public MapCoord minCoord = new MapCoord(90f, 180f);
	public MapCoord maxCoord = new MapCoord(-90f, -180f);

	public bool m_isReal = true;
	public eLayeredType layeredType = eLayeredType.NONE;
	public eAreaFlag areaFlag = eAreaFlag.NONE;

	public MapWay(int id)
	{
		wayId = id;
	}

	/// <summary>
	/// Grows the box one component at a time. Example: after (10,20) the box is min (10,20), max
	/// (10,20); adding (5,30) gives min (5,20), max (10,30).
	/// </summary>
	public void Encapsulate(MapCoord coord)
	{
		minCoord.Latitude = Mathf.Min(minCoord.Latitude, coord.Latitude);
		minCoord.Longitude = Mathf.Min(minCoord.Longitude, coord.Longitude);
		maxCoord.Latitude = Mathf.Max(maxCoord.Latitude, coord.Latitude);
		maxCoord.Longitude = Mathf.Max(maxCoord.Longitude, coord.Longitude);
	}

	public static MapWay CreateMapWay(vector_data.WayData way, Dictionary<int, MapCoord> wayNodes, int wayId)
	{

		bool isHighway = false;
		bool isLandUse = false;
		bool isRoad = false;
		bool isBuilding = false;
		bool isGrass = false;
		bool isWater = false;
		bool isCoastline = false;
		bool isCemetery = false;
		bool isArea = false;
		bool isCarPark = false;

		eLayeredType roadType = eLayeredType.NONE;

		string roadName = string.Empty;

		// Tags are read in order, and each break stops the scan at once, so any name, layer or
		// bridge tag that comes later is never seen.
		foreach(vector_data.TagData tagData in way.tags)
		{
			
			uint k = tagData.fnv_k;
			
			if(k == MapDictionary.HIGHWAY_ID)
			{
				uint v = tagData.fnv_v;
				// These values break without setting any flag, so the way is dropped unless an
				// earlier tag had already set a flag.
				if(v == MapDictionary.FOOTWAY_ID || v == MapDictionary.STEPS_ID || v == MapDictionary.CONVEYOR_ID)
				{
					//We don't want to render footways, steps or conveyor belts
					break;
				}
				else
				{
					isRoad = true;
					isHighway = true;
					
					if(v == MapDictionary.TRUNK_ID)
					{
						LogPrintf("Found way node tag highway: trunk on way " + way.way_id);
						roadType = eLayeredType.TRUNK;
					}
					else if(v == MapDictionary.TRUNK_LINK_ID)
					{
						LogPrintf("Found way node tag highway: trunk_link on way " + way.way_id);
						roadType = eLayeredType.TRUNK_LINK;
					}
					else if(MapSettings.IsMainRoad(MapDictionary.Instance().GetString(v)))
					{
						roadType = eLayeredType.MAIN_ROAD;
					}
					else if(MapSettings.IsMinorRoad(MapDictionary.Instance().GetString(v)))
					{
						roadType = eLayeredType.MINOR_ROAD;
					}
				}
			}
			else if(k == MapDictionary.LANDUSE_ID)
			{
				uint v = tagData.fnv_v;
				
				if(v == MapDictionary.GRASS_ID || v == MapDictionary.RECREATION_GROUND_ID)
				{
					isGrass = true;
					break;
				}
				else if (v == MapDictionary.CEMETARY_ID)
				{
					isCemetery = true;
					break;
				}
				else if(v == MapDictionary.RESERVOIR_ID)
				{
					isWater = true;
					break;
					
				}
				else
				{
					isLandUse = true;
				}


			}
			else if(MapDictionary.NAME_ID == k)
			{
				roadName = tagData.name;
			}
			else if(k == MapDictionary.AMENITY_ID)
			{
				uint v = tagData.fnv_v;
				if (v == MapDictionary.PARKING_ID)
				{
					isCarPark = true;
				}
			}
			else if (k == MapDictionary.LEISURE_ID)
			{
				
				uint v = tagData.fnv_v;
				
				if(v == MapDictionary.PARK_ID || v == MapDictionary.PITCH_ID || v == MapDictionary.GOLF_COURSE_ID)
				{
					isGrass = true;
					break;
				}
			}
			else if(k == MapDictionary.WATERWAY_ID)
			{
				uint v = tagData.fnv_v;
				if(v == MapDictionary.RIVERBANK_ID || v == MapDictionary.DOCK_ID)
				{
					isWater = true;
					break;
				}
			}
			else if (k == MapDictionary.NATURAL_ID)
			{
				
				uint v = tagData.fnv_v;
				if(v == MapDictionary.WATER_ID)
				{
					isWater = true;
					break;
				}
				else if(v == MapDictionary.COASTLINE_ID)
				{
					LogPrintf("Found coastline!");
					isCoastline = true;
					break;
				}
			}
			else if(k == MapDictionary.AREA_ID)
			{
				isArea = true;
			}
			
			// This check is separate from the chain above and overwrites roadType, so whichever
			// layer tag or classified highway tag comes last is kept.
			if(k == MapDictionary.LAYER_ID)
			{
				roadType = eLayeredType.LAYER;
				LogPrintf("Layer tag found " + tagData.layer);
			}
			else if(k == MapDictionary.BRIDGE_ID)
			{
				roadType = eLayeredType.BRIDGE;
				LogPrintf("Bridge tag found");
			}
			else if(k == MapDictionary.TUNNEL_ID)
			{
				roadType = eLayeredType.TUNNEL;
				LogPrintf("Tunnel tag found");
			}
			else if(k == MapDictionary.COVERED_ID)
			{
				roadType = eLayeredType.COVERED;
				LogPrintf("Covered tag found\n");
			}
			
		}

		if(isHighway || isLandUse || isRoad || isGrass || isWater || isCoastline || isCemetery || isCarPark)
		{
			// A negative source way id yields null even when a flag qualified it.
			if(way.way_id >= 0)
			{
				MapWay mapWay = new MapWay(wayId);
				
				// The flags are checked in a fixed priority. Example: highway=primary plus an area
				// tag gives LANDUSE, while highway=primary alone gives NONE, which the road
				// properties below require.
				if(isLandUse || (isArea && (isHighway || isRoad)))
				{
					if(isArea && (isHighway || isRoad))
					{
						LogPrintf("Found an area way that is also a highway way");
					}
					
					mapWay.areaFlag = eAreaFlag.LANDUSE;
				}
				else if(isBuilding)
				{
					LogPrintf("is_building is true! Do we want to handle that?");
				}
				else if(isGrass)
				{
					mapWay.areaFlag = eAreaFlag.GRASS;

				}
				else if(isWater)
				{
					mapWay.areaFlag = eAreaFlag.WATER;
				}
				else if(isCoastline)
				{
					mapWay.areaFlag = eAreaFlag.COASTLINE;
				}
				else if(isCemetery)
				{
					mapWay.areaFlag = eAreaFlag.CEMETERY;
				}
				else if (isCarPark)
				{
					mapWay.areaFlag = eAreaFlag.CARPARK;
				}
				else
				{
					mapWay.areaFlag = eAreaFlag.NONE;
				}
				
				mapWay.name = roadName;
				mapWay.layeredType = roadType;

				if(roadType != eLayeredType.NONE)
				{
					LogPrintf("Found layer type " + roadType + " on way " + roadName);
				}
				
				// The indexer throws KeyNotFoundException when a node id is missing from wayNodes.
				foreach (int node in way.interconnected_node_ids)
				{
					mapWay.nodes.Add(node);
					mapWay.Encapsulate(wayNodes[node]);
				}
				return mapWay;
			}
		}

		return null;
	}
	
	/// <summary>
	/// The body is empty, so every log call in this class does nothing.
	/// </summary>
	static void LogPrintf (string log)
	{
	}
	
	/// <summary>
	/// Must read fields in the same order Write stores them. The enum bytes are cast without
	/// checks, and nodes are appended to any the way already holds, so the bounding box only grows.
	/// </summary>
	public void Read(System.IO.BinaryReader br, Dictionary<int, MapCoord> wayNodes)
	{
		name = br.ReadString();
		
		byte lType = br.ReadByte();
		layeredType = (eLayeredType)lType;
		
		byte aFlag = br.ReadByte();
		areaFlag = (eAreaFlag)aFlag;
		
		//Read length of stored nodes
		int length = br.ReadInt32();
		
		for(int n = 0; n < length; ++n)
		{
			int nodeID = br.ReadInt32();
			
			nodes.Add(nodeID);
			Encapsulate(wayNodes[nodeID]);
		}
	}
	
	public void Write(System.IO.BinaryWriter bw)
	{
		bw.Write(name);
		
		byte layeredTypeByte = (byte)layeredType;
		bw.Write(layeredTypeByte);
		
		byte areaFlagByte = (byte)areaFlag;
		bw.Write(areaFlagByte);
		
		bw.Write(nodes.Count);
		
		foreach(int node in nodes)
		{
			bw.Write(node);
		}
		
	}

	/// <summary>
	/// A closed way needs at least two nodes, with the first equal to the last; a way with one node
	/// counts as open.
	/// </summary>
	public bool IsClosed()
	{
		if(nodes.Count > 1)
		{
			return nodes[0] == nodes[nodes.Count - 1];
		}

		return false;
	}

	/// <summary>
	/// Returns -1 for a way with no nodes, and endNodeId does the same.
	/// </summary>
	public int startNodeId
	{
		get { return (nodes.Count > 0) ? nodes[0] : -1; }
	}

	public int endNodeId
	{
		get { return (nodes.Count > 0) ? nodes[nodes.Count - 1] : -1; }
	}

	/// <summary>
	/// Only ways with no area flag count. BRIDGE and TUNNEL count as main roads, while LAYER,
	/// COVERED and NONE count as neither main nor minor.
	/// </summary>
	public bool isMainRoad
	{
		get { return ((areaFlag == eAreaFlag.NONE) && ((layeredType == eLayeredType.TRUNK) || (layeredType == eLayeredType.TRUNK_LINK) || (layeredType == eLayeredType.MAIN_ROAD) || (layeredType == eLayeredType.BRIDGE) || (layeredType == eLayeredType.TUNNEL))); }
	}

	public bool isMinorRoad
	{
		get { return ((areaFlag == eAreaFlag.NONE) && (layeredType == eLayeredType.MINOR_ROAD)); }
	}
	
	/// <summary>
	/// Only the node list gets its own copy, so adding nodes to the clone leaves the original
	/// unchanged. Every other field is left as MemberwiseClone sets it.
	/// </summary>
	public object Clone(){
		MapWay newWay = (MapWay)this.MemberwiseClone();
		newWay.nodes = new List<int>(nodes);
		return newWay;
	}
}
