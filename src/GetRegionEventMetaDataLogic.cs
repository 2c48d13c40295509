/*
 * Requests metadata for the event ID held by the shared RegionEventData, sending the auth token.
 * The raw reply string goes back to that same object through SetMetaData, with no parsing here.
 */
using System.Collections;

public class GetRegionEventMetaDataLogic : TransactionLogic
{
	public GetRegionEventMetaDataLogic()
		: base(TransactionLogic.eProperties.ORDER_DEPENDENT)
	{
	}

	public override string GetHandlerID()
	{
		return "getRegionEventMetaData";
	}

	protected override void GetData(Hashtable ht)
	{
		RegionEventData regionEventData = PlayerData.GetRegionEventData();
		ht["eventID"] = regionEventData.GetEventID();
		ht["authToken"] = PlayerData.GetPlayerToken();
	}

	protected override void Apply()
	{
	}

	protected override bool HandleResponse(string json)
	{
		RegionEventData regionEventData = PlayerData.GetRegionEventData();
		regionEventData.SetMetaData(json);
		return true;
	}
}
