using System;
using System.Collections;

/// <summary>
/// Per base level values, indexed by the zero-based base level; the base can be upgraded while an
/// entry exists for the next level.
/// </summary>
[Serializable]
public class BaseParams
{
	[Serializable]
	public class BaseDefinition
	{
		public ItemCost m_cost = new ItemCost();	// to upgrade to this level
		public int m_buildTime;						// minutes
		public int m_health;
		public int m_maxSpawnPoints;				// attacker spawn points left when this base is attacked
		public int m_numBuilders;					// builder tanks the player may own at this level

		public void Serialise(HashTableSerialiser serialiser)
		{
			m_cost.Serialise("cost", serialiser);
			serialiser.Serialise("buildTime", ref m_buildTime);
			serialiser.Serialise("health", ref m_health);
			serialiser.Serialise("spawnPoints", ref m_maxSpawnPoints);
			serialiser.Serialise("builders", ref m_numBuilders);
		}
	}

	public int m_numTanks;		// unit limit before garrisons add to it
	public BaseDefinition[] m_params = new BaseDefinition[0];

	public void Serialise(HashTableSerialiser serialiser)
	{
		serialiser.Serialise("numTanks", ref m_numTanks);
		m_params = serialiser.SerialiseArray("levels", m_params, typeof(BaseDefinition), ReadLevel, WriteLevel) as BaseDefinition[];
	}

	private static object ReadLevel(object ht)
	{
		BaseDefinition level = new BaseDefinition();
		level.Serialise(new HashTableReader(ht as Hashtable));
		return level;
	}

	private static object WriteLevel(object level)
	{
		HashTableWriter writer = new HashTableWriter();
		((BaseDefinition)level).Serialise(writer);
		return writer.GetHashtable();
	}

	public int GetMaxNumBuilders()
	{
		int result = 0;
		foreach (BaseDefinition level in m_params)
		{
			result = Math.Max(result, level.m_numBuilders);
		}
		return result;
	}

	// The lowest base level that allows more than numBuilders builders, or -1 if none does
	public int GetBaseLevelToUnlockBuilder(int numBuilders)
	{
		return Array.FindIndex(m_params, a => a.m_numBuilders > numBuilders);
	}
}
