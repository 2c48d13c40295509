// Stand-in for the map services' OpenStreetMap database: one small .osm extract, cut per box into vector_data or OSM XML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml;
using ProtoBuf;

internal class OsmExtract
{
	public class Node
	{
		public int m_id;
		public double m_lat;
		public double m_lon;
		public List<KeyValuePair<string, string>> m_tags = new List<KeyValuePair<string, string>>();

		public string Tag(string key)
		{
			return m_tags.Find(t => t.Key == key).Value;
		}

		public bool In(double minLat, double minLon, double maxLat, double maxLon)
		{
			return m_lat >= minLat && m_lat <= maxLat && m_lon >= minLon && m_lon <= maxLon;
		}
	}

	public class Way
	{
		public int m_id;
		public List<int> m_nodes = new List<int>();
		public List<KeyValuePair<string, string>> m_tags = new List<KeyValuePair<string, string>>();
	}

	public Dictionary<int, Node> m_nodes = new Dictionary<int, Node>();
	public List<Way> m_ways = new List<Way>();

	public OsmExtract(string file)
	{
		XmlDocument doc = new XmlDocument();
		doc.Load(file);
		foreach (XmlElement element in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
		{
			int id = int.Parse(element.GetAttribute("id"), CultureInfo.InvariantCulture);
			List<KeyValuePair<string, string>> tags = new List<KeyValuePair<string, string>>();
			foreach (XmlElement tag in element.GetElementsByTagName("tag"))
			{
				tags.Add(new KeyValuePair<string, string>(tag.GetAttribute("k"), tag.GetAttribute("v")));
			}
			// Only node and way elements are loaded, and relations and every other element are
			// skipped, so no reply ever holds a relation, whereas OpenStreetMap data also has
			// relations.
			if (element.Name == "node")
			{
				m_nodes[id] = new Node { m_id = id, m_tags = tags, m_lat = Double(element, "lat"), m_lon = Double(element, "lon") };
			}
			else if (element.Name == "way")
			{
				Way way = new Way { m_id = id, m_tags = tags };
				foreach (XmlElement nd in element.GetElementsByTagName("nd"))
				{
					way.m_nodes.Add(int.Parse(nd.GetAttribute("ref"), CultureInfo.InvariantCulture));
				}
				m_ways.Add(way);
			}
		}
	}

	private static double Double(XmlElement element, string name)
	{
		return double.Parse(element.GetAttribute(name), CultureInfo.InvariantCulture);
	}

	// Ways with a node in the box, each with all its nodes.
	public List<Way> WaysIn(double minLat, double minLon, double maxLat, double maxLon)
	{
		return m_ways.FindAll(w => w.m_nodes.Exists(n => m_nodes[n].In(minLat, minLon, maxLat, maxLon)));
	}

	// The vector service's reply: tag keys and values as FNV-1a hashes, the name tag first (the
	// client stops reading a way's tags at its surface tag) and carrying its text, a layer its number.
	public byte[] Vectors(double minLat, double minLon, double maxLat, double maxLon)
	{
		vector_data.Data data = new vector_data.Data();
		HashSet<int> sent = new HashSet<int>();
		foreach (Way way in WaysIn(minLat, minLon, maxLat, maxLon))
		{
			vector_data.WayData wayData = new vector_data.WayData { way_id = way.m_id, interconnected_node_ids = way.m_nodes };
			foreach (KeyValuePair<string, string> tag in way.m_tags)
			{
				int layer;
				vector_data.TagData tagData = new vector_data.TagData { fnv_k = FNV1a_32.GetHash(tag.Key), fnv_v = FNV1a_32.GetHash(tag.Value) };
				if (tag.Key == "name")
				{
					tagData.name = tag.Value;
					wayData.tags.Insert(0, tagData);
					continue;
				}
				if (tag.Key == "layer" && int.TryParse(tag.Value, out layer))
				{
					tagData.layer = layer;
				}
				wayData.tags.Add(tagData);
			}
			data.way_data.Add(wayData);
			foreach (int id in way.m_nodes)
			{
				if (sent.Add(id))
				{
					data.node_data.Add(new vector_data.NodeData { node_id = id, loc_lat = m_nodes[id].m_lat, loc_lon = m_nodes[id].m_lon });
				}
			}
		}
		using (MemoryStream stream = new MemoryStream())
		{
			Serializer.Serialize(stream, data);
			return stream.ToArray();
		}
	}

	// As an XAPI query "key=v1|v2" over the box answers: the matching nodes, and the matching ways
	// with all their nodes, nodes first.
	public string OsmXml(double minLat, double minLon, double maxLat, double maxLon, string key, string[] values)
	{
		Predicate<List<KeyValuePair<string, string>>> matches = tags => tags.Exists(t => t.Key == key && Array.IndexOf(values, t.Value) >= 0);
		SortedDictionary<int, Node> nodes = new SortedDictionary<int, Node>();
		foreach (Node node in m_nodes.Values)
		{
			if (matches(node.m_tags) && node.In(minLat, minLon, maxLat, maxLon))
			{
				nodes[node.m_id] = node;
			}
		}
		List<Way> ways = WaysIn(minLat, minLon, maxLat, maxLon).FindAll(w => matches(w.m_tags));
		foreach (Way way in ways)
		{
			way.m_nodes.ForEach(n => nodes[n] = m_nodes[n]);
		}
		StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<osm version=\"0.6\" generator=\"GameServer\">\n");
		foreach (Node node in nodes.Values)
		{
			xml.AppendFormat(CultureInfo.InvariantCulture, "<node id=\"{0}\" lat=\"{1}\" lon=\"{2}\">", node.m_id, node.m_lat, node.m_lon);
			AppendTags(xml, node.m_tags);
			xml.Append("</node>\n");
		}
		foreach (Way way in ways)
		{
			xml.Append("<way id=\"" + way.m_id + "\">");
			way.m_nodes.ForEach(n => xml.Append("<nd ref=\"" + n + "\"/>"));
			AppendTags(xml, way.m_tags);
			xml.Append("</way>\n");
		}
		return xml.Append("</osm>\n").ToString();
	}

	private static void AppendTags(StringBuilder xml, List<KeyValuePair<string, string>> tags)
	{
		foreach (KeyValuePair<string, string> tag in tags)
		{
			xml.Append("<tag k=\"" + SecurityElement.Escape(tag.Key) + "\" v=\"" + SecurityElement.Escape(tag.Value) + "\"/>");
		}
	}
}
