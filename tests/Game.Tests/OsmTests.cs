/*
 * Checks how the OSM classes behave: a way read by XmlSerializer keeps its id, node references in
 * document order and its tags, ways sort by id through their own comparison, and a relation
 * member's reference holds values beyond int.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

// The map's road vectors arrive as OSM XML read through these classes.
public class OsmTests
{
	const string WayXml =
		"<way id=\"42\" visible=\"true\" user=\"mapper\">" +
		"<nd ref=\"3\"/><nd ref=\"1\"/><nd ref=\"2\"/>" +
		"<tag k=\"highway\" v=\"residential\"/><tag k=\"name\" v=\"Main Street\"/>" +
		"</way>";

	[Fact]
	public void WayKeepsItsNodesInDocumentOrderAndItsTags()
	{
		OsmWay way = (OsmWay)new XmlSerializer(typeof(OsmWay)).Deserialize(new StringReader(WayXml));
		Assert.Equal(42, way.Id);
		// The refs 3, 1, 2 come back as written, not sorted.
		Assert.Equal(new[] { 3, 1, 2 }, Array.ConvertAll(way.Nodes, n => n.Reference));
		Assert.Equal("name", way.Tags[1].Key);
		Assert.Equal("Main Street", way.Tags[1].Value);
	}

	[Fact]
	public void WaysSortByIdAndRefuseOtherObjects()
	{
		OsmWay[] ways = { new OsmWay { Id = 9 }, new OsmWay { Id = 2 }, new OsmWay { Id = 5 } };
		Array.Sort(ways);
		Assert.Equal(new[] { 2, 5, 9 }, Array.ConvertAll(ways, w => w.Id));
		// Comparing a way with a string, not another way, throws.
		Assert.Throws<ArgumentException>(() => ways[0].CompareTo("way"));
	}

	[Fact]
	public void RelationMembersKeepNodeIdsBeyondTheIntRange()
	{
		const string RelationXml = "<relation id=\"7\"><member type=\"node\" ref=\"12345678901\" role=\"stop\"/></relation>";
		OsmRelation relation = (OsmRelation)new XmlSerializer(typeof(OsmRelation)).Deserialize(new StringReader(RelationXml));
		// 12345678901 is above int's 2147483647, so the member's reference must be a long.
		Assert.Equal(12345678901L, relation.Members[0].reference);
	}
}
