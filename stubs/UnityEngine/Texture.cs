// Stand-in for the Unity engine's Texture and Texture2D: size and sampling settings in memory; LoadImage reads the size from PNG/JPEG headers (nothing is drawn, so pixels are not decoded).
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	public class Texture : Object
	{
		protected int m_width;
		protected int m_height;

		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
		public TextureWrapMode wrapMode;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_width = width;
			m_height = height;
		}

		// Data that is neither PNG nor JPEG leaves the texture as it was and reports failure.
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ReadImageSize(data, out w, out h))
			{
				return false;
			}
			m_width = w;
			m_height = h;
			return true;
		}

		static int Big16(byte[] d, int i)
		{
			return (d[i] << 8) | d[i + 1];
		}

		static bool ReadImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null)
			{
				return false;
			}
			// PNG: signature, then the IHDR chunk with big-endian width and height.
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = (Big16(d, 16) << 16) | Big16(d, 18);
				h = (Big16(d, 20) << 16) | Big16(d, 22);
				return w > 0 && h > 0;
			}
			// JPEG: walk the marker segments to the first start-of-frame (SOF0..SOF15 bar DHT, JPG, DAC).
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 4 <= d.Length)
				{
					if (d[i] != 0xFF)
					{
						return false;
					}
					int marker = d[i + 1];
					if (marker == 0xFF)
					{
						i++;
						continue;
					}
					if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD8))
					{
						i += 2;
						continue;
					}
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						if (i + 9 > d.Length)
						{
							return false;
						}
						h = Big16(d, i + 5);
						w = Big16(d, i + 7);
						return w > 0 && h > 0;
					}
					i += 2 + Big16(d, i + 2);
				}
			}
			return false;
		}
	}
}
