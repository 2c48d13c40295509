/*
 * Builds a transaction that collects battle salvage. The AddOil, AddMetal and AddMedals methods
 * add to the player's inventory and also keep running totals. Metal and oil totals go into the
 * request, and Apply clears the salvage. HandleResponse compares the server's amounts with the
 * totals and corrects the inventory by the difference.
 */
using System.Collections;
using UnityEngine;

public class ClaimSalvageLogic : TransactionLogic
{
	private int m_oil;

	private int m_metal;

	private int m_medals;

	public ClaimSalvageLogic()
		: base(eProperties.ORDER_DEPENDENT)
	{
	}

	public override string GetHandlerID()
	{
		return "claimSalvage";
	}

	protected override void GetData(Hashtable ht)
	{
		ht["playerID"] = PlayerData.GetPlayerID();
		ht["authToken"] = PlayerData.GetPlayerToken();
		ht["metal"] = m_metal;
		ht["oil"] = m_oil;
	}

	protected override void Apply()
	{
		PlayerData.GetBattleData().ClearSalvage();
	}

	protected override bool HandleResponse(string json)
	{
		HashTableReader hashTableReader = new HashTableReader(json);
		int oil = 0;
		int metal = 0;
		int medals = 0;
		hashTableReader.Serialise("oil", ref oil);
		hashTableReader.Serialise("metal", ref metal);
		hashTableReader.Serialise("medals", ref medals);
		// The local inventory already holds m_oil, so only the difference is applied. If the
		// server reports 80 and 100 was added, the oil is adjusted by -20.
		if (oil != m_oil)
		{
			Debug.LogWarning("Adjusting salvage oil amount by " + (oil - m_oil));
			PlayerData.GetResourceInventory().Adjust(eResourceType.OIL, oil - m_oil);
		}
		if (metal != m_metal)
		{
			Debug.LogWarning("Adjusting salvage metal amount by " + (metal - m_metal));
			PlayerData.GetResourceInventory().Adjust(eResourceType.METAL, metal - m_metal);
		}
		if (medals != m_medals)
		{
			Debug.LogWarning("Adjusting salvage medals amount by " + (medals - m_medals));
			// Medals are corrected through AwardMedals with the signed difference.
			PlayerData.AwardMedals(medals - m_medals);
		}
		return true;
	}

	public void AddOil(int amount)
	{
		// Zero or negative amounts are ignored, so the totals and the inventory never go down
		// here.
		if (amount > 0)
		{
			m_oil += amount;
			PlayerData.GetResourceInventory().AddOil(amount);
		}
	}

	public void AddMetal(int amount)
	{
		if (amount > 0)
		{
			m_metal += amount;
			PlayerData.GetResourceInventory().AddMetal(amount);
		}
	}

	public void AddMedals(int amount)
	{
		if (amount > 0)
		{
			m_medals += amount;
			PlayerData.AwardMedals(amount);
		}
	}

	public int GetMedals()
	{
		return m_medals;
	}

	public int GetMetal()
	{
		return m_metal;
	}

	public int GetOil()
	{
		return m_oil;
	}
}
