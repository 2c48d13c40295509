// Stand-in for Prime31's HttpEncoder: decoding HTML character references in text from the server.
using System.Net;

namespace P31
{
	public static class HttpEncoder
	{
		public static string HtmlDecode(string s)
		{
			return WebUtility.HtmlDecode(s);
		}
	}
}
