using System.Collections;

/// <summary>
/// Applies a building upgrade whose timer has run out.
/// </summary>
public class FinishBuildingUpgradeLogic : TransactionLogic
{
	private int m_instanceID;

	private string m_defID;

	public FinishBuildingUpgradeLogic(BuildingInstance instance)
		: base(eProperties.ORDER_DEPENDENT)
	{
		m_instanceID = instance.ID;
		m_defID = instance.m_defID;
	}

	public override string GetHandlerID()
	{
		return "finishBuildingUpgrade";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["instID"] = m_instanceID;
		// The level being left, so the server can tell a repeat from a second upgrade.
		ht["defID"] = m_defID;
	}

	protected override void Apply()
	{
		PlayerData.GetBuildingInventory().FinishUpgrading(m_instanceID);
		PlayerData.GetAchievements().BuildingUpgradeFinished();
	}

	protected override bool HandleResponse(string json)
	{
		return true;
	}
}
