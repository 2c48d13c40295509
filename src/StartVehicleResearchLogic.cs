/*
 * Keeps the lab and the definition by reference. The research cost is read from the definition
 * twice: once by GetData for the request and once by Apply for the payment.
 */
using System.Collections;

// Starts researching the next level of a unit type in a lab and pays its research cost.
public class StartVehicleResearchLogic : TransactionLogic
{
	private ResearchLabInstance m_lab;
	private TankDefinition m_definition;

	public StartVehicleResearchLogic(ResearchLabInstance lab, TankDefinition definition)
		: base(eProperties.ORDER_DEPENDENT)
	{
		Assert.Test(lab.IsLocalPlayer(), "Lab not local");
		m_lab = lab;
		m_definition = definition;
	}

	public override string GetHandlerID()
	{
		return "startVehicleResearch";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["ID"] = m_lab.ID;
		ht["defID"] = m_definition.ID;
		// "ID" carries the lab's instance ID, while "defID" names the unit level being researched.
		ht["cost"] = ItemCost.Write(m_definition.m_researchCost);
	}

	protected override void Apply()
	{
		PlayerData.GetResourceInventory().Spend(m_definition.m_researchCost, "start_vehicle_research");
		m_lab.StartResearch(m_definition);
	}

	protected override bool HandleResponse(string json)
	{
		return true;
	}
}
