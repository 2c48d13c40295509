/*
 * Hashes text with MD5 over its UTF-8 bytes and writes each of the sixteen hash bytes as two
 * lower-case hex digits.
 */
using System.Security.Cryptography;
using System.Text;

public static class R2Signature
{
	// Lower-case hex MD5 of the UTF-8 text.
	public static string Md5Sum(string text)
	{
		byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text));
		StringBuilder builder = new StringBuilder(hash.Length * 2);
		foreach (byte b in hash)
		{
			builder.Append(b.ToString("x2"));
		}
		return builder.ToString();
	}
}
