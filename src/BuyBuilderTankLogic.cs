/*
 * Builds a transaction that buys one more builder for a gem price fixed when it is created. Apply
 * spends the gems, adds the builder, logs an analytics event and notifies achievements. The
 * request only reports the current builder count.
 */
using System.Collections;
using System.Collections.Generic;

public class BuyBuilderTankLogic : TransactionLogic
{
	private int m_gemCost = -1;

	public BuyBuilderTankLogic(int gemCost)
		: base(eProperties.ORDER_DEPENDENT)
	{
		m_gemCost = gemCost;
	}

	public override string GetHandlerID()
	{
		return "buyBuilderTank";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["builders"] = PlayerData.GetBaseData().GetBuildersOwned();
	}

	protected override void Apply()
	{
		PlayerData.GetResourceInventory().SpendGems(m_gemCost, "buy_construction_tank");
		PlayerData.GetBaseData().AddBuilder();
		Dictionary<string, string> paramsDictionary = AnalyticsTracker.Instance().GetParamsDictionary();
		paramsDictionary.Add("gems_cost", m_gemCost.ToString());
		// AddBuilder has already run, so the count before the purchase is the current count minus
		// one.
		paramsDictionary.Add("old_num_builders", (PlayerData.GetBaseData().GetBuildersOwned() - 1).ToString());
		paramsDictionary.Add("new_num_builders", PlayerData.GetBaseData().GetBuildersOwned().ToString());
		AnalyticsTracker.Instance().LogEvent("buy_construction_tank", paramsDictionary);
		PlayerData.GetAchievements().BuilderTankBought();
	}

	protected override bool HandleResponse(string json)
	{
		return true;
	}
}
