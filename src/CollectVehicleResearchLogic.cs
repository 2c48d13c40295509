/*
 * Builds a transaction that collects finished vehicle research from a lab. Apply collects it and
 * reports an upgrade to achievements.
 */
using System.Collections;

public class CollectVehicleResearchLogic : TransactionLogic
{
	private ResearchLabInstance m_lab;

	public CollectVehicleResearchLogic(ResearchLabInstance lab)
		: base(eProperties.ORDER_DEPENDENT)
	{
		m_lab = lab;
	}

	public override string GetHandlerID()
	{
		return "collectVehicleResearch";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["instID"] = m_lab.ID;
	}

	protected override void Apply()
	{
		m_lab.Collect();
		PlayerData.GetAchievements().UnitUpgradeComplete();
	}

	protected override bool HandleResponse(string json)
	{
		return true;
	}
}
