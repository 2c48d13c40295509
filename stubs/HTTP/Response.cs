// Stand-in for the HTTP library's Response: the body of a finished request.
using System.Text;

namespace HTTP
{
	public class Response
	{
		public byte[] Bytes { get; private set; }

		public string Text { get { return Encoding.UTF8.GetString(Bytes); } }

		public Response(byte[] bytes)
		{
			Bytes = bytes;
		}
	}
}
