using System;
using System.Collections;

/// <summary>
/// How many buildings of each kind a base may have, per zero-based base level.
/// </summary>
[Serializable]
public class BuildingParams
{
	[Serializable]
	public class LevelLimits
	{
		// [building type, 0 = metal or the only count, 1 = oil]
		private int[,] m_max = new int[(int)eBuildingType.NUM, 2];

		// For farms and silos NUM asks for both variants together.
		public int GetMaxNumBuildings(eBuildingType type, eResourceType resource)
		{
			if (!BuildingDefinition.IsResourceBuildingType(type) || resource == eResourceType.METAL)
			{
				return m_max[(int)type, 0];
			}
			if (resource == eResourceType.OIL)
			{
				return m_max[(int)type, 1];
			}
			return m_max[(int)type, 0] + m_max[(int)type, 1];
		}

		public void Serialise(HashTableSerialiser serialiser)
		{
			for (int i = 0; i < (int)eBuildingType.NUM; i++)
			{
				eBuildingType type = (eBuildingType)i;
				if (BuildingDefinition.IsResourceBuildingType(type))
				{
					serialiser.Serialise(type + "_METAL", ref m_max[i, 0]);
					serialiser.Serialise(type + "_OIL", ref m_max[i, 1]);
				}
				else
				{
					serialiser.Serialise(type.ToString(), ref m_max[i, 0]);
				}
			}
		}
	}

	public LevelLimits[] m_maxBuildingPerLevel = new LevelLimits[0];

	public void Serialise(HashTableSerialiser serialiser)
	{
		m_maxBuildingPerLevel = serialiser.SerialiseArray("maxPerLevel", m_maxBuildingPerLevel, typeof(LevelLimits), ReadLimits, WriteLimits) as LevelLimits[];
	}

	private static object ReadLimits(object ht)
	{
		LevelLimits limits = new LevelLimits();
		limits.Serialise(new HashTableReader(ht as Hashtable));
		return limits;
	}

	private static object WriteLimits(object limits)
	{
		HashTableWriter writer = new HashTableWriter();
		((LevelLimits)limits).Serialise(writer);
		return writer.GetHashtable();
	}
}
