/*
 * Builds a transaction that buys a travel ticket with oil for a city. The ticket returned by the
 * server is stored in the player's ticket data.
 */
using System;
using System.Collections;

public class BuyTravelTicketLogic : TransactionLogic
{
	private int m_cityID = -1;

	private int m_cost = -1;

	public BuyTravelTicketLogic(string cityID, int cost)
		: base(eProperties.ORDER_DEPENDENT)
	{
		// The numeric city ID is the third colon-separated part, so "a:b:42" gives 42. Fewer than
		// three parts or a non-number makes the constructor throw.
		m_cityID = Convert.ToInt32(cityID.Split(':')[2]);
		m_cost = cost;
	}

	public override string GetHandlerID()
	{
		return "buyTravelTicket";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["lbID"] = m_cityID;
	}

	protected override void Apply()
	{
		PlayerData.GetResourceInventory().Spend(eResourceType.OIL, m_cost, "buy_travel_ticket");
	}

	protected override bool HandleResponse(string json)
	{
		HashTableReader hashTableReader = new HashTableReader(json);
		object value = hashTableReader.GetValue("ticket");
		// A missing ticket value is ignored, and the response still counts as handled.
		if (value != null)
		{
			PlayerData.GetTicketData().AddTicket(value as Hashtable);
		}
		return true;
	}
}
