/*
 * Maps hashes of map tag keys and values back to their text for display. The static ID fields hold
 * FNV1a_32.GetHash results computed when the class loads, so callers can compare tag hashes
 * against them before this component exists. Awake registers the component as the shared instance
 * and fills the lookup with the same strings plus extra road types. GetString can name a hash only
 * after Awake has run, or after AddString has been called for that text.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapDictionary : MonoBehaviour
{
	public static uint NAME_ID = FNV1a_32.GetHash("name");

	public static uint HIGHWAY_ID = FNV1a_32.GetHash("highway");
	public static uint FOOTWAY_ID = FNV1a_32.GetHash("footway");
	public static uint STEPS_ID = FNV1a_32.GetHash("steps");
	public static uint CONVEYOR_ID = FNV1a_32.GetHash("conveyor");
	public static uint TRUNK_ID = FNV1a_32.GetHash("trunk");
	public static uint TRUNK_LINK_ID = FNV1a_32.GetHash("trunk_link");

	public static uint LANDUSE_ID = FNV1a_32.GetHash("landuse");
	public static uint GRASS_ID = FNV1a_32.GetHash("grass");
	public static uint RECREATION_GROUND_ID = FNV1a_32.GetHash("recreation_ground");
	public static uint CEMETARY_ID = FNV1a_32.GetHash("cemetery");
	public static uint RESERVOIR_ID = FNV1a_32.GetHash("reservoir");

	public static uint AMENITY_ID = FNV1a_32.GetHash("amenity");
	public static uint PARKING_ID = FNV1a_32.GetHash("parking");

	public static uint LEISURE_ID = FNV1a_32.GetHash("leisure");
	public static uint PARK_ID = FNV1a_32.GetHash("park");
	public static uint PITCH_ID = FNV1a_32.GetHash("pitch");
    public static uint GOLF_COURSE_ID = FNV1a_32.GetHash("golf_course");
    
	public static uint WATERWAY_ID = FNV1a_32.GetHash("waterway");	
	public static uint RIVERBANK_ID = FNV1a_32.GetHash("riverbank");
	public static uint DOCK_ID = FNV1a_32.GetHash("dock");
        
	public static uint NATURAL_ID = FNV1a_32.GetHash("natural");
	public static uint WATER_ID = FNV1a_32.GetHash("water");

	public static uint COASTLINE_ID = FNV1a_32.GetHash("coastline");

	public static uint AREA_ID = FNV1a_32.GetHash("area");
	public static uint LAYER_ID = FNV1a_32.GetHash("layer");
	
	public static uint BRIDGE_ID = FNV1a_32.GetHash("bridge");
	public static uint TUNNEL_ID = FNV1a_32.GetHash("tunnel");
	public static uint COVERED_ID = FNV1a_32.GetHash("covered");
	
	/// <summary>
	/// Set by Awake, and replaced when another component of this type wakes later; Instance()
	/// returns null before any has run.
	/// </summary>
	private static MapDictionary g_instance = null;
	
	/// <summary>
	/// Keyed by hash, so two texts with the same hash share one entry and the last one added wins.
	/// </summary>
	private Dictionary<uint, string> m_lookup = new Dictionary<uint, string>();

	private void Awake()
	{
		g_instance = this;
		// Pre-populate with settings.
		AddString("name");
		AddString("layer");
		AddString("highway");
		AddString("footway");
		AddString("steps");
		AddString("conveyor");
		AddString("trunk");
		AddString("trunk_link");
		AddString("landuse");
		AddString("grass");
		AddString("recreation_ground");
		AddString("cemetery");
		AddString("reservoir");
		AddString("amenity");
		AddString("parking");
		AddString("leisure");
		AddString("park");
		AddString("pitch");
	    AddString("golf_course");
		AddString("waterway");
		AddString("riverbank");
		AddString("dock");
		AddString("natural");
		AddString("water");
		AddString("coastline");
		AddString("area");
		// Adding text that is already present rewrites the same entry with the same value, so
		// repeats such as this one change nothing.
		AddString("layer");
		AddString("bridge");
		AddString("tunnel");
		AddString("covered");
		AddString("primary");
		AddString("secondary");
		AddString("tertiary");
		AddString("residential");
		AddString("unclassified");
		AddString("motorway_link");
		AddString("motorway");
	}
	
	public string GetString(uint fnvHash)
	{
		if(m_lookup.ContainsKey( fnvHash ) == true)
		{
			return m_lookup[ fnvHash ];
		}
		// Hashes never added, such as a tag read from a tile but not listed in Awake, come back as
		// this placeholder rather than null.
		return "<unknown>";
	}
	
	public uint AddString(string text)
	{
		uint hash = FNV1a_32.GetHash( text );
		m_lookup[ hash ] = text;
		return hash;
	}
	
	public static MapDictionary Instance()
	{
		return g_instance;
	}
}
