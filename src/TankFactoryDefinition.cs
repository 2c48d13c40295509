/*
 * Lists every unit type that one factory level can build. Serialise replaces the list only when
 * the data holds a "unitTypes" array, parsing each entry by name and ignoring case.
 */
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class TankFactoryDefinition : BuildingDefinition
{
	public List<TankDefinition.TankType> m_unlockedUnitTypes = new List<TankDefinition.TankType>();

	// The type this level adds over the level that upgrades into it (the first type at level 0).
	public TankDefinition.TankType GetUnlockedUnitType()
	{
		// The earlier level is the factory whose m_upgradeID points at this one; the first level
		// has none. For example, if this level lists Tank and Scout and the earlier one lists only
		// Tank, the result is Scout.
		TankFactoryDefinition previous = BuildingStore.Instance().m_tankFactories.Find(a => a.m_upgradeID == ID);
		foreach (TankDefinition.TankType type in m_unlockedUnitTypes)
		{
			if (previous == null || !previous.m_unlockedUnitTypes.Contains(type))
			{
				return type;
			}
		}
		return m_unlockedUnitTypes[m_unlockedUnitTypes.Count - 1];
	}

	public override void Serialise(HashTableReader serialiser)
	{
		base.Serialise(serialiser);
		ArrayList types = serialiser.GetValue("unitTypes") as ArrayList;
		if (types != null)
		{
			m_unlockedUnitTypes.Clear();
			foreach (object type in types)
			{
				m_unlockedUnitTypes.Add((TankDefinition.TankType)Enum.Parse(typeof(TankDefinition.TankType), (string)type, true));
			}
		}
	}
}
