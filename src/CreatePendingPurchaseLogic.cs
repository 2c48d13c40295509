/*
 * Builds a transaction that passes purchase data to the createPendingPurchase handler. Unlike the
 * other transactions here, it uses eProperties.NONE.
 */
using System.Collections;

public class CreatePendingPurchaseLogic : TransactionLogic
{
	private string m_purchaseData;

	public CreatePendingPurchaseLogic(string purchaseData)
		: base(eProperties.NONE)
	{
		m_purchaseData = purchaseData;
	}

	public override string GetHandlerID()
	{
		return "createPendingPurchase";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["purchaseData"] = m_purchaseData;
	}

	protected override void Apply()
	{
	}

	protected override bool HandleResponse(string json)
	{
		return true;
	}
}
