using System.Collections;

/// <summary>
/// Starts upgrading the base to the next level and pays for it. No finish request follows: the
/// server raises the level itself once the upgrade time has passed.
/// </summary>
public class StartBaseUpgradeLogic : TransactionLogic
{
	private int m_baseLevel;

	private ItemCost m_cost;

	public StartBaseUpgradeLogic()
		: base(eProperties.ORDER_DEPENDENT)
	{
		m_baseLevel = PlayerData.GetBaseData().GetBaseLevel();
		m_cost = GameParams.Instance().m_baseParams.m_params[m_baseLevel + 1].m_cost;
	}

	public override string GetHandlerID()
	{
		return "startBaseUpgrade";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["baseLevel"] = m_baseLevel;
		ht["cost"] = ItemCost.Write(m_cost);
	}

	protected override void Apply()
	{
		PlayerData.GetResourceInventory().Spend(m_cost, "start_base_upgrade");
		PlayerData.GetBaseData().StartUpgrade();
	}

	protected override bool HandleResponse(string json)
	{
		return true;
	}
}
