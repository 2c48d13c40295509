/*
 * Builds a transaction that collects finished tanks from a local player's factory. Apply collects
 * them and reports the count to achievements.
 */
using System;
using System.Collections;

public class CollectTankLogic : TransactionLogic
{
	private TankFactoryInstance m_factory;

	public CollectTankLogic(TankFactoryInstance factory)
		: base(eProperties.ORDER_DEPENDENT)
	{
		Assert.Test(factory.IsLocalPlayer(), "Factory not local", null);
		m_factory = factory;
	}

	public override string GetHandlerID()
	{
		return "collectTank";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["ID"] = m_factory.ID;
	}

	protected override void Apply()
	{
		// The count is read before Collect, so the achievement gets the number of tanks that were
		// building.
		int numTanksBuilding = m_factory.GetNumTanksBuilding();
		m_factory.Collect(0);
		PlayerData.GetAchievements().UnitsBuilt(numTanksBuilding);
	}

	protected override bool HandleResponse(string json)
	{
		return true;
	}
}
