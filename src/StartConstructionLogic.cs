using System.Collections;

/// <summary>
/// Places a new building site and pays for it. The instance ID is taken at construction, so the
/// request and the local site carry the same one.
/// </summary>
public class StartConstructionLogic : TransactionLogic
{
	private string m_defID;

	private float m_lat;

	private float m_lon;

	private int m_instanceID;

	public StartConstructionLogic(string defID, float lat, float lon)
		: base(eProperties.ORDER_DEPENDENT)
	{
		m_defID = defID;
		m_lat = lat;
		m_lon = lon;
		m_instanceID = PlayerData.GetBuildingInventory().GetNextID();
	}

	public override string GetHandlerID()
	{
		return "startConstruction";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["instID"] = m_instanceID;
		ht["defID"] = m_defID;
		ht["lat"] = m_lat;
		ht["lon"] = m_lon;
		// Sent as priced here: a new powerup lab raises the price of the next one.
		ht["cost"] = ItemCost.Write(BuildingStore.Instance().FindBuilding(m_defID).m_cost);
	}

	protected override void Apply()
	{
		BuildingDefinition definition = BuildingStore.Instance().FindBuilding(m_defID);
		// Paid before StartConstruction, which reprices powerup labs.
		PlayerData.GetResourceInventory().Spend(definition.m_cost, "start_construction");
		PlayerData.GetBuildingInventory().StartConstruction(definition, m_instanceID, m_lat, m_lon);
	}

	protected override bool HandleResponse(string json)
	{
		return true;
	}
}
