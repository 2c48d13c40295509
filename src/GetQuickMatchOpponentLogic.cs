/*
 * Asks for a quick-match opponent for the signed-in player, in order-dependent mode. When the
 * reply's status is "SUCCESS" it reads the attack results and the opponent ID. Otherwise both stay
 * unset and CanAttack reports false.
 */
using System.Collections;

public class GetQuickMatchOpponentLogic : TransactionLogic
{
	private string m_opponentID;

	private GetAttackDataLogic.AttackResults m_results;

	public GetQuickMatchOpponentLogic()
		: base(TransactionLogic.eProperties.ORDER_DEPENDENT)
	{
	}

	public override string GetHandlerID()
	{
		return "getQuickMatchOpponent";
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
		// A null or empty reply still counts as handled and leaves no results.
		if (string.IsNullOrEmpty(json))
		{
			return true;
		}
		HashTableReader hashTableReader = new HashTableReader(json);
		string status = null;
		hashTableReader.Serialise("status", ref status);
		if (status == "SUCCESS")
		{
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
