using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The oil, metal and gems a player holds, and how much oil and metal the silos can store. Amounts
/// are changed locally as transactions apply; the server's figures correct them through Adjust.
/// </summary>
[Serializable]
public class ResourceInventory
{
	private SecureInt[] m_amounts = new SecureInt[(int)eResourceType.NUM];
	private int[] m_maxStored = new int[(int)eResourceType.NUM];

	public ResourceInventory()
	{
		for (int i = 0; i < m_amounts.Length; i++)
		{
			m_amounts[i] = new SecureInt(0, ((eResourceType)i).ToString());
		}
	}

	public void ReadResources(Hashtable ht)
	{
		ItemCost amounts = ItemCost.Read(ht ?? new Hashtable());
		Set(eResourceType.OIL, amounts.m_oil);
		Set(eResourceType.METAL, amounts.m_metal);
		Set(eResourceType.GEMS, amounts.m_gems);
	}

	public int GetNumAvailable(eResourceType type)
	{
		return m_amounts[(int)type];
	}

	public int GetOil()
	{
		return GetNumAvailable(eResourceType.OIL);
	}

	public int GetMetal()
	{
		return GetNumAvailable(eResourceType.METAL);
	}

	public int GetGems()
	{
		return GetNumAvailable(eResourceType.GEMS);
	}

	public int GetMaxNumStoredResources(eResourceType type)
	{
		return m_maxStored[(int)type];
	}

	public void SetMaxNumStoredResources(eResourceType type, int amount)
	{
		m_maxStored[(int)type] = amount;
	}

	/// <summary>
	/// Negative when more is held than the silos take, which loot and rewards can cause.
	/// </summary>
	public int GetRemainingStorage(eResourceType type)
	{
		return GetMaxNumStoredResources(type) - GetNumAvailable(type);
	}

	public void AddResource(eResourceType type, int amount)
	{
		Set(type, GetNumAvailable(type) + amount);
	}

	public void AddOil(int amount)
	{
		AddResource(eResourceType.OIL, amount);
	}

	public void AddMetal(int amount)
	{
		AddResource(eResourceType.METAL, amount);
	}

	public void AddGems(int amount)
	{
		AddResource(eResourceType.GEMS, amount);
	}

	/// <summary>
	/// Applies the difference between the server's figure and the local one.
	/// </summary>
	public void Adjust(eResourceType type, int delta)
	{
		AddResource(type, delta);
	}

	public bool CanAfford(ItemCost cost)
	{
		return cost.m_oil <= GetOil() && cost.m_metal <= GetMetal() && cost.m_gems <= GetGems();
	}

	public void Spend(ItemCost cost, string reason)
	{
		Spend(eResourceType.OIL, cost.m_oil, reason);
		Spend(eResourceType.METAL, cost.m_metal, reason);
		Spend(eResourceType.GEMS, cost.m_gems, reason);
	}

	public void Spend(eResourceType type, int amount, string reason)
	{
		if (amount <= 0)
		{
			return;
		}
		AddResource(type, -amount);
		Dictionary<string, string> parameters = AnalyticsTracker.Instance().GetParamsDictionary();
		parameters.Add("resource", type.ToString());
		parameters.Add("amount", amount.ToString());
		parameters.Add("reason", reason);
		AnalyticsTracker.Instance().LogEvent("resource_spent", parameters);
	}

	public void SpendGems(int amount, string reason)
	{
		Spend(eResourceType.GEMS, amount, reason);
	}

	/// <summary>
	/// Gives back the cost of something cancelled; nothing is logged, since nothing was used.
	/// </summary>
	public void Refund(ItemCost cost)
	{
		AddOil(cost.m_oil);
		AddMetal(cost.m_metal);
		AddGems(cost.m_gems);
	}

	private void Set(eResourceType type, int amount)
	{
		m_amounts[(int)type] = new SecureInt(amount, type.ToString());
	}
}
