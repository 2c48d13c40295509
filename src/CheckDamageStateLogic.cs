/*
 * Builds a transaction that sends the client's data-version numbers and asks whether the player's
 * base state must be reloaded. HandleResponse parses the status into eResult. On STRONG it can
 * clear pending transactions, and it reloads base data and cached medals from the response.
 * Callers read the outcome through GetResult afterwards.
 */
using System;
using System.Collections;

public class CheckDamageStateLogic : TransactionLogic
{
	public enum eResult
	{
		STRONG,
		NOT_DAMAGED,
		ERROR
	}

	private BaseData m_baseData;

	/// <summary>
	/// Stays ERROR until a response is parsed.
	/// </summary>
	private eResult m_result = eResult.ERROR;

	public CheckDamageStateLogic()
		: base(eProperties.ORDER_DEPENDENT)
	{
	}

	public override string GetHandlerID()
	{
		return "checkDamageState";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["tanksVersion"] = GameData.Instance().GetTanksVersion();
		ht["gameParamsVersion"] = GameData.Instance().GetGameParamsVersion();
		ht["buildingsVersion"] = GameData.Instance().GetBuildingsVersion();
		ht["segmentVersion"] = GameData.Instance().GetSegmentationVersion();
		ht["gameTweaksVersion"] = GameData.Instance().GetGameTweaksVersion();
		ht["getRanks"] = PlayerLeaderboardCache.Instance().IsRankOutOfDate();
	}

	protected override void Apply()
	{
	}

	protected override bool HandleResponse(string json)
	{
		Hashtable response = (Hashtable)MiniJSON.JsonDecode(json);
		// The status must be exactly one of the enum names. Any other string makes Enum.Parse
		// throw.
		m_result = (eResult)Enum.Parse(typeof(eResult), response["status"] as string);
		if (m_result == eResult.STRONG)
		{
			if (GameTweaks.Instance().m_clearTransactionsIfDamaged)
			{
				// Queued transactions are dropped before the server's base data replaces the local
				// state, when the tweak flag asks for it.
				ServerTransactionController.Instance().ClearTransactions();
			}
			Hashtable ht = response["baseData"] as Hashtable;
			m_baseData = PlayerData.GetBaseData();
			m_baseData.ReadBaseData(ht, true);
			HashTableReader hashTableReader = new HashTableReader(ht);
			// medals starts at the current value and is passed by reference so Serialise can
			// replace it from medalsCache before it is stored.
			int medals = PlayerData.GetMedals();
			hashTableReader.Serialise("medalsCache", ref medals);
			PlayerData.SetMedals(medals);
			PlayerData.GetAchievements().LoadedBattleData();
		}
		return true;
	}

	public eResult GetResult()
	{
		return m_result;
	}
}
