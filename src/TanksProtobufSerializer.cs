using System;
using System.IO;
using ProtoBuf;

// Reads the protobuf messages of the map services (vector_data) through protobuf-net.
public class TanksProtobufSerializer
{
	// A non-null value is merged into; -1 reads to the end of the stream.
	public object Deserialize(Stream source, object value, Type type)
	{
		return Serializer.NonGeneric.Deserialize(type, source, value, null, -1);
	}
}
