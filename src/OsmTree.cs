/*
 * Maps the root osm element, with its version and generator attributes and its node, way and
 * relation arrays. Sort orders Nodes and Ways in place through their CompareTo methods, and leaves
 * Relations in document order.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

[XmlRoot("osm")]
public class OsmTree{

	#region Header
	[XmlAttribute("version")]
	public string Version {get; set;}
	
	[XmlAttribute("generator")]
	public string Generator {get; set;}
	#endregion
	
	#region Nodes
	[XmlElement("node")]
	public OsmNode[] Nodes {get; set;}
	#endregion
	
	#region Ways
	[XmlElement("way")]
	public OsmWay[] Ways {get; set;}
	#endregion
	
	#region Relations
	[XmlElement("relation")]
	public OsmRelation[] Relations {get; set;}
	#endregion
	
	#region Description
	public string Descripton {get; set;}
	#endregion
	
	/// <summary>
	/// Array.Sort throws ArgumentNullException if either array is null.
	/// </summary>
	public void Sort(){
		Array.Sort(Nodes);
		Array.Sort(Ways);
	}
}
