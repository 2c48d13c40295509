using System;
using System.Collections;
using System.IO;

/// <summary>
/// A player's units, one slot per TankDefinition.TankType: the definition (research level) they
/// field for that type and how many they have.
/// </summary>
[Serializable]
public class TankInventory
{
	private static readonly int NUM_TYPES = Enum.GetValues(typeof(TankDefinition.TankType)).Length;

	public TankDefinition[] m_definitions = new TankDefinition[NUM_TYPES];
	public SecureInt[] m_unitCounts = new SecureInt[NUM_TYPES];

	public TankInventory()
	{
		for (int i = 0; i < NUM_TYPES; i++)
		{
			SetCount(i, 0);
		}
	}

	/// <summary>
	/// Every type starts at its first level with no units; entries name a type with its level and
	/// count.
	/// </summary>
	public void ReadTanks(ArrayList tanks)
	{
		for (int i = 0; i < NUM_TYPES; i++)
		{
			m_definitions[i] = TankStore.Instance().GetTankAtLevel((TankDefinition.TankType)i, 0);
			SetCount(i, 0);
		}
		if (tanks == null)
		{
			return;
		}
		foreach (object o in tanks)
		{
			HashTableReader reader = new HashTableReader(o as Hashtable);
			string type = string.Empty;
			int level = 0;
			int count = 0;
			reader.Serialise("tType", ref type);
			reader.Serialise("level", ref level);
			reader.Serialise("num", ref count);
			TankDefinition.TankType tankType = (TankDefinition.TankType)Enum.Parse(typeof(TankDefinition.TankType), type);
			m_definitions[(int)tankType] = TankStore.Instance().GetTankAtLevel(tankType, level);
			SetCount((int)tankType, count);
		}
	}

	public void Read(BinaryReader br)
	{
		for (int i = 0; i < NUM_TYPES; i++)
		{
			m_definitions[i] = TankStore.Instance().FindTank(br.ReadString());
			SetCount(i, br.ReadInt32());
		}
	}

	public void Write(BinaryWriter bw)
	{
		for (int i = 0; i < NUM_TYPES; i++)
		{
			bw.Write(m_definitions[i].ID);
			bw.Write((int)m_unitCounts[i]);
		}
	}

	public int GetNumOfType(TankDefinition.TankType type)
	{
		return m_unitCounts[(int)type];
	}

	public int GetTotalNumOfTanks()
	{
		int total = 0;
		for (int i = 0; i < NUM_TYPES; i++)
		{
			total += m_unitCounts[i];
		}
		return total;
	}

	public int GetTotalStorageSpaceFilled()
	{
		int total = 0;
		for (int i = 0; i < NUM_TYPES; i++)
		{
			total += m_unitCounts[i] * m_definitions[i].m_storageSpaceNeeded;
		}
		return total;
	}

	public void AddTanks(TankDefinition.TankType type, int count)
	{
		SetCount((int)type, m_unitCounts[(int)type] + count);
	}

	/// <summary>
	/// The researched level replaces the old one for the whole type, units already held included.
	/// </summary>
	public void AddResearchedTank(TankDefinition definition)
	{
		m_definitions[(int)definition.m_type] = definition;
	}

	private void SetCount(int type, int num)
	{
		m_unitCounts[type] = new SecureInt(num, "tanks " + (TankDefinition.TankType)type);
	}
}
