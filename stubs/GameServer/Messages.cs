// Stand-in for the game server's messages to players: one message a player, in its data until the player has read it.
using System.Collections;

internal static class Messages
{
	// PlayerMessageData's {title, text, action}; a newer message takes the place of one not yet read.
	public static void Put(ServerPlayer player, string title, string text, string action)
	{
		Hashtable message = new Hashtable();
		message["title"] = title;
		message["text"] = text;
		message["action"] = action;
		player.m_data["message"] = message;
	}

	// clearMessage: read.
	public static Hashtable ClearMessage(Hashtable data, ServerPlayer player, ArrayList responses)
	{
		player.m_data.Remove("message");
		return BaseRecord.Status();
	}
}
