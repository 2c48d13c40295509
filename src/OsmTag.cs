/*
 * Maps an OpenStreetMap tag element's k and v attributes to Key and Value.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

[XmlRoot("tag")]
public class OsmTag{
	#region Attribute: k
	[XmlAttribute("k")]
	public string Key {get; set;}
	#endregion
	
	#region Attribute: v
	[XmlAttribute("v")]
	public string Value {get; set;}
	#endregion
}
