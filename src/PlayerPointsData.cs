using System.Collections;

/// <summary>
/// A player's level, earned from points on the server. Level-ups wait to be claimed, one at a
/// time, each with its own reward.
/// </summary>
public class PlayerPointsData
{
	private int m_level = 1;

	private int m_claimedLevel = 1;

	// One reward per level not yet claimed, lowest level first.
	private ItemCost[] m_rewards = new ItemCost[0];

	public void ReadData(Hashtable ht)
	{
		HashTableReader reader = new HashTableReader(ht);
		m_level = 1;
		reader.Serialise("level", ref m_level);
		m_claimedLevel = m_level;
		reader.Serialise("claimedLevel", ref m_claimedLevel);
		m_rewards = reader.SerialiseArray("rewards", new ItemCost[0], typeof(ItemCost), ItemCost.Read, null) as ItemCost[];
	}

	public int GetLevel()
	{
		return m_level;
	}

	public int GetLevelToClaim()
	{
		return m_claimedLevel + 1;
	}

	// The reward of the level to claim; null when it has none.
	public ItemCost GetReward()
	{
		return m_rewards.Length > 0 ? m_rewards[0] : null;
	}

	public bool HasLevelUpToClaim()
	{
		return m_claimedLevel < m_level;
	}

	public void ClaimLevelUp()
	{
		if (HasLevelUpToClaim())
		{
			m_claimedLevel++;
		}
	}

	public void ClaimReward()
	{
		if (m_rewards.Length == 0)
		{
			return;
		}
		PlayerData.GetResourceInventory().Refund(m_rewards[0]);
		ItemCost[] rest = new ItemCost[m_rewards.Length - 1];
		System.Array.Copy(m_rewards, 1, rest, 0, rest.Length);
		m_rewards = rest;
	}
}
