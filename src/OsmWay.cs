/*
 * Maps an OpenStreetMap way element, with its id, visibility, user and timestamp attributes and
 * its tag and nd children. CompareTo orders ways by Id for OsmTree.Sort and throws
 * ArgumentException for any other object.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

[XmlRoot("way")]
public class OsmWay:IComparable{
	
	#region Attribute: id
	[XmlAttribute(DataType="int", AttributeName="id")]
	public int Id {get; set;}
	#endregion
	
	#region Attribute: visible 
	[XmlAttribute("visible")]
	public string Visible {get; set;}
	#endregion
	
	#region Attribute: user
	[XmlAttribute("user")]
	public string User {get; set;}
	#endregion
	
	#region Attribute: timestamp
	[XmlAttribute("timestamp")]
	public string Timestamp {get; set;}
	#endregion
	
	#region Element: tag
	[XmlElement("tag")]
	public OsmTag[] Tags;
	#endregion
	
	#region Element: nd
	/// <summary>
	/// The nd children are kept in document order, which is the order of nodes along the way.
	/// </summary>
	[XmlElement("nd")]
	public OsmWayNode[] Nodes;
	#endregion
	
	public int CompareTo(object obj)
	{
		if(obj is OsmWay){
			OsmWay temp = (OsmWay)obj;
			return Id.CompareTo(temp.Id);
		}
		throw new ArgumentException("Object is not a Way");
	}
}
