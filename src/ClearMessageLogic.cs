/*
 * Builds a transaction that clears the player's current message. Apply logs an analytics event
 * with the message text and action, and then clears the message data.
 */
using System.Collections;
using System.Collections.Generic;

public class ClearMessageLogic : TransactionLogic
{
	public ClearMessageLogic()
		: base(eProperties.ORDER_DEPENDENT)
	{
	}

	public override string GetHandlerID()
	{
		return "clearMessage";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
	}

	protected override void Apply()
	{
		Dictionary<string, string> paramsDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
		paramsDictionary.Add("gems_cost", PlayerData.GetMessageData().GetText());
		paramsDictionary.Add("action", PlayerData.GetMessageData().GetAction());
		AnalyticsTracker.Instance().LogEvent("client_message_seen", paramsDictionary);
		// The analytics values are read before Clear, which empties the message data they come
		// from.
		PlayerData.GetMessageData().Clear();
	}

	protected override bool HandleResponse(string json)
	{
		return true;
	}
}
