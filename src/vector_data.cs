using System.Collections.Generic;
using ProtoBuf;

// The map vector service's protobuf message: the nodes and ways cut for one area. Tag keys and
// values are sent as FNV-1a hashes (see MapDictionary); a name tag also carries its text.
public static class vector_data
{
	[ProtoContract]
	public class Data
	{
		[ProtoMember(1)]
		public List<NodeData> node_data = new List<NodeData>();
		[ProtoMember(2)]
		public List<WayData> way_data = new List<WayData>();
	}

	[ProtoContract]
	public class NodeData
	{
		[ProtoMember(1)]
		public int node_id;
		[ProtoMember(2)]
		public double loc_lat;
		[ProtoMember(3)]
		public double loc_lon;
	}

	[ProtoContract]
	public class WayData
	{
		[ProtoMember(1)]
		public int way_id;
		[ProtoMember(2)]
		public List<TagData> tags = new List<TagData>();
		[ProtoMember(3, IsPacked = true)]
		public List<int> interconnected_node_ids = new List<int>();
	}

	[ProtoContract]
	public class TagData
	{
		[ProtoMember(1)]
		public uint fnv_k;
		[ProtoMember(2)]
		public uint fnv_v;
		[ProtoMember(3)]
		public string name;
		[ProtoMember(4)]
		public int layer;
	}
}
