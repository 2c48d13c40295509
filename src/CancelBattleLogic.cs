/*
 * Builds a transaction that sends only the player's credentials to the cancelBattle handler. It
 * changes no local state and accepts any response.
 */
using System.Collections;

public class CancelBattleLogic : TransactionLogic
{
	public CancelBattleLogic()
		: base(eProperties.ORDER_DEPENDENT)
	{
	}

	public override string GetHandlerID()
	{
		return "cancelBattle";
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
		return true;
	}
}
