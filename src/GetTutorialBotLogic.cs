/*
 * Fetches a tutorial bot by the constructor's id, sending the player's credentials. A non-empty
 * reply is read as attack results with no status check, and the base's immune time is set to -1.0
 * before GetResults hands them out. An empty reply leaves the results null.
 */
using System.Collections;

public class GetTutorialBotLogic : TransactionLogic
{
	private GetAttackDataLogic.AttackResults m_results;

	private int m_id;

	public GetTutorialBotLogic(int id)
		: base(0)
	{
		m_id = id;
	}

	public override string GetHandlerID()
	{
		return "getTutorialBot";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["id"] = m_id;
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
		m_results = new GetAttackDataLogic.AttackResults(hashTableReader);
		m_results.m_baseData.SetImmuneTime(-1.0);
		return true;
	}

	public GetAttackDataLogic.AttackResults GetResults()
	{
		return m_results;
	}
}
