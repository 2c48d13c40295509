/*
 * Builds a transaction that claims a pending level-up. Apply claims the level-up and then its
 * reward on the player's points data.
 */
using System.Collections;

public class ClaimLevelUpLogic : TransactionLogic
{
	public ClaimLevelUpLogic()
		: base(eProperties.ORDER_DEPENDENT)
	{
	}

	public override string GetHandlerID()
	{
		return "claimLevelUp";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
	}

	protected override void Apply()
	{
		PlayerData.GetPointsData().ClaimLevelUp();
		PlayerData.GetPointsData().ClaimReward();
	}

	protected override bool HandleResponse(string json)
	{
		return true;
	}
}
