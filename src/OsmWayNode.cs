/*
 * Holds the node id that a way's nd element refers to, read from its ref attribute.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

[XmlRoot("nd")]
public class OsmWayNode{
	#region Attribute: reference
	[XmlAttribute(DataType="int", AttributeName="ref")]
	public int Reference {get; set;}
	#endregion
}
