/*
 * Covers the layers that every reply and parameter file goes through. MiniJSON's decode and encode
 * round trip is checked, and so is HashTableReader's reading of missing keys and mismatched types.
 * HashTableWriter's tables are read back by the reader after passing through JSON. Encryption's
 * cipher must decrypt its own output and throw on cut or short input.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

// Every server reply and parameter file passes through these before the game reads a value.
public class SerialisationTests
{
	[Fact]
	public void JsonRoundTripKeepsNestedTablesListsAndEscapes()
	{
		string json = "{\"base\":{\"level\":2,\"lonlat\":[-0.5,51.25],\"name\":\"Tab\\t\\\"Q\\\" \\u00e9\"},\"ok\":true,\"none\":null}";
		Hashtable table = (Hashtable)MiniJSON.JsonDecode(json);
		Hashtable again = (Hashtable)MiniJSON.JsonDecode(MiniJSON.JsonEncode(table));
		Hashtable baseTable = (Hashtable)again["base"];
		Assert.Equal(2.0, baseTable["level"]);
		Assert.Equal(new ArrayList { -0.5, 51.25 }, (ArrayList)baseTable["lonlat"]);
		Assert.Equal("Tab\t\"Q\" \u00e9", baseTable["name"]);
		Assert.Equal(true, again["ok"]);
		Assert.True(again.ContainsKey("none"));
		// Truncated JSON decodes to null rather than throwing.
		Assert.Null(MiniJSON.JsonDecode("{\"unclosed\":"));
	}

	[Fact]
	public void ReaderFillsOnlyWhatIsThereAndConvertsTypes()
	{
		HashTableReader reader = new HashTableReader("{\"n\":3.6,\"f\":\"x\",\"b\":1,\"s\":7,\"inner\":{\"v\":5},\"arr\":[1,2]}");
		int n = 0, missing = 42, inner = 0, inMissingTable = 9;
		float notNumber = 1.5f;
		bool b = false;
		string s = null;
		reader.Serialise("n", ref n);
		reader.Serialise("missing", ref missing);
		reader.Serialise("f", ref notNumber);
		reader.Serialise("b", ref b);
		reader.Serialise("s", ref s);
		reader.Serialise("inner", r => r.Serialise("v", ref inner));
		reader.Serialise("noTable", r => r.Serialise("v", ref inMissingTable));
		// The cast delegate converts each element, and the result is returned as an object that
		// the caller casts to int[].
		int[] arr = (int[])reader.SerialiseArray("arr", null, typeof(int), HashTableReader.StaticCastInt, null);
		// As read: 3.6 into an int gives 4, rounded rather than truncated. A missing key keeps 42,
		// and "x" into a float keeps 1.5. A number 1 reads as true and a number 7 as the string
		// "7". A missing nested table leaves 9 untouched.
		Assert.Equal((4, 42, 1.5f, true, "7", 5, 9), (n, missing, notNumber, b, s, inner, inMissingTable));
		Assert.Equal(new[] { 1, 2 }, arr);
	}

	[Fact]
	public void WriterOutputReadsBackThroughTheReader()
	{
		HashTableWriter writer = new HashTableWriter();
		int level = 3;
		string id = "FARM_OIL_LV1";
		writer.Serialise("building", w => { w.Serialise("level", ref level); w.Serialise("ID", ref id); });
		HashTableReader reader = new HashTableReader(MiniJSON.JsonEncode(writer.GetHashtable()));
		int readLevel = 0;
		string readId = null;
		reader.Serialise("building", r => { r.Serialise("level", ref readLevel); r.Serialise("ID", ref readId); });
		Assert.Equal((3, "FARM_OIL_LV1"), (readLevel, readId));
	}

	[Fact]
	public void ParameterCipherRoundTripsAndRejectsCutText()
	{
		string text = "{\"tanks\":[{\"ID\":\"TANK_LV0\"}]}";
		string first = Encryption.Instance().Encrypt(text);
		// The same text encrypts differently on each call, yet either output decrypts back to it.
		Assert.NotEqual(first, Encryption.Instance().Encrypt(text));
		Assert.Equal(text, Encryption.Instance().Decrypt(first));
		// Dropping the last byte of the decoded cipher text must raise a CryptographicException,
		// as must an eight-byte input.
		byte[] cut = Convert.FromBase64String(first)[..^1];
		Assert.ThrowsAny<CryptographicException>(() => Encryption.Instance().Decrypt(Convert.ToBase64String(cut)));
		Assert.ThrowsAny<CryptographicException>(() => Encryption.Instance().Decrypt(Convert.ToBase64String(new byte[8])));
	}
}
