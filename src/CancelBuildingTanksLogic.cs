/*
 * Builds a transaction that cancels tank production in a local player's factory. Apply refunds the
 * factory's current build cost and then cancels the build.
 */
using System;
using System.Collections;

public class CancelBuildingTanksLogic : TransactionLogic
{
	private TankFactoryInstance m_factory;

	public CancelBuildingTanksLogic(TankFactoryInstance factory)
		: base(eProperties.ORDER_DEPENDENT)
	{
		Assert.Test(factory.IsLocalPlayer(), "Tank factory not local", null);
		m_factory = factory;
	}

	public override string GetHandlerID()
	{
		return "cancelBuildingTanks";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["ID"] = m_factory.ID;
	}

	protected override void Apply()
	{
		// The cost is read before CancelBuild changes the factory, so the refund matches the queue
		// being cancelled.
		ItemCost totalCost = m_factory.GetTotalCost();
		PlayerData.GetResourceInventory().Refund(totalCost);
		m_factory.CancelBuild();
	}

	protected override bool HandleResponse(string json)
	{
		return true;
	}
}
