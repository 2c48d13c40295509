using System;
using System.Collections;

/// <summary>
/// Each further lab costs more: entry n of the tables prices the lab built when the player already
/// has n (BuildingInventory copies it into m_cost and m_buildTime).
/// </summary>
[Serializable]
public class PowerupLabDefinition : BuildingDefinition
{
	public int[] m_instanceCost = new int[0];			// oil
	public int[] m_instanceBuildTime = new int[0];		// minutes

	public override void Serialise(HashTableReader serialiser)
	{
		base.Serialise(serialiser);
		m_instanceCost = ReadInts(serialiser, "instanceCosts", m_instanceCost);
		m_instanceBuildTime = ReadInts(serialiser, "instanceBuildTimes", m_instanceBuildTime);
	}

	private static int[] ReadInts(HashTableReader serialiser, string id, int[] current)
	{
		ArrayList list = serialiser.GetValue(id) as ArrayList;
		if (list == null)
		{
			return current;
		}
		int[] result = new int[list.Count];
		for (int i = 0; i < result.Length; i++)
		{
			result[i] = Convert.ToInt32(list[i]);
		}
		return result;
	}
}
