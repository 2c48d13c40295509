using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The cipher of the parameter files: AES-256-CBC with PKCS7 padding over the UTF-8 text, the key
/// being SHA-256 of KEY_PHRASE. The text form is Base64 of a fresh random 16-byte IV followed by
/// the cipher bytes. The server encrypts the files it sends the same way.
/// </summary>
public class Encryption
{
	private const string KEY_PHRASE = "tank game parameter files";
	private const int IV_SIZE = 16;

	private static Encryption g_instance = null;

	private byte[] m_key;

	public static Encryption Instance()
	{
		if (g_instance == null)
		{
			g_instance = new Encryption();
		}
		return g_instance;
	}

	private Encryption()
	{
		m_key = SHA256.HashData(Encoding.UTF8.GetBytes(KEY_PHRASE));
	}

	public string Encrypt(string text)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Key = m_key;
			byte[] iv = RandomNumberGenerator.GetBytes(IV_SIZE);
			byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv, PaddingMode.PKCS7);
			byte[] output = new byte[IV_SIZE + cipher.Length];
			Buffer.BlockCopy(iv, 0, output, 0, IV_SIZE);
			Buffer.BlockCopy(cipher, 0, output, IV_SIZE, cipher.Length);
			return Convert.ToBase64String(output);
		}
	}

	public string Decrypt(string encrypted)
	{
		byte[] input = Convert.FromBase64String(encrypted);
		if (input.Length < IV_SIZE)
		{
			throw new CryptographicException("Encrypted text too short");
		}
		using (Aes aes = Aes.Create())
		{
			aes.Key = m_key;
			byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(input, IV_SIZE, input.Length - IV_SIZE), new ReadOnlySpan<byte>(input, 0, IV_SIZE), PaddingMode.PKCS7);
			return Encoding.UTF8.GetString(plain);
		}
	}
}
