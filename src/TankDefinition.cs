using System;

/// <summary>
/// One level of one unit type, as sent in the tank definitions file. TankStore holds the only
/// instance of each, so inventories compare definitions by reference.
/// </summary>
[Serializable]
public class TankDefinition
{
	// The order is the slot order of TankInventory.m_definitions and of the per-type arrays.
	public enum TankType
	{
		Tank,
		Scout,
		Artillery,
		Air,
	}

	// Bar values for the stats screens, 0..1
	[Serializable]
	public class UiStats
	{
		public float health;
		public float damage;
		public float speed;
		public float fireRate;
		public float range;

		public void Serialise(HashTableSerialiser serialiser)
		{
			serialiser.Serialise("health", ref health);
			serialiser.Serialise("damage", ref damage);
			serialiser.Serialise("speed", ref speed);
			serialiser.Serialise("fireRate", ref fireRate);
			serialiser.Serialise("range", ref range);
		}
	}

	public string ID = string.Empty;
	public TankType m_type;
	public int m_level;
	public string m_niceName = string.Empty;
	public string m_modelName = string.Empty;
	public ItemCost cost = new ItemCost();
	public ItemCost m_researchCost = new ItemCost();
	public int m_timeToBuild;		// minutes
	public int m_timeToResearch;	// minutes
	public int m_storageSpaceNeeded = 1;
	public int m_health = 100;
	public float m_speed;
	public float m_range;
	public float m_minRange;
	public float m_unitRadius = 10f;
	public UiStats m_uiStats = new UiStats();
	public AmmoDefinition m_ammo = new AmmoDefinition();
	public int m_oilSalvage;		// left behind when the unit is destroyed
	public int m_metalSalvage;

	public void Serialise(HashTableSerialiser serialiser)
	{
		serialiser.Serialise("ID", ref ID);
		string type = m_type.ToString();
		serialiser.Serialise("type", ref type);
		m_type = (TankType)Enum.Parse(typeof(TankType), type, true);
		serialiser.Serialise("level", ref m_level);
		serialiser.Serialise("name", ref m_niceName);
		serialiser.Serialise("model", ref m_modelName);
		cost.Serialise("cost", serialiser);
		m_researchCost.Serialise("researchCost", serialiser);
		serialiser.Serialise("buildTime", ref m_timeToBuild);
		serialiser.Serialise("researchTime", ref m_timeToResearch);
		serialiser.Serialise("storage", ref m_storageSpaceNeeded);
		serialiser.Serialise("health", ref m_health);
		serialiser.Serialise("speed", ref m_speed);
		serialiser.Serialise("range", ref m_range);
		serialiser.Serialise("minRange", ref m_minRange);
		serialiser.Serialise("radius", ref m_unitRadius);
		serialiser.Serialise("uiStats", m_uiStats.Serialise);
		serialiser.Serialise("ammo", m_ammo.Serialise);
		serialiser.Serialise("oilSalvage", ref m_oilSalvage);
		serialiser.Serialise("metalSalvage", ref m_metalSalvage);
	}
}
