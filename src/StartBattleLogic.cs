using System.Collections;

/// <summary>
/// Starts the attack on the base the server handed out last (GetAttackDataLogic and the quick
/// matches). Attacking gives up the player's own shield.
/// </summary>
public class StartBattleLogic : TransactionLogic
{
	// Oil paid to launch the attack.
	private int m_cost;

	public StartBattleLogic(int cost)
		: base(eProperties.ORDER_DEPENDENT)
	{
		m_cost = cost;
	}

	public override string GetHandlerID()
	{
		return "startBattle";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["opponentID"] = BattleController.Instance().m_defenderName;
		ht["cost"] = m_cost;
	}

	protected override void Apply()
	{
		PlayerData.GetResourceInventory().Spend(eResourceType.OIL, m_cost, "start_battle");
		PlayerData.GetPowerupData().DestroyPowerup(ePowerupType.SHIELD);
	}

	protected override bool HandleResponse(string json)
	{
		return true;
	}
}
