using System.Text;

// 32-bit FNV-1a over the UTF-8 bytes of the text; the map vector data's tag hashes use the same.
public static class FNV1a_32
{
	private const uint OFFSET_BASIS = 2166136261;
	private const uint PRIME = 16777619;

	public static uint GetHash(string text)
	{
		uint hash = OFFSET_BASIS;
		foreach (byte b in Encoding.UTF8.GetBytes(text))
		{
			hash ^= b;
			hash *= PRIME;
		}
		return hash;
	}
}
