using System;
using UnityEngine;

/// <summary>
/// Gem prices: for finishing a timer early (by seconds left) and for each further builder tank.
/// </summary>
[Serializable]
public class GemParams
{
	public int[] m_builderTankGemsCost = new int[0];	// indexed by builders already owned
	private LinearKeyValueGraph m_timeCost = new LinearKeyValueGraph();

	// Anything left to wait for costs at least one gem.
	public int GetGemCostForTime(float seconds)
	{
		if (seconds <= 0f)
		{
			return 0;
		}
		return Mathf.Max(1, Mathf.CeilToInt(m_timeCost.GetValue(seconds)));
	}

	public void Serialise(HashTableSerialiser serialiser)
	{
		m_builderTankGemsCost = serialiser.SerialiseArray("builderTankCosts", m_builderTankGemsCost, typeof(int), HashTableReader.StaticCastInt, HashTableWriter.Passthrough) as int[];
		m_timeCost.Serialise("timeCost", serialiser);
	}
}
