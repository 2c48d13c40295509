/*
 * The price is fixed in the constructor, so the request built in GetData and the payment in Apply
 * use the same cost. Apply spends it and starts the upgrade by instance ID. The response is
 * accepted without being read.
 */
using System.Collections;

/// <summary>
/// Starts upgrading one building to the next level and pays for it.
/// </summary>
public class StartBuildingUpgradeLogic : TransactionLogic
{
	private int m_instanceID;

	private string m_defID;

	private ItemCost m_cost;

	public StartBuildingUpgradeLogic(BuildingInstance instance)
		: base(eProperties.ORDER_DEPENDENT)
	{
		Assert.Test(instance.IsLocalPlayer(), "Building not local");
		m_instanceID = instance.ID;
		m_defID = instance.m_defID;
		BuildingDefinition currentDefinition = BuildingStore.Instance().FindBuilding(m_defID);
		// The price comes from the definition that the current one's m_upgradeID names, which is
		// the next level's cost rather than the current level's.
		m_cost = BuildingStore.Instance().FindBuilding(currentDefinition.m_upgradeID).m_cost;
	}

	public override string GetHandlerID()
	{
		return "startBuildingUpgrade";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["instID"] = m_instanceID;
		ht["defID"] = m_defID;
		ht["cost"] = ItemCost.Write(m_cost);
	}

	protected override void Apply()
	{
		PlayerData.GetResourceInventory().Spend(m_cost, "start_building_upgrade");
		PlayerData.GetBuildingInventory().StartUpgrade(m_instanceID);
	}

	protected override bool HandleResponse(string json)
	{
		return true;
	}
}
