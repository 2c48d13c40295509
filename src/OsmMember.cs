/*
 * Maps OpenStreetMap relation XML for XmlSerializer. OsmMember holds one member's type, ref and
 * role attributes. OsmRelation holds the id, visibility, user and timestamp attributes, along with
 * its repeated tag and member children.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

[XmlRoot("member")]
public class OsmMember{

	#region Attribute: type
	[XmlAttribute("type")]
	public string type;
	#endregion

	#region Attribute: reference
	/// <summary>
	/// The member ref is read as a long, while relation, way and node-ref ids in these classes are
	/// ints.
	/// </summary>
	[XmlAttribute(DataType="long", AttributeName="ref")]
	public long		reference;
	#endregion

	#region Attribute: role
	[XmlAttribute("role")]
	public string role;
	#endregion
}

[XmlRoot("relation")]
public class OsmRelation: IComparable{ 
	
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
	
	#region Element: Tag
	[XmlElement("tag")]
	public OsmTag[] Tags;
	#endregion
	
	#region Element: member
	[XmlElement("member")]
	public OsmMember[] Members;
	#endregion

	/// <summary>
	/// Orders relations by Id. Any argument that is not an OsmRelation, null included, throws
	/// ArgumentException.
	/// </summary>
	public int CompareTo(object obj)
	{
		if(obj is OsmRelation)
		{
			OsmRelation temp = (OsmRelation)obj;
			return Id.CompareTo(temp.Id);
		}
		throw new ArgumentException("Object is not a Relation");
	}
}
