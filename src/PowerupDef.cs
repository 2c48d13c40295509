using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One powerup type: how long it lasts, what boosting it costs, and per powerup level the value
/// its subclass reads and its price. Prices are listed per zero-based base level; levels and base
/// levels past the end of a table use its last entry.
/// </summary>
[Serializable]
public class PowerupDef
{
	[Serializable]
	private class Level
	{
		public float m_value;
		public ItemCost[] m_costs = new ItemCost[0];

		public void Serialise(HashTableSerialiser serialiser)
		{
			serialiser.Serialise("value", ref m_value);
			m_costs = serialiser.SerialiseArray("costs", m_costs, typeof(ItemCost), ItemCost.Read, ItemCost.Write) as ItemCost[];
		}
	}

	private int m_initialSecondsActive;
	private int m_timeBoostSeconds;
	private ItemCost[] m_timeBoostCosts = new ItemCost[0];
	private Level[] m_levels = new Level[0];

	public int GetInitialSecondsActive()
	{
		return m_initialSecondsActive;
	}

	public int GetTimeBoostSeconds()
	{
		return m_timeBoostSeconds;
	}

	public ItemCost GetTimeBoostCost(int baseLevel)
	{
		return Pick(m_timeBoostCosts, baseLevel) ?? new ItemCost();
	}

	public ItemCost GetCost(int baseLevel, int level)
	{
		Level entry = Pick(m_levels, level);
		return (entry != null ? Pick(entry.m_costs, baseLevel) : null) ?? new ItemCost();
	}

	protected float GetLevelValue(int level)
	{
		Level entry = Pick(m_levels, level);
		return entry != null ? entry.m_value : 0f;
	}

	private static T Pick<T>(T[] table, int index) where T : class
	{
		return table.Length > 0 ? table[Mathf.Clamp(index, 0, table.Length - 1)] : null;
	}

	public void Serialise(HashTableSerialiser serialiser)
	{
		serialiser.Serialise("initialSeconds", ref m_initialSecondsActive);
		serialiser.Serialise("timeBoostSeconds", ref m_timeBoostSeconds);
		m_timeBoostCosts = serialiser.SerialiseArray("timeBoostCosts", m_timeBoostCosts, typeof(ItemCost), ItemCost.Read, ItemCost.Write) as ItemCost[];
		m_levels = serialiser.SerialiseArray("levels", m_levels, typeof(Level), ReadLevel, WriteLevel) as Level[];
	}

	private static object ReadLevel(object ht)
	{
		Level level = new Level();
		level.Serialise(new HashTableReader(ht as Hashtable));
		return level;
	}

	private static object WriteLevel(object level)
	{
		HashTableWriter writer = new HashTableWriter();
		((Level)level).Serialise(writer);
		return writer.GetHashtable();
	}
}
