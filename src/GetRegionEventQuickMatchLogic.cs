/*
 * Requests a region-event quick-match opponent, in order-dependent mode, with the player's
 * credentials. A reply whose status is exactly "SUCCESS" yields the attack results and opponent
 * ID. Any other status, or an empty reply, leaves the results null, so CanAttack returns false.
 */
using System.Collections;

public class GetRegionEventQuickMatchLogic : TransactionLogic
{
	private string m_opponentID;

	private GetAttackDataLogic.AttackResults m_results;

	public GetRegionEventQuickMatchLogic()
		: base(TransactionLogic.eProperties.ORDER_DEPENDENT)
	{
	}

	public override string GetHandlerID()
	{
		return "getRegionEventQuickMatch";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
	}

	protected override void Apply()
	{
	}

	protected override bool HandleResponse(string json)
	{
		if (string.IsNullOrEmpty(json))
		{
			return true;
		}
		HashTableReader hashTableReader = new HashTableReader(json);
		string status = null;
		hashTableReader.Serialise("status", ref status);
		if (status == "SUCCESS")
		{
			// The attack results are read from the same top-level reader, before the opponent ID.
			m_results = new GetAttackDataLogic.AttackResults(hashTableReader);
			hashTableReader.Serialise("opponentID", ref m_opponentID);
		}
		return true;
	}

	public GetAttackDataLogic.AttackResults GetResults()
	{
		return m_results;
	}

	public bool CanAttack()
	{
		return m_results != null;
	}

	public string GetOpponentID()
	{
		return m_opponentID;
	}
}
