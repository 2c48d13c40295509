/*
 * Turns a construction whose timer has run out into its building. The constructor copies the
 * construction's instance and definition ids, GetData sends them to the "finishConstruction"
 * handler, and Apply finishes the building in the local inventory and records the achievement.
 */
using System.Collections;

/// <summary>
/// Turns a construction whose timer has run out into its building.
/// </summary>
public class FinishConstructionLogic : TransactionLogic
{
	private int m_instanceID;

	private string m_defID;

	public FinishConstructionLogic(ConstructionInstance construction)
		: base(eProperties.ORDER_DEPENDENT)
	{
		m_instanceID = construction.m_instanceID;
		m_defID = construction.m_defID;
	}

	public override string GetHandlerID()
	{
		return "finishConstruction";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["instID"] = m_instanceID;
		ht["defID"] = m_defID;
	}

	protected override void Apply()
	{
		PlayerData.GetBuildingInventory().FinishBuilding(m_instanceID, true);
		PlayerData.GetAchievements().BuildingFinished(m_defID);
	}

	protected override bool HandleResponse(string json)
	{
		// The reply is not read, so any answer counts as success.
		return true;
	}
}
