/*
 * Builds a transaction that sends the player ID and an osmid to the createPOILogic handler. It
 * changes no local state.
 */
using System.Collections;

public class CreatePOILogic : TransactionLogic
{
	private string m_osmid;

	public CreatePOILogic(string osmid)
		: base(eProperties.ORDER_DEPENDENT)
	{
		m_osmid = osmid;
	}

	public override string GetHandlerID()
	{
		return "createPOILogic";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["osmid"] = m_osmid;
	}

	protected override void Apply()
	{
	}

	protected override bool HandleResponse(string json)
	{
		return true;
	}
}
