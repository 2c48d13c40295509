using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

[XmlRoot("node")]
public class OsmNode:IComparable{
	
	#region Attribute: id
	[XmlAttribute(DataType="int", AttributeName="id")]
	public int Id {get; set;}
	#endregion
	
	#region Attribute: lat
	[XmlAttribute(DataType="double", AttributeName="lat")]
	public double Lat {get; set;}
	#endregion
	
	#region Attribute: lon
	[XmlAttribute(DataType="double", AttributeName="lon")]
	public double Lon {get; set;}
	#endregion
	
	#region Element: tag
	/// <summary>
	/// A list, so a node without tags gives an empty one rather than null: MapTilePOI walks it
	/// unchecked.
	/// </summary>
	[XmlElement("tag")]
	public List<OsmTag> Tags = new List<OsmTag>();
	#endregion
	
	/// <summary>
	/// Orders nodes by Id. Any other object, including null, throws ArgumentException.
	/// </summary>
	public int CompareTo(object obj)
	{
		if(obj is OsmNode){
			OsmNode temp = (OsmNode)obj;
			return Id.CompareTo(temp.Id);
		}
		throw new ArgumentException("Object is not a Node");
	}
}
