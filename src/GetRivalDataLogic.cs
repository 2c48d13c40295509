/*
 * Fetches rival data for the signed-in player. If the reply holds a "rivals" object, it is passed
 * to the battle data held by PlayerData, and nothing is stored on this object.
 */
using System.Collections;

public class GetRivalDataLogic : TransactionLogic
{
	public GetRivalDataLogic()
		: base(0)
	{
	}

	public override string GetHandlerID()
	{
		return "getRivalData";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
	}

	protected override void Apply()
	{
	}

	protected override bool HandleResponse(string json)
	{
		HashTableReader hashTableReader = new HashTableReader(json);
		if (hashTableReader.Push("rivals"))
		{
			PlayerData.GetBattleData().ReadRivalData(hashTableReader.GetHashtable());
		}
		hashTableReader.Pop();
		return true;
	}
}
