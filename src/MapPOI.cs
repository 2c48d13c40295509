/*
 * Holds one map point of interest read from a hashtable message. Read wraps the table in a
 * HashTableReader, and Serialise fills the id, name, category, coordinate and tile indices, then
 * HTML-decodes the name. The category arrives as a string and is stored as a byte. The type
 * property casts that byte to eType, which selects a prefab name through a switch.
 */
using System;
using P31;
using System.Collections;

public class MapPOI
{
    public enum eType
    {
        /// <summary>
        /// Later values count up implicitly from AIRPORT = 0, so the numeric category in the data
        /// must follow this order; for example, category "3" maps to CAFE.
        /// </summary>
        AIRPORT = 0,
        PUBLIC_TRANSPORT,
        PUB,
        CAFE,
        FAST_FOOD,
        RESTAURANT, 
        EDUCATION, 
        FUEL, 
        BANK, 
        HEALTHCARE, 
        ENTERTAINMENT, 
        LAW, 
        RELIGION, 
        PUBLIC, 
        FIRE_STATION, 
        SHOP, 
        HOTEL, 
        SPORT_LEISURE, 
        STADIUM, 
        NUM_TYPES,
        EventVenue
    };
    
    public string 	id = string.Empty;
    public byte 	kind;
    public MapCoord coord = new MapCoord(0.0f, 0.0f);
    public string 	name = string.Empty;
    public MapPOIState m_state;
    public string 	stateTileId;
    public int 		tileX = -1, tileY = -1;
    public bool 	supportsVectors = true;
    public float 	vectorTileScale = 1.0f;   
    
    public eType type	    { get { return (eType)kind;  } }
    /// <summary>
    /// Lower-cased enum name; for example, FAST_FOOD gives "fast_food".
    /// </summary>
    public string typeName	{ get { return type.ToString().ToLower(); } }
    
    public void Serialise(HashTableReader serialiser)
    {    
		serialiser.Serialise(MessageTags.ID, ref id);        
        serialiser.Serialise(MessageTags.Name, ref name);
        
        // Required for reading legacy data
        string cat = string.Empty;
        serialiser.Serialise(MessageTags.Category, ref cat);
        // The category string is parsed as a number, so "15" gives kind 15, which type reads as
        // RESTAURANT.
        kind = Convert.ToByte(cat);
        
        // Read the coord
        coord.Serialise(MessageTags.Location, serialiser);       
        serialiser.Serialise(MessageTags.TileX, ref tileX);
        serialiser.Serialise(MessageTags.TileY, ref tileY);
                
        // Decode POI name
        if(!string.IsNullOrEmpty(name))
        {
            // Decoding runs after the read, so HTML entities in the stored name become plain
            // characters.
            name = HttpEncoder.HtmlDecode(name);
        }
    }
    
    public static MapPOI Read(object ht)
    {        
        MapPOI poi = new MapPOI();
        HashTableReader reader = new HashTableReader(ht as Hashtable);
        poi.Serialise(reader);
        return poi;
    }
    
    public string GetPrefabName()
    {
        return GetPrefabName(type);
    }
    
    public static string GetPrefabName(eType type)
    {
        switch(type)
        {
            case eType.AIRPORT: 		return "POI_AIRPORT";
            case eType.PUBLIC_TRANSPORT:return "POI_TRAIN_STATION";
            case eType.PUB: 			return "POI_BAR";
            case eType.CAFE: 			return "POI_COFFEE";
            case eType.FAST_FOOD: 		return "POI_FAST_FOOD";
            case eType.RESTAURANT: 		return "POI_RESTAURANT";
            case eType.EDUCATION: 		return "POI_SCHOOL";
            case eType.FUEL: 			return "POI_GAS_STATION";
            case eType.BANK: 			return "POI_BANK";
            case eType.HEALTHCARE: 		return "POI_HOSPITAL";
            case eType.ENTERTAINMENT: 	return "POI_ENTERTAINMENT";
            case eType.LAW: 			return "POI_POLICE";
            case eType.RELIGION: 		return "POI_CHURCH";
            case eType.PUBLIC: 			return "POI_PUBLIC";
            case eType.FIRE_STATION: 	return "POI_FIRESTATION";
            case eType.HOTEL: 			return "POI_HOTEL";
            case eType.SPORT_LEISURE: 	return "POI_LEISURE";
            case eType.STADIUM: 		return "POI_STADIUM";
            // SHOP, NUM_TYPES, EventVenue and any out-of-range kind all land here and share the
            // store prefab.
            default: 					return "POI_STORE";
        }
    }
}
