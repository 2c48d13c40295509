// Keys of a map point of interest in the server's replies.
public static class MessageTags
{
	public const string ID = "id";
	public const string Name = "name";
	public const string Category = "cat";
	public const string Location = "loc";
	public const string TileX = "tx";
	public const string TileY = "ty";
}
