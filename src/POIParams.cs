using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Points of interest: base health per POI level, and the defenders generated for a difficulty
/// (POI level plus the attacker's base level). Both tables repeat their last entry past the end.
/// </summary>
[Serializable]
public class POIParams
{
	/// <summary>
	/// Ranges for one difficulty's defenders. Serialise reads and writes them under the keys named
	/// there, so stored data depends on those keys, not on the field names.
	/// </summary>
	[Serializable]
	public class DifficultySetting
	{
		public int m_minGarrisons;
		public int m_maxGarrisons;
		public int m_minUnits;
		public int m_maxUnits;
		public int m_minUnitsPerGarrison;
		public int m_maxUnitsPerGarrison;
		public int m_garrisonLevel;
		public string[] m_unitChoices = new string[0];	// tank definition IDs

		public void Serialise(HashTableSerialiser serialiser)
		{
			serialiser.Serialise("minGarrisons", ref m_minGarrisons);
			serialiser.Serialise("maxGarrisons", ref m_maxGarrisons);
			serialiser.Serialise("minUnits", ref m_minUnits);
			serialiser.Serialise("maxUnits", ref m_maxUnits);
			serialiser.Serialise("minUnitsPerGarrison", ref m_minUnitsPerGarrison);
			serialiser.Serialise("maxUnitsPerGarrison", ref m_maxUnitsPerGarrison);
			serialiser.Serialise("garrisonLevel", ref m_garrisonLevel);
			m_unitChoices = serialiser.SerialiseArray("units", m_unitChoices, typeof(string), null, null) as string[];
		}
	}

	private int[] m_buildingHealth = new int[0];
	private DifficultySetting[] m_difficulties = new DifficultySetting[0];

	public int GetBuildingHealth(int level)
	{
		// Out-of-range levels clamp to the ends: with 3 entries, level -1 gives entry 0 and level
		// 7 gives entry 2. An empty table throws.
		return m_buildingHealth[Mathf.Clamp(level, 0, m_buildingHealth.Length - 1)];
	}

	public DifficultySetting GetDifficultySettings(int difficulty)
	{
		return m_difficulties[Mathf.Clamp(difficulty, 0, m_difficulties.Length - 1)];
	}

	public void Serialise(HashTableSerialiser serialiser)
	{
		m_buildingHealth = serialiser.SerialiseArray("health", m_buildingHealth, typeof(int), HashTableReader.StaticCastInt, HashTableWriter.Passthrough) as int[];
		m_difficulties = serialiser.SerialiseArray("difficulties", m_difficulties, typeof(DifficultySetting), ReadDifficulty, WriteDifficulty) as DifficultySetting[];
	}

	/// <summary>
	/// Each "difficulties" entry is a hashtable holding the keys that DifficultySetting.Serialise
	/// reads.
	/// </summary>
	private static object ReadDifficulty(object ht)
	{
		DifficultySetting setting = new DifficultySetting();
		setting.Serialise(new HashTableReader(ht as Hashtable));
		return setting;
	}

	/// <summary>
	/// Turns a setting back into a hashtable under the same keys.
	/// </summary>
	private static object WriteDifficulty(object setting)
	{
		HashTableWriter writer = new HashTableWriter();
		((DifficultySetting)setting).Serialise(writer);
		return writer.GetHashtable();
	}
}
